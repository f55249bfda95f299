using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using Direct3D;

namespace PriviNia
{
    /// <summary>
    /// Measures the distance between two picked points: a left click picks the point of the
    /// visible feature drawn nearest to it, within 10 px. The second pick measures, a third
    /// starts over.
    /// </summary>
    internal class Distance : IDisposable
    {
        private readonly GraphCtrl graphCtrl;

        // The picks, relative to the data centre as the device takes them.
        private readonly List<Vector3> points = new List<Vector3>();

        internal Distance(GraphCtrl graphCtrl)
        {
            this.graphCtrl = graphCtrl;
        }

        /// <summary>
        /// Begins measuring.
        /// </summary>
        internal void Begin()
        {
            graphCtrl.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Ends measuring and clears the points.
        /// </summary>
        internal void End()
        {
            points.Clear();
            graphCtrl.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Picks the point under a left click, as the last frame drew it.
        /// </summary>
        internal unsafe void MouseUp(MouseEventArgs e)
        {
            Direct3DDevice device = Direct3DDevice.FromPointer((IntPtr)graphCtrl.Device);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            IEnumerable<Feature> items = graphCtrl.AllFeatureSets.Items.Where(set => set.Visible && !set.Deleted).SelectMany(set => set.Items).Concat(graphCtrl.AllFeatures.Items);
            Vector3? picked = null;
            float nearest = 10f;
            foreach (Feature feature in items.Where(item => item.Visible && !item.Deleted))
            {
                double x, y, z;
                int color;
                feature.GetLodXYZColor(out x, out y, out z, out color);
                Vector3 point = graphCtrl.DataExtentsSettings.Local(x, y, z);
                PointF screen;
                if (device.Project(point, out screen))
                {
                    float away = (float)Math.Sqrt((screen.X - e.X) * (screen.X - e.X) + (screen.Y - e.Y) * (screen.Y - e.Y));
                    if (away <= nearest)
                    {
                        nearest = away;
                        picked = point;
                    }
                }
            }
            if (picked != null)
            {
                if (points.Count == 2)
                {
                    points.Clear();
                }
                points.Add(picked.Value);
            }
        }

        /// <summary>
        /// Draws the measured segment in the control's ForeColor, with its length at the middle.
        /// </summary>
        internal void Draw(Direct3DDevice device)
        {
            PointF a, b;
            if (points.Count == 2 && device.Project(points[0], out a) && device.Project(points[1], out b))
            {
                PointF middle = new PointF((a.X + b.X) / 2f, (a.Y + b.Y) / 2f);
                device.DrawScreenLine(a, b, graphCtrl.ForeColor, 1f);
                device.DrawScreenText(middle, Vector3.Distance(points[0], points[1]).ToString("F3"), graphCtrl.Font, graphCtrl.ForeColor);
            }
        }

        public void Dispose()
        {
        }
    }
}
