using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PriviNia;
using Xunit;

namespace ScientificComputing.Tests.PriviNia
{
    [CollectionDefinition("PriviNia", DisableParallelization = true)]
    public class PriviNiaCollection
    {
    }

    /// <summary>
    /// A GraphCtrl docked in a borderless Form at (0,0), shown once so that its set-up runs, with
    /// light and axes off; Snapshot paints it again and copies it from the screen.
    /// </summary>
    internal sealed class Scene : IDisposable
    {
        internal readonly Form Form;
        internal readonly GraphCtrl Ctrl = new GraphCtrl { Dock = DockStyle.Fill };

        internal Scene(int width, int height, params Feature[] features)
        {
            foreach (Feature feature in features)
            {
                Ctrl.AllFeatures.Items.Add(feature);
            }
            Ctrl.LightSettings.Enabled = false;
            Form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = Point.Empty, ClientSize = new Size(width, height) };
            Form.Controls.Add(Ctrl);
        }

        /// <summary>
        /// The "2-D Top" scene on a white 300×200 control, before TwoDTop: white 1-px anchors at
        /// (0,0,0) and (x,y,0). Anchors at (0,0,0) and (30,20,0) fit 33×22 units, so (x, y) lands
        /// at (150+(x−15)·9.0909, 100−(y−10)·9.0909).
        /// </summary>
        internal static Scene Anchored(double x, double y, params Feature[] features)
        {
            Scene scene = new Scene(300, 200, new Feature[] { new PointFeature(0, 0, 0, Color.White, 1f), new PointFeature(x, y, 0, Color.White, 1f) }.Concat(features).ToArray());
            scene.Ctrl.BackColor = Color.White;
            return scene;
        }

        internal Scene Show()
        {
            Form.Show();
            Application.DoEvents();
            Ctrl.Refresh();
            Ctrl.Axes3dSettings.Visible = false;
            Ctrl.Axis2dSettings.Visible = false;
            return this;
        }

        /// <summary>
        /// The "2-D Top" view: orthographic, seen from above and fitted to the data.
        /// </summary>
        internal Scene TwoDTop()
        {
            Ctrl.CameraSettings.Projection = ProjectionType.TwoD_Orthographic;
            Ctrl.CameraSettings.ViewSide = ViewingSide.Top;
            Ctrl.ResetView();
            return this;
        }

        internal Bitmap Snapshot()
        {
            Application.DoEvents();
            Ctrl.Refresh();
            Bitmap bitmap = new Bitmap(Ctrl.ClientSize.Width, Ctrl.ClientSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(Ctrl.PointToScreen(Point.Empty), Point.Empty, Ctrl.ClientSize);
            }
            return bitmap;
        }

        /// <summary>
        /// True when a pixel within ±1 px of (x, y) has the colour.
        /// </summary>
        internal static bool Near(Bitmap bitmap, double x, double y, Color color)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (bitmap.GetPixel((int)Math.Round(x) + dx, (int)Math.Round(y) + dy).ToArgb() == color.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The number of pixels of one colour with x0 ≤ x &lt; x1 and y0 ≤ y &lt; y1.
        /// </summary>
        internal static int Count(Bitmap bitmap, Color color, int x0, int x1, int y0, int y1)
        {
            return Enumerable.Range(x0, x1 - x0).Sum(x => Enumerable.Range(y0, y1 - y0).Count(y => bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()));
        }

        /// <summary>
        /// The mean position of the pixels of one colour.
        /// </summary>
        internal static PointF Centroid(Bitmap bitmap, Color color)
        {
            var points = (from y in Enumerable.Range(0, bitmap.Height)
                          from x in Enumerable.Range(0, bitmap.Width)
                          where bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()
                          select new PointF(x + 0.5f, y + 0.5f)).ToList();
            return new PointF(points.Average(p => p.X), points.Average(p => p.Y));
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
