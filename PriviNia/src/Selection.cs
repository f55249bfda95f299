using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Direct3D;

namespace PriviNia
{
    /// <summary>
    /// A selection boundary drawn with the mouse: a line (Above, Below, Left, Right) or a
    /// rectangle dragged with the left button, or a polygon (Inside, Outside) whose vertices are
    /// left clicks and which a right click closes.
    /// </summary>
    internal class Selection : IDisposable
    {
        private readonly GraphCtrl graphCtrl;

        private SelectMode mode;

        private readonly List<PointF> points = new List<PointF>();

        private bool dragging;

        private bool complete;

        internal Selection(GraphCtrl graphCtrl)
        {
            this.graphCtrl = graphCtrl;
        }

        /// <summary>
        /// True once the boundary encloses or divides something: a line of some length, a
        /// rectangle of some area, or a polygon of at least three vertices.
        /// </summary>
        internal bool Defined { get; private set; }

        private bool IsPolygon
        {
            get
            {
                return mode == SelectMode.Inside || mode == SelectMode.Outside;
            }
        }

        /// <summary>
        /// Starts a boundary of the given mode.
        /// </summary>
        internal void Begin(SelectMode mode)
        {
            this.mode = mode;
            Clear();
        }

        /// <summary>
        /// Ends the selection: the boundary is dropped.
        /// </summary>
        internal void Clear()
        {
            points.Clear();
            dragging = false;
            complete = false;
            Defined = false;
        }

        /// <summary>
        /// A left press starts a new line or rectangle, or adds a polygon vertex; after a
        /// completed boundary it starts over.
        /// </summary>
        internal void MouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (complete || !IsPolygon)
            {
                Clear();
            }
            points.Add(e.Location);
            if (!IsPolygon)
            {
                points.Add(e.Location);
                dragging = true;
            }
        }

        /// <summary>
        /// Moves the dragged corner or end; true when the boundary changed.
        /// </summary>
        internal bool MouseMove(MouseEventArgs e)
        {
            if (dragging)
            {
                points[1] = e.Location;
            }
            return dragging;
        }

        /// <summary>
        /// Ends a drag, or closes a polygon on a right click; true when the boundary is complete.
        /// </summary>
        internal bool MouseUp(MouseEventArgs e)
        {
            if (dragging)
            {
                points[1] = e.Location;
                dragging = false;
                float width = points[1].X - points[0].X, height = points[1].Y - points[0].Y;
                Defined = mode == SelectMode.Rectangle ? width != 0 && height != 0 : width != 0 || height != 0;
            }
            else if (IsPolygon && e.Button == MouseButtons.Right && !complete)
            {
                Defined = points.Count >= 3;
            }
            else
            {
                return false;
            }
            complete = true;
            return true;
        }

        /// <summary>
        /// Draws the boundary in the control's ForeColor, 1 px wide.
        /// </summary>
        internal void Draw(Direct3DDevice device)
        {
            List<PointF> corners = points;
            if (mode == SelectMode.Rectangle && points.Count == 2)
            {
                corners = new List<PointF> { points[0], new PointF(points[1].X, points[0].Y), points[1], new PointF(points[0].X, points[1].Y), points[0] };
            }
            else if (IsPolygon && complete && points.Count > 0)
            {
                corners = new List<PointF>(points) { points[0] };
            }
            for (int i = 1; i < corners.Count; i++)
            {
                device.DrawScreenLine(corners[i - 1], corners[i], graphCtrl.ForeColor, 1f);
            }
        }

        public void Dispose()
        {
        }
    }
}
