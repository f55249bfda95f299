/*
 * Exercises the graph control end to end: first paint and extents, standard views, the spherical
 * camera, projection updates and their events, the native matrix helpers, clipboard capture,
 * frustum tests, solid tessellation, disposal and a separate example program. Most tests build a
 * Scene and show it so the control paints once, then read camera state or sample snapshot pixels.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using PriviNia;
using Xunit;

namespace ScientificComputing.Tests.PriviNia
{
    [Collection("PriviNia")]
    public class GraphCtrlTests
    {
        private static SphereFeature Sphere(double x, double y, double z, Color color)
        {
            return new SphereFeature(x, y, z, 1f, 8, 16, color, null, 1f);
        }

        // Spheres of radius 1 at (0,0,0) and (8,18,28): extents -1..9, -1..19, -1..29.
        private static Scene TwoSpheres()
        {
            return new Scene(300, 200, Sphere(0, 0, 0, Color.Red), Sphere(8, 18, 28, Color.Blue));
        }

        [Fact]
        public void FirstPaintSetsUpAndRendersASolidSet()
        {
            // The set is added before the first Show, so the first paint must set up the device
            // and render a set it has never drawn.
            using (Scene scene = new Scene(200, 200))
            {
                SphereFeatureSet spheres = new SphereFeatureSet(null, 1f);
                spheres.Items.Add(Sphere(0, 0, 0, Color.Red));
                scene.Ctrl.AllFeatureSets.Items.Add(spheres);
                Bitmap picture = scene.Show().Snapshot();
                Assert.Equal(Color.Red.ToArgb(), picture.GetPixel(100, 100).ToArgb());
                Assert.Equal(scene.Ctrl.BackColor.ToArgb(), picture.GetPixel(2, 2).ToArgb());
            }
        }

        [Fact]
        public void ExtentsAreTakenAtTheFirstPaint()
        {
            using (Scene scene = TwoSpheres())
            {
                double x0, y0, z0, x1, y1, z1;
                // Before any paint, GetExtents returns false; after showing, it returns the
                // extents predicted by the comment above TwoSpheres.
                Assert.False(scene.Ctrl.GetExtents(out x0, out y0, out z0, out x1, out y1, out z1));
                scene.Show();
                Assert.True(scene.Ctrl.GetExtents(out x0, out y0, out z0, out x1, out y1, out z1));
                Assert.Equal(new[] { -1.0, -1, -1, 9, 19, 29 }, new[] { x0, y0, z0, x1, y1, z1 });
            }
        }

        private static void AssertEye(Scene scene, double x, double y, double z)
        {
            double eyeX, eyeY, eyeZ;
            scene.Ctrl.CameraSettings.GetEye(out eyeX, out eyeY, out eyeZ);
            Assert.Equal(x, eyeX, 2);
            Assert.Equal(y, eyeY, 2);
            Assert.Equal(z, eyeZ, 2);
        }

        [Fact]
        public void ViewsAreRightHanded()
        {
            using (Scene scene = TwoSpheres().Show())
            {
                scene.Ctrl.ViewTop();
                // The top and right views put the eye 37.417 units beyond the box face, the length
                // of the extents' diagonal √(10²+20²+30²). That gives z = 14 + 15 + 37.417 =
                // 66.417 and x = 4 + 5 + 37.417 = 46.417, looking at the centre (4,9,14).
                AssertEye(scene, 4, 9, 66.417);
                scene.Ctrl.ResetView();
                AssertEye(scene, 4, -19.708, 47.708);
                scene.Ctrl.ViewRight();
                AssertEye(scene, 46.417, 9, 14);
            }
            using (Scene scene = new Scene(300, 200, Sphere(0, 0, 0, Color.Red), Sphere(10, 0, 0, Color.Blue), Sphere(5, 5, 0, Color.Lime)).Show().TwoDTop())
            {
                Bitmap picture = scene.Snapshot();
                // Red at x = 0 and blue at x = 10 land about 227 px apart with red on the left,
                // and lime at y = 5 sits higher on the screen, so the top view shows +X to the
                // right and +Y up.
                PointF red = Scene.Centroid(picture, Color.Red), blue = Scene.Centroid(picture, Color.Blue), green = Scene.Centroid(picture, Color.Lime);
                Assert.InRange(red.X, 35.4, 37.4);
                Assert.InRange(blue.X, 262.6, 264.6);
                Assert.True(green.Y < red.Y && green.Y < blue.Y);
            }
        }

        [Fact]
        public void SphericalCameraRoundTrips()
        {
            using (Scene scene = TwoSpheres().Show())
            {
                scene.Ctrl.UpdateCameraView(5, 10, 15, 0, 0, 1, -60, 35, 20);
                // Eye = look-at + distance·(−sin xy·cos zx, −cos xy·cos zx, sin zx). With xy −60,
                // zx 35 and distance 20, that is 5 + 14.189, 10 − 8.192 and 15 + 11.472.
                // GetCameraView then returns the same angles and distance.
                AssertEye(scene, 19.189, 1.808, 26.472);
                double x, y, z;
                float vx, vy, vz, xy, zx, dist;
                Assert.True(scene.Ctrl.GetCameraView(out x, out y, out z, out vx, out vy, out vz, out xy, out zx, out dist));
                Assert.Equal(-60, xy, 2);
                Assert.Equal(35, zx, 2);
                Assert.Equal(20, dist, 2);
            }
        }

        [Fact]
        public unsafe void ProjectionChangeAppliesAtTheNextFrameAndFramesRaiseEvents()
        {
            using (Scene scene = new Scene(800, 400, Sphere(0, 0, 0, Color.Red)).Show())
            {
                int changed = 0, presented = 0;
                scene.Ctrl.ProjectionTypeChanged += (sender, e) => changed++;
                scene.Ctrl.DrawPresentation += (sender, e) => { Assert.Same(scene.Ctrl, sender); presented++; };
                Camera camera = scene.Ctrl.CameraSettings;
                camera.XRange = 10;
                camera.YRange = 10;
                camera.Projection = ProjectionType.ThreeD_Orthographic;
                scene.Ctrl.RunUpdate();
                scene.Ctrl.RunUpdate();
                Matrix4x4 projection = *(Matrix4x4*)camera.ProjMatrixPtr();
                // 0.1 and 0.2 are 2/20 and 2/10, as in MatrixOrthoRH below: a volume twice as wide
                // as high, like the 800 by 400 window. Two frames raised two presentations but
                // only one projection change.
                Assert.Equal(0.1f, projection.M11, 5);
                Assert.Equal(0.2f, projection.M22, 5);
                Assert.Equal(1, changed);
                Assert.Equal(2, presented);
            }
        }

        [Fact]
        public unsafe void MatrixHelpersAreRightHanded()
        {
            Matrix4x4 m;
            Vector3 eye = new Vector3(0, 0, 10), at = Vector3.Zero, up = Vector3.UnitY;
            // Eye at z = 10 looking at the origin with +Y up gives M11 = 1 and a view translation
            // M43 of −10.
            NativeModule.MatrixLookAtRH((CullingBuffer*)&m, (NativeViewMatrix*)&eye, (NativeViewMatrix*)&at, (NativeViewMatrix*)&up);
            Assert.Equal(new[] { 1f, -10f }, new[] { m.M11, m.M43 });
            NativeModule.MatrixPerspectiveFovRH((CullingBuffer*)&m, (float)(Math.PI / 2), 1f, 1f, 101f);
            // For near 1 and far 101, M33 and M43 are each 101/(1 − 101) = −1.01, and M34 is −1,
            // the right-handed form.
            Assert.Equal(new[] { -1.01f, -1.01f, -1f }, new[] { m.M33, m.M43, m.M34 });
            NativeModule.MatrixPerspectiveFovRH((CullingBuffer*)&m, (float)(Math.PI / 2), 1f, 5f, 2f);
            NativeModule.MatrixOrthoRH((CullingBuffer*)&m, 20f, 10f, -1e5f, 1e5f);
            // For width 20 and height 10, M11 = 2/20 and M22 = 2/10. With near −1e5 and far 1e5,
            // M33 = 1/(−2e5) = −5e-6 and M43 = −1e5/(−2e5) = 0.5.
            Assert.Equal(new[] { 0.1f, 0.2f, -5e-6f, 0.5f }, new[] { m.M11, m.M22, m.M33, m.M43 });
        }

        [Fact]
        public void CaptureGoesToTheClipboard()
        {
            using (Scene scene = TwoSpheres().Show())
            {
                // Clearing first stops an image already on the clipboard from satisfying the
                // check.
                Clipboard.Clear();
                scene.Ctrl.CaptureScreenToClipboard();
                Assert.True(Clipboard.ContainsImage());
            }
        }

        [Fact]
        public void FrustumDropsFeaturesOutOfView()
        {
            using (Scene scene = TwoSpheres().Show())
            {
                // (4,9,14) is the centre of the extents and passes the frustum test; a sphere 5000
                // units along x fails it.
                Assert.True(scene.Ctrl.CameraSettings.IsVisible(Sphere(4, 9, 14, Color.Red)));
                Assert.False(scene.Ctrl.CameraSettings.IsVisible(Sphere(5000, 9, 14, Color.Red)));
            }
        }

        [Fact]
        public void SolidsBuildTheirTriangles()
        {
            TriangleFeatureSet cone = new TriangleFeatureSet(null, 1f), sphere = new TriangleFeatureSet(null, 1f), pyramid = new TriangleFeatureSet(null, 1f);
            new ConeFeatureSet(null, 1f).Prepare(cone, new ConeFeature(0, 0, 0, 1f, 2f, Color.Red, true, null, 1f));
            new SphereFeatureSet(null, 1f).Prepare(sphere, new SphereFeature(0, 0, 0, 1f, 4, 8, Color.Red, null, 1f));
            new PyramidFeatureSet(null, 1f).Prepare(pyramid, new PyramidFeature(0, 0, 0, 1f, 1f, 1f, Color.Red, null, 1f));
            // Prepare fills the target triangle set from one solid; these are the triangle counts
            // for the arguments given.
            Assert.Equal(new[] { 120, 112, 6 }, new[] { cone.Items.Count, sphere.Items.Count, pyramid.Items.Count });
            Vector3d z = Vector3d.Cross(new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), false);
            Assert.Equal(new[] { 0.0, 0, 1 }, new[] { z.X, z.Y, z.Z });
        }

        [Fact]
        public unsafe void DisposeReleasesTheDevice()
        {
            using (Scene scene = TwoSpheres().Show())
            {
                scene.Ctrl.Dispose();
                // Disposing the control directly leaves no device handle behind.
                Assert.True(scene.Ctrl.DeviceHandle == null);
            }
        }

        [Fact]
        public void ExampleSavesAPictureOfTheSolids()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GraphExample.exe");
            string png = Path.Combine(Path.GetTempPath(), "graph-example-" + Guid.NewGuid() + ".png");
            // Runs GraphExample.exe from the test output folder under mono, passing the temporary
            // PNG path. A nonzero exit code fails the test with the program's stderr as the
            // message.
            using (Process example = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + png + "\"") { UseShellExecute = false, RedirectStandardError = true }))
            {
                Assert.True(example.WaitForExit(60000), "timeout");
                Assert.True(example.ExitCode == 0, example.StandardError.ReadToEnd());
            }
            using (Bitmap picture = new Bitmap(png))
            {
                int width = picture.Width;
                // Samples every seventh pixel in row-major order (index i·7 gives column i·7 mod
                // width and row i·7 div width) and requires more than one distinct colour, so a
                // blank picture fails.
                Assert.True(Enumerable.Range(0, width * picture.Height / 7).Select(i => picture.GetPixel(i * 7 % width, i * 7 / width).ToArgb()).Distinct().Count() > 1);
            }
            File.Delete(png);
        }
    }
}
