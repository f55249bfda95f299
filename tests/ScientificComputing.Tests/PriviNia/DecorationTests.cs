/*
 * Renders small scenes in the graph control and checks its decorations by reading colours back
 * from snapshots: 3-D and 2-D axis grids, the look-at crosshair, lighting and the settings dialog.
 * Each decoration gets a colour no feature uses, so finding or counting that colour in the picture
 * shows whether it was drawn.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using PriviNia;
using Xunit;

namespace ScientificComputing.Tests.PriviNia
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so PriviNia tests never run alongside
    /// each other.
    /// </summary>
    [Collection("PriviNia")]
    public class DecorationTests
    {
        [Fact]
        public void ThreeDAxesDrawTheirGridWhenVisible()
        {
            using (Scene scene = new Scene(200, 200, new SphereFeature(0, 0, 0, 1f, 8, 16, Color.Red, null, 1f)).Show())
            {
                Axes3d axes = scene.Ctrl.Axes3dSettings;
                // Spacing rounds down to a power of ten: 47 gives 10 and 250 gives 100. A zero
                // range yields 1, not a zero step.
                Assert.Equal(10f, axes.GetAxis(AxisKind.XY_Middle).ComputeAutoSpacing(47, 0));
                Assert.Equal(new[] { 100.0, 1 }, new[] { scene.Ctrl.Axis2dSettings.RoundToLog(250, 0), scene.Ctrl.Axis2dSettings.RoundToLog(0, 0) });
                axes.LineColor = Color.Lime;
                // Axes start hidden, so recolouring them draws nothing; only Visible = true puts
                // lime into the next snapshot.
                Assert.Equal(0, Scene.Count(scene.Snapshot(), Color.Lime, 0, 200, 0, 200));
                axes.Visible = true;
                Assert.True(Scene.Count(scene.Snapshot(), Color.Lime, 0, 200, 0, 200) > 0);
            }
        }

        [Fact]
        public void TwoDAxesDrawLinesAtMultiplesOfTheSpacingInTheWindow()
        {
            using (Scene scene = Scene.Anchored(250, 100).Show().TwoDTop())
            {
                scene.Ctrl.Axis2dSettings.Visible = true;
                scene.Ctrl.Axis2dSettings.LineColor = Color.Lime;
                Bitmap picture = scene.Snapshot();
                // At 300 px for 275 units (250 plus a tenth), 122.7 and 231.8 lie 25 units left
                // and 75 units right of the centre x = 125, which is x = 100 and x = 200. 177.3 is
                // x = 150, which is not a multiple of the 100 spacing.
                Assert.True(Scene.Near(picture, 122.7, 100, Color.Lime));
                Assert.True(Scene.Near(picture, 231.8, 100, Color.Lime));
                Assert.False(Scene.Near(picture, 177.3, 100, Color.Lime));
            }
        }

        [Fact]
        public void LookAtCrosshairRunsThroughTheLookAtPoint()
        {
            using (Scene scene = Scene.Anchored(30, 20).Show().TwoDTop())
            {
                LookAt lookAt = scene.Ctrl.LookAtSettings;
                lookAt.LineColor = Color.Magenta;
                Assert.Equal(0, Scene.Count(scene.Snapshot(), Color.Magenta, 0, 300, 0, 200));
                lookAt.Visible = true;
                Assert.True(Scene.Near(scene.Snapshot(), 165, 100, Color.Magenta));
            }
        }

        [Fact]
        public void LightReachesTheDevice()
        {
            Vector3d up = new Vector3d(0, 0, 1);
            Color color = Color.FromArgb(200, 100, 50);
            TriangleFeature triangle = new TriangleFeature(new Vertex3d(0, 0, 0), new Vertex3d(30, 0, 0), new Vertex3d(0, 20, 0), up, up, up, color, color, color, null, null, null, null, 1f);
            using (Scene scene = Scene.Anchored(30, 20, triangle).Show().TwoDTop())
            {
                Light light = scene.Ctrl.LightSettings;
                light.Enabled = true;
                light.TiltDeg = 90;
                // Pixel (59,145) is world (5,5) at about 9.09 px per unit around (15,10), inside
                // the triangle. Light from above the +Z normals scales each channel by 1.25, and
                // light from below scales it by 0.25, truncated: 200,100,50 becomes 250,125,62 or
                // 50,25,12. Disabled lighting gives the plain vertex colour.
                Assert.Equal(Color.FromArgb(250, 125, 62).ToArgb(), scene.Snapshot().GetPixel(59, 145).ToArgb());
                light.TiltDeg = -90;
                Assert.Equal(Color.FromArgb(50, 25, 12).ToArgb(), scene.Snapshot().GetPixel(59, 145).ToArgb());
                light.Enabled = false;
                Assert.Equal(color.ToArgb(), scene.Snapshot().GetPixel(59, 145).ToArgb());
            }
        }

        [Fact]
        public unsafe void SettingsDialogOkWritesTheValuesBack()
        {
            using (Scene scene = new Scene(200, 200, new SphereFeature(0, 0, 0, 1f, 8, 16, Color.Red, null, 1f)).Show())
            using (SettingsDialog dialog = new SettingsDialog(scene.Ctrl))
            {
                dialog.Show();
                // Finds each control by name anywhere in the dialog; Single throws if a name is
                // missing or duplicated.
                Func<string, Control> find = name => dialog.Controls.Find(name, true).Single();
                find("textBoxLookAtXName").Text = "North";
                ((TrackBar)find("trackBarDirection")).Value = 200;
                ((CheckBox)find("checkBoxAxes3dXAutoSpacing")).Checked = false;
                find("textBoxAxes3dXSpacing").Text = "2.5";
                ((NumericUpDown)find("numericUpDownCameraFOV")).Value = 60;
                // Clicking the accept button copies the edited fields into the control's settings
                // objects, which the asserts below read back.
                dialog.AcceptButton.PerformClick();
                Assert.Equal("North", scene.Ctrl.LookAtSettings.XName);
                Assert.Equal(200, scene.Ctrl.LightSettings.DirectionDeg);
                Assert.False(scene.Ctrl.Axes3dSettings.XGridAutoSpacing);
                Assert.Equal(2.5, scene.Ctrl.Axes3dSettings.XGridSpacing);
                Assert.Equal(60f, scene.Ctrl.CameraSettings.FovAngle);
                // The raw pointer is read as a Matrix4x4. Its M22 is cot(fov/2), and for 60° that
                // is 1/tan 30° ≈ 1.732, so the new angle is already in the projection.
                Assert.Equal(1.732f, (*(Matrix4x4*)scene.Ctrl.CameraSettings.ProjMatrixPtr()).M22, 3);
            }
        }
    }
}
