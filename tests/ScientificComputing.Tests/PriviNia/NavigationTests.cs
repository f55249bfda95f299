/*
 * Checks camera navigation in the graph control: each CameraMotion applied from one reset view,
 * keyboard and wheel input, left-drag orbiting, rectangle and polygon selection, and distance
 * measuring. Input is fed by invoking the control's protected On* methods through reflection with
 * synthetic event arguments. Results are read back through GetCameraView as a nine-value array, or
 * from snapshot pixels.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PriviNia;
using Xunit;

namespace ScientificComputing.Tests.PriviNia
{
    [Collection("PriviNia")]
    public class NavigationTests
    {
        private const float HalfPi = (float)(Math.PI / 2);

        // A sphere at the origin, seen from (10,0,0) with +Z up.
        private static Scene Start()
        {
            Scene scene = new Scene(300, 200, new SphereFeature(0, 0, 0, 1f, 8, 16, Color.Red, null, 1f)).Show();
            Reset(scene);
            return scene;
        }

        private static void Reset(Scene scene)
        {
            // Look-at at the origin, +Z up, xy −90°, zx 0° and range 10 put the eye at 10·(−sin
            // xy, −cos xy, 0) = (10,0,0).
            scene.Ctrl.UpdateCameraView(0, 0, 0, 0, 0, 1, -90, 0, 10);
        }

        // Look-at x, y, z, up x, y, z, XY, ZX, range.
        private static float[] View(Scene scene)
        {
            double x, y, z;
            float vx, vy, vz, xy, zx, dist;
            scene.Ctrl.GetCameraView(out x, out y, out z, out vx, out vy, out vz, out xy, out zx, out dist);
            return new[] { (float)x, (float)y, (float)z, vx, vy, vz, xy, zx, dist };
        }

        private static float[] After(Scene scene, CameraMotion motion, float amount)
        {
            // Each motion starts from the same reset view, so every result below reflects that one
            // motion alone.
            Reset(scene);
            scene.Ctrl.CameraSettings.Move(motion, amount);
            return View(scene);
        }

        private static void AssertNear(float[] expected, float[] actual)
        {
            for (int k = 0; k < expected.Length; k++)
            {
                // Tolerance is 1e-3 per value; the failure message lists the whole actual array.
                Assert.True(Math.Abs(expected[k] - actual[k]) < 1e-3, "value " + k + ": " + string.Join(", ", actual));
            }
        }

        // The control's own handlers are reached through the protected On* methods that raise its events.
        private static void Raise(Control ctrl, string method, EventArgs e)
        {
            // Invoking the base MethodInfo dispatches virtually, so the control's overrides run
            // and its events fire without real window messages.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctrl, new object[] { e });
        }

        private static void Mouse(Scene scene, string method, MouseButtons button, double x, double y)
        {
            Raise(scene.Ctrl, method, new MouseEventArgs(button, 1, (int)Math.Round(x), (int)Math.Round(y), 0));
        }

        private static void Click(Scene scene, MouseButtons button, double x, double y)
        {
            Mouse(scene, "OnMouseDown", button, x, y);
            Mouse(scene, "OnMouseUp", button, x, y);
        }

        [Fact]
        public void MotionsKeysAndWheelMoveTheCamera()
        {
            using (Scene scene = Start())
            {
                // OrbitHorizontal by π/2 turns xy from −90 to −180, MoveX 2.5 shifts look-at x to
                // 2.5, and Zoom −2 shortens the range from 10 to 8.
                Assert.Equal(-180f, After(scene, CameraMotion.OrbitHorizontal, HalfPi)[6], 3);
                Assert.Equal(2.5f, After(scene, CameraMotion.MoveX, 2.5f)[0], 3);
                Assert.Equal(8f, After(scene, CameraMotion.Zoom, -2f)[8], 3);
                // Dolly −2 moves the look-at to (−2,0,0) with angles and range unchanged, so the
                // eye moves with it. Truck 1 shifts the look-at sideways to (0,1,0).
                AssertNear(new[] { -2f, 0, 0, 0, 0, 1, -90, 0, 10 }, After(scene, CameraMotion.Dolly, -2f));
                AssertNear(new[] { 0f, 1, 0 }, After(scene, CameraMotion.Truck, 1f).Take(3).ToArray());
                // Roll π/2 turns up from +Z to −Y. Yaw π/2 swings the look-at around the eye at
                // (10,0,0) to (10,−10,0). Pitch π/2 lifts it to (10,0,10), with up becoming +X.
                // OrbitVertical −π/4 gives zx 45°.
                AssertNear(new[] { 0f, -1, 0 }, After(scene, CameraMotion.Roll, HalfPi).Skip(3).Take(3).ToArray());
                AssertNear(new[] { 10f, -10, 0 }, After(scene, CameraMotion.Yaw, HalfPi).Take(3).ToArray());
                AssertNear(new[] { 10f, 0, 10, 1, 0, 0 }, After(scene, CameraMotion.Pitch, HalfPi).Take(6).ToArray());
                Assert.Equal(45f, After(scene, CameraMotion.OrbitVertical, -HalfPi / 2)[7], 3);

                scene.Ctrl.NavigationEnabled = true;
                Reset(scene);
                Raise(scene.Ctrl, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Left));
                // One Left key step turns xy by 0.05 rad (2.865°), from −90 to −92.865.
                Assert.Equal(-92.865f, View(scene)[6], 3);
                Reset(scene);
                Raise(scene.Ctrl, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 150, 100, 120));
                // One wheel notch of 120 at the window centre brings the 3-D range from 10 to 7.6.
                // In 2-D orthographic mode, the same notch scales XRange by 0.8 instead.
                Assert.Equal(7.6f, View(scene)[8], 3);

                Camera camera = scene.Ctrl.CameraSettings;
                camera.Projection = ProjectionType.TwoD_Orthographic;
                float xRange = camera.XRange;
                Raise(scene.Ctrl, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 150, 100, 120));
                Assert.Equal(xRange * 0.8f, camera.XRange, 4);
            }
        }

        [Fact]
        public void ResetViewAfterAWheelZoomRestoresTheTwoDPicture()
        {
            using (Scene scene = new Scene(300, 200, new PointFeature(0, 0, 0, Color.Blue, 5f), new PointFeature(20, 10, 0, Color.Red, 5f)).Show().TwoDTop())
            {
                scene.Ctrl.NavigationEnabled = true;
                Assert.True(Scene.Count(scene.Snapshot(), Color.Red, 0, 300, 0, 200) > 0);
                for (int notch = 0; notch < 3; notch++)
                {
                    Raise(scene.Ctrl, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 150, 100, 120));
                }
                // Three notches leave 0.8³ = 0.512 of the width, which pushes the red point at
                // (20,10) out of view; ResetView must bring back the full 2-D fit.
                Assert.Equal(0, Scene.Count(scene.Snapshot(), Color.Red, 0, 300, 0, 200));
                scene.Ctrl.ResetView();
                Assert.True(Scene.Count(scene.Snapshot(), Color.Red, 0, 300, 0, 200) > 0);
            }
        }

        [Fact]
        public void LeftDragOrbitsAndDrawsPreviews()
        {
            using (Scene scene = Start())
            {
                int previews = 0;
                scene.Ctrl.DrawPreview += (sender, e) => previews++;
                scene.Ctrl.NavigationEnabled = true;
                Mouse(scene, "OnMouseDown", MouseButtons.Left, 100, 100);
                Mouse(scene, "OnMouseMove", MouseButtons.Left, 150, 100);
                Mouse(scene, "OnMouseUp", MouseButtons.Left, 150, 100);
                // A 50 px drag to the right adds 0.5 rad (28.65°) to xy, taking −90 to −61.35, so
                // each pixel is worth 0.01 rad.
                Assert.Equal(-61.35f, View(scene)[6], 2);
                Assert.True(previews >= 1);
            }
        }

        [Fact]
        public void RectangleSelectionIsDefinedABareClickIsNot()
        {
            using (Scene scene = Start())
            {
                int defined = 0, undefined = 0;
                scene.Ctrl.SelectionDefined += (sender, e) => defined++;
                scene.Ctrl.SelectionUndefined += (sender, e) => undefined++;
                scene.Ctrl.BeginSelection(SelectMode.Rectangle);
                Mouse(scene, "OnMouseDown", MouseButtons.Left, 20, 20);
                Mouse(scene, "OnMouseMove", MouseButtons.Left, 80, 60);
                Mouse(scene, "OnMouseUp", MouseButtons.Left, 80, 60);
                Assert.True(scene.Ctrl.SelectionTool.Defined);
                Assert.Equal(new[] { 1, 0 }, new[] { defined, undefined });
                // The drag from (20,20) to (80,60) defines a rectangle whose top edge passes
                // through (50,20), drawn in ForeColor.
                Assert.True(Scene.Near(scene.Snapshot(), 50, 20, scene.Ctrl.ForeColor));

                // A bare click raises SelectionUndefined and not SelectionDefined.
                Click(scene, MouseButtons.Left, 40, 40);
                Assert.Equal(new[] { 1, 1 }, new[] { defined, undefined });

                // Pressing A during selection ends it: the tool is dropped, navigation is back on
                // and the cursor is the default.
                Raise(scene.Ctrl, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.A));
                Assert.Null(scene.Ctrl.SelectionTool);
                Assert.True(scene.Ctrl.NavigationEnabled);
                Assert.Equal(Cursors.Default, scene.Ctrl.Cursor);
            }
        }

        [Fact]
        public void PolygonSelectionClosesOnARightClick()
        {
            using (Scene scene = Start())
            {
                int defined = 0;
                scene.Ctrl.SelectionDefined += (sender, e) => defined++;
                scene.Ctrl.BeginSelection(SelectMode.Inside);
                Click(scene, MouseButtons.Left, 20, 20);
                Click(scene, MouseButtons.Left, 120, 20);
                // Two vertices define nothing. A third vertex plus a right click defines the
                // polygon once, and since the closing edge meets (20,20), the right-click position
                // is not a vertex.
                Assert.Equal(0, defined);
                Click(scene, MouseButtons.Left, 120, 120);
                Click(scene, MouseButtons.Right, 0, 0);
                Assert.Equal(1, defined);
                // The closing edge runs from (120,120) back to (20,20).
                Assert.True(Scene.Near(scene.Snapshot(), 70, 70, scene.Ctrl.ForeColor));
            }
        }

        [Fact]
        public void DistanceBetweenTwoPointsIsDrawn()
        {
            // 2-D Top over (0,0)..(3,4) on 300x200: 4.4 units over 200 px, centred on (1.5,2).
            Func<double, double, PointF> pixel = (x, y) => new PointF((float)(150 + (x - 1.5) * 200 / 4.4), (float)(100 - (y - 2) * 200 / 4.4));
            using (Scene scene = new Scene(300, 200, new PointFeature(0, 0, 0, Color.Red, 5f), new PointFeature(3, 4, 0, Color.Red, 5f)).Show().TwoDTop())
            {
                scene.Ctrl.Refresh();
                scene.Ctrl.BeginDistance();
                // At 200/4.4 ≈ 45.45 px per unit, (0,0) is about (81.8, 190.9) and (3,4) is about
                // (218.2, 9.1). Each click lands 4 px inside its point, toward the other point.
                Click(scene, MouseButtons.Left, pixel(0, 0).X + 4, pixel(0, 0).Y - 4);
                Click(scene, MouseButtons.Left, pixel(3, 4).X - 4, pixel(3, 4).Y + 4);
                Bitmap picture = scene.Snapshot();
                Color fore = scene.Ctrl.ForeColor;
                // (1.5,2) maps to (150,100), the segment's middle; (0.75,1) is a quarter of the
                // way along.
                Assert.True(Scene.Near(picture, pixel(1.5, 2).X, pixel(1.5, 2).Y, fore));
                Assert.True(Scene.Near(picture, pixel(0.75, 1).X, pixel(0.75, 1).Y, fore));
                // The length is written below and right of the middle, away from the segment.
                int back = scene.Ctrl.BackColor.ToArgb();
                // Counts columns 155 to 194 that have any non-background pixel in rows 100 to 114;
                // more than ten means text is there.
                Assert.True(Enumerable.Range(155, 40).Count(x => Enumerable.Range(100, 15).Any(y => picture.GetPixel(x, y).ToArgb() != back)) > 10);
            }
        }
    }
}
