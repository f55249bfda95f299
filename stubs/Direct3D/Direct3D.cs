// Stand-in for Direct3D 9 and the D3DX helpers, which Linux does not have. It holds no project
// logic: it builds right-handed matrices, and a device takes the matrices, lit triangles, lines,
// points and text that the graph control hands it and paints them onto the window with
// System.Drawing, far to near (painter's algorithm).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Direct3D
{
    /// <summary>
    /// The D3DX matrix helpers, right-handed.
    /// </summary>
    public static class D3DX
    {
        public static Matrix4x4 MatrixLookAtRH(Vector3 eye, Vector3 at, Vector3 up)
        {
            return Matrix4x4.CreateLookAt(eye, at, up);
        }

        public static Matrix4x4 MatrixOrthoRH(float w, float h, float zn, float zf)
        {
            return Matrix4x4.CreateOrthographic(w, h, zn, zf);
        }

        /// <summary>
        /// Written out, because Matrix4x4.CreatePerspectiveFieldOfView throws when zn &gt;= zf,
        /// which D3DX does not reject.
        /// </summary>
        public static Matrix4x4 MatrixPerspectiveFovRH(float fovY, float aspect, float zn, float zf)
        {
            float ys = 1f / (float)Math.Tan(fovY / 2f);
            Matrix4x4 m = new Matrix4x4();
            m.M11 = ys / aspect;
            m.M22 = ys;
            m.M33 = zf / (zn - zf);
            m.M34 = -1f;
            m.M43 = zn * zf / (zn - zf);
            return m;
        }
    }

    /// <summary>
    /// A device bound to one window. Primitives drawn between BeginScene and EndScene are kept with
    /// their depth and painted far to near at EndScene; overlays follow in call order.
    /// </summary>
    public sealed class Direct3DDevice : IDisposable
    {
        private readonly Control window;
        private GCHandle handle;
        private Bitmap backBuffer;
        private readonly List<KeyValuePair<float, Action<Graphics>>> primitives = new List<KeyValuePair<float, Action<Graphics>>>();
        private readonly List<Action<Graphics>> overlays = new List<Action<Graphics>>();

        public Matrix4x4 World { get; set; } = Matrix4x4.Identity;
        public Matrix4x4 View { get; set; } = Matrix4x4.Identity;
        public Matrix4x4 Projection { get; set; } = Matrix4x4.Identity;
        public bool LightEnabled { get; set; }
        public Color Ambient { get; set; } = Color.Black;
        public Color Diffuse { get; set; } = Color.White;
        public Vector3 LightDirection { get; set; } = new Vector3(0f, 0f, -1f);

        public Direct3DDevice(Control window)
        {
            this.window = window;
            handle = GCHandle.Alloc(this);
        }

        /// <summary>
        /// A handle that FromPointer turns back into this device.
        /// </summary>
        public IntPtr NativePointer
        {
            get { return GCHandle.ToIntPtr(handle); }
        }

        public static Direct3DDevice FromPointer(IntPtr pointer)
        {
            return pointer == IntPtr.Zero ? null : (Direct3DDevice)GCHandle.FromIntPtr(pointer).Target;
        }

        /// <summary>
        /// Sizes the back buffer to the window's client area and clears it.
        /// </summary>
        public bool BeginScene(Color clear)
        {
            Size size = window.ClientSize;
            if (size.Width <= 0 || size.Height <= 0)
            {
                return false;
            }
            if (backBuffer == null || backBuffer.Size != size)
            {
                if (backBuffer != null)
                {
                    backBuffer.Dispose();
                }
                backBuffer = new Bitmap(size.Width, size.Height);
            }
            using (Graphics g = Graphics.FromImage(backBuffer))
            {
                g.Clear(clear);
            }
            primitives.Clear();
            overlays.Clear();
            return true;
        }

        /// <summary>
        /// Projects a point through World, View and Projection to window pixels; false behind the eye.
        /// </summary>
        public bool Project(Vector3 point, out PointF screen)
        {
            float depth;
            return Project(point, out screen, out depth);
        }

        private bool Project(Vector3 point, out PointF screen, out float depth)
        {
            Vector4 clip = Vector4.Transform(new Vector4(point, 1f), World * View * Projection);
            Size size = window.ClientSize;
            screen = new PointF((clip.X / clip.W + 1f) * 0.5f * size.Width, (1f - clip.Y / clip.W) * 0.5f * size.Height);
            depth = clip.Z / clip.W;
            return clip.W > 0f;
        }

        /// <summary>
        /// Projects the vertices and queues a paint at their mean depth; drops it if any is behind the eye.
        /// </summary>
        private void Queue(Vector3[] points, Action<Graphics, PointF[]> paint)
        {
            PointF[] screen = new PointF[points.Length];
            // Summed in double, so that primitives whose points share one depth get exactly that
            // depth and keep their call order.
            double depth = 0.0;
            for (int i = 0; i < points.Length; i++)
            {
                float z;
                if (!Project(points[i], out screen[i], out z))
                {
                    return;
                }
                depth += z;
            }
            primitives.Add(new KeyValuePair<float, Action<Graphics>>((float)(depth / points.Length), g => paint(g, screen)));
        }

        /// <summary>
        /// A triangle lit per channel: C·A/255 + C·D/255·max(0, −n·L), at most 255, when lighting is on.
        /// </summary>
        public void DrawTriangle(Vector3 a, Vector3 b, Vector3 c, Vector3 normal, Color color)
        {
            if (LightEnabled)
            {
                Vector3 n = Vector3.Normalize(Vector3.TransformNormal(normal, World));
                float f = Math.Max(0f, -Vector3.Dot(n, Vector3.Normalize(LightDirection)));
                color = Color.FromArgb(color.A, Lit(color.R, Ambient.R, Diffuse.R, f), Lit(color.G, Ambient.G, Diffuse.G, f), Lit(color.B, Ambient.B, Diffuse.B, f));
            }
            Queue(new[] { a, b, c }, (g, p) =>
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    g.FillPolygon(brush, p);
                }
            });
        }

        private static int Lit(int c, int ambient, int diffuse, float f)
        {
            return (int)Math.Min(255f, c * ambient / 255f + c * diffuse / 255f * f);
        }

        public void DrawLine(Vector3 a, Vector3 b, Color color, float width, DashStyle style, float styleScale)
        {
            Queue(new[] { a, b }, (g, p) =>
            {
                using (Pen pen = new Pen(color, width))
                {
                    pen.DashStyle = style;
                    if (style != DashStyle.Solid && styleScale > 0f)
                    {
                        float[] pattern = pen.DashPattern;
                        for (int i = 0; i < pattern.Length; i++)
                        {
                            pattern[i] *= styleScale;
                        }
                        pen.DashPattern = pattern;
                    }
                    g.DrawLine(pen, p[0], p[1]);
                }
            });
        }

        /// <summary>
        /// A point is a square of the given size in pixels, centred on the projected position.
        /// </summary>
        public void DrawPoint(Vector3 point, Color color, float size)
        {
            Queue(new[] { point }, (g, p) =>
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    g.FillRectangle(brush, p[0].X - size / 2f, p[0].Y - size / 2f, size, size);
                }
            });
        }

        /// <summary>
        /// Text with its top-left at the projected point, painted over the 3-D primitives.
        /// </summary>
        public void DrawText(Vector3 point, string text, Font font, Color color)
        {
            PointF screen;
            if (Project(point, out screen))
            {
                DrawScreenText(screen, text, font, color);
            }
        }

        public void DrawScreenLine(PointF a, PointF b, Color color, float width)
        {
            overlays.Add(g =>
            {
                using (Pen pen = new Pen(color, width))
                {
                    g.DrawLine(pen, a, b);
                }
            });
        }

        public void DrawScreenText(PointF point, string text, Font font, Color color)
        {
            overlays.Add(g =>
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    g.DrawString(text, font, brush, point);
                }
            });
        }

        /// <summary>
        /// Paints the queued primitives far to near, then the overlays in call order, onto the back
        /// buffer.
        /// </summary>
        public void EndScene()
        {
            if (backBuffer == null)
            {
                return;
            }
            using (Graphics g = Graphics.FromImage(backBuffer))
            {
                g.SmoothingMode = SmoothingMode.None;
                // A stable sort: primitives at the same depth keep their call order.
                foreach (KeyValuePair<float, Action<Graphics>> primitive in primitives.OrderByDescending(p => p.Key))
                {
                    primitive.Value(g);
                }
                foreach (Action<Graphics> overlay in overlays)
                {
                    overlay(g);
                }
            }
            primitives.Clear();
            overlays.Clear();
        }

        /// <summary>
        /// Copies the back buffer to the window.
        /// </summary>
        public void Present()
        {
            if (backBuffer != null && window.IsHandleCreated)
            {
                using (Graphics g = window.CreateGraphics())
                {
                    g.DrawImageUnscaled(backBuffer, 0, 0);
                }
            }
        }

        public void Dispose()
        {
            if (backBuffer != null)
            {
                backBuffer.Dispose();
                backBuffer = null;
            }
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }
    }
}
