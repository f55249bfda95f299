using System;
using System.Drawing;
using System.Numerics;
using Direct3D;

namespace PriviNia
{
    /// <summary>
    /// The crosshair at the camera's look-at point: its lines (LineSize 0.01..10, AxesSize 1..100),
    /// the coordinate labels and the axis names.
    /// </summary>
    internal class LookAt
    {
        internal bool Visible { get; set; }

        internal bool LabelsVisible { get; set; }

        internal bool NamesVisible { get; set; } = true;

        internal Color LineColor { get; set; } = Color.Red;

        internal Color LabelFontColor { get; set; } = Color.Black;

        internal Color NameFontColor { get; set; } = Color.Black;

        internal float LineSize { get; set; } = 1f;

        internal float AxesSize { get; set; } = 30f;

        internal Font LookAtLabelFont { get; set; } = new Font("Arial", 8f);

        internal Font LookAtNameFont { get; set; } = new Font("Arial", 8f);

        internal string XName { get; set; } = "X";

        internal string YName { get; set; } = "Y";

        internal string ZName { get; set; } = "Z";

        /// <summary>
        /// Draws the crosshair while visible: through the projected look-at point, each world axis
        /// along its screen direction, AxesSize pixels to each side, skipping an axis seen end-on.
        /// The names go at the positive ends, the coordinates just above the look-at point.
        /// </summary>
        internal unsafe void Draw(Graph graph)
        {
            if (!Visible)
            {
                return;
            }
            Camera camera = graph.CameraSettings;
            Direct3DDevice device = Direct3DDevice.FromPointer((IntPtr)graph.GraphControl.Device);
            Vector3 at = *(Vector3*)((byte*)camera.nativeCamera + 12);
            PointF centre;
            if (!device.Project(at, out centre))
            {
                return;
            }
            // A step of a hundredth of the data's diagonal shows each axis's direction on screen.
            float step = (float)(graph.GraphControl.DataExtentsSettings.Diagonal() * 0.01);
            Vector3[] units = { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ };
            string[] names = { XName, YName, ZName };
            for (int axis = 0; axis < 3; axis++)
            {
                PointF end;
                if (!device.Project(at + units[axis] * step, out end))
                {
                    continue;
                }
                float dx = end.X - centre.X, dy = end.Y - centre.Y;
                float length = (float)Math.Sqrt(dx * dx + dy * dy);
                if (length < 0.01f)
                {
                    continue;
                }
                dx *= AxesSize / length;
                dy *= AxesSize / length;
                device.DrawScreenLine(new PointF(centre.X - dx, centre.Y - dy), new PointF(centre.X + dx, centre.Y + dy), LineColor, LineSize);
                if (NamesVisible)
                {
                    device.DrawScreenText(new PointF(centre.X + dx, centre.Y + dy), names[axis], LookAtNameFont, NameFontColor);
                }
            }
            if (LabelsVisible)
            {
                double x, y, z;
                camera.GetLookAt(out x, out y, out z);
                device.DrawScreenText(new PointF(centre.X, centre.Y - LookAtLabelFont.Height), string.Format("{0:F2}, {1:F2}, {2:F2}", x, y, z), LookAtLabelFont, LabelFontColor);
            }
        }
    }
}
