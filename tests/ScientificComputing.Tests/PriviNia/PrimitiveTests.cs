/*
 * Draws single primitives in the 2-D top view and checks their shape by sampling snapshot pixels.
 * In Scene.Anchored(30, 20), world (15,10) lands on pixel (150,100) at about 9.09 px per unit, so
 * 5 units is about 45.5 px; the expected pixels below follow from that scale.
 */
using System.Drawing;
using System.Linq;
using PriviNia;
using Xunit;

namespace ScientificComputing.Tests.PriviNia
{
    [Collection("PriviNia")]
    public class PrimitiveTests
    {
        private static Bitmap Paint(Scene scene)
        {
            // The first paint happens here: show, switch to the top view, then snapshot.
            return scene.Show().TwoDTop().Snapshot();
        }

        private static T Polyline<T>(T feature, params double[] xy)
        {
            // T must be a PolygonFeature or a PolylineFeature, cast through object because T is
            // generic; any other type fails the cast.
            var vertices = feature is PolygonFeature ? ((PolygonFeature)(object)feature).Items : ((PolylineFeature)(object)feature).Items;
            // Coordinates come as x, y pairs at z = 0; an odd count leaves xy[i + 1] out of range.
            for (int i = 0; i < xy.Length; i += 2)
            {
                vertices.Add(new Vertex3d(xy[i], xy[i + 1], 0));
            }
            return feature;
        }

        [Fact]
        public void PointSetDrawsItsPoints()
        {
            using (Scene scene = Scene.Anchored(30, 20))
            {
                PointFeatureSet points = new PointFeatureSet();
                points.Items.Add(new PointFeature(15, 10, 0, Color.Blue, 5f));
                scene.Ctrl.AllFeatureSets.Items.Add(points);
                Assert.True(Scene.Near(Paint(scene), 150, 100, Color.Blue));
            }
        }

        [Fact]
        public void LinesAndPolylinesDrawInTheirStyles()
        {
            LineFeature dashed = new LineFeature(0, 10, 0, 30, 10, 0, Color.Green, 3f, true, LineStyleEnum.Dash, 1f);
            using (Scene scene = Scene.Anchored(30, 20, new LineFeature(0, 10, 0, 30, 10, 0, Color.Green, 3f, true, LineStyleEnum.Solid, 1f)))
            {
                Bitmap picture = Paint(scene);
                // Pixels 50 and 250 are world x 4 and 26, both on the segment from x 0 to 30 at y
                // 10.
                Assert.True(Scene.Near(picture, 50, 100, Color.Green) && Scene.Near(picture, 250, 100, Color.Green));
                scene.Ctrl.AllFeatures.Items[2] = dashed;
                picture = scene.Snapshot();
                // The dashed line needs only a new snapshot; its row must hold both green dashes
                // and white gaps.
                var row = Enumerable.Range(20, 260).Select(x => picture.GetPixel(x, 100).ToArgb()).ToList();
                Assert.Contains(Color.Green.ToArgb(), row);
                Assert.Contains(Color.White.ToArgb(), row);
            }
            // One world unit wide, not fixed: about 9 px, so 4 px right of the line is still red.
            using (Scene scene = Scene.Anchored(30, 20, Polyline(new PolylineFeature(Color.Red, 1f, false, LineStyleEnum.Solid, 1f), 5, 5, 15, 15, 25, 5)))
            {
                Bitmap picture = Paint(scene);
                // Pixel (104.5,100) is world (10,10) on the first segment, and (150,54.5) is the
                // apex (15,15).
                Assert.True(Scene.Near(picture, 104.5, 100, Color.Red) && Scene.Near(picture, 150, 54.5, Color.Red));
                Assert.True(Scene.Near(picture, 108.5, 100, Color.Red));
            }
        }

        [Fact]
        public void PolygonsFillAndOutline()
        {
            using (Scene scene = Scene.Anchored(30, 20, Polyline(new PolygonFeature(true, Color.Black, 1f, true, LineStyleEnum.Solid, 1f, true, Color.Yellow), 10, 5, 20, 5, 20, 15, 10, 15)))
            {
                Bitmap picture = Paint(scene);
                // (15,10) lies inside the square 10..20 by 5..15, so it shows the fill; x = 10 is
                // the left edge, so it shows the outline.
                Assert.Equal(Color.Yellow.ToArgb(), picture.GetPixel(150, 100).ToArgb());
                Assert.True(Scene.Near(picture, 104.5, 100, Color.Black));
            }
        }

        [Fact]
        public void CirclesArcsAndEllipsesFollowTheirGeometry()
        {
            using (Scene scene = Scene.Anchored(30, 20, new CircleFeature(15, 10, 0, 5f, Color.Blue, 1f, true, LineStyleEnum.Solid, 1f)))
            {
                Bitmap picture = Paint(scene);
                // Pixels 195.5 and 54.5 are 5 units right of and above the centre, on the circle;
                // the centre stays white.
                Assert.True(Scene.Near(picture, 195.5, 100, Color.Blue) && Scene.Near(picture, 150, 54.5, Color.Blue));
                Assert.Equal(Color.White.ToArgb(), picture.GetPixel(150, 100).ToArgb());
            }
            using (Scene scene = Scene.Anchored(30, 20, new ArcFeature(15, 10, 0, 10f, 10f, 0f, 90f, 0f, Color.Red, 1f, true, LineStyleEnum.Solid, 1f)))
            {
                Bitmap picture = Paint(scene);
                // 10f by 10f gives radius 5. The 0°–90° arc passes x = 20 at 0° but not x = 10,
                // which lies at 180°.
                Assert.True(Scene.Near(picture, 195.5, 100, Color.Red));
                Assert.False(Scene.Near(picture, 104.5, 100, Color.Red));
            }
            using (Scene scene = Scene.Anchored(30, 20, new EllipseFeature(15, 10, 0, 20f, 10f, 0f, Color.Green, 1f, true, LineStyleEnum.Solid, 1f), new EllipseFeature(15, 10, 0, 20f, 10f, 90f, Color.Magenta, 1f, true, LineStyleEnum.Solid, 1f)))
            {
                Bitmap picture = Paint(scene);
                // 20f by 10f gives half-axes of 10 and 5. Unrotated, green reaches x = 25 at pixel
                // 240.9; turned 90°, magenta reaches y = 20 at pixel 9.1.
                Assert.True(Scene.Near(picture, 240.9, 100, Color.Green) && Scene.Near(picture, 150, 9.1, Color.Magenta));
            }
        }

        [Fact]
        public void TextHangsFromItsPointAndLabelsNeedTheDevice()
        {
            Font font = new Font("Arial", 20f);
            using (Scene scene = Scene.Anchored(30, 20, new Text2dFeature(15, 10, 0, Color.Black, "WWWW", font)))
            {
                // A label built before the first paint has no device to build on.
                scene.Ctrl.AllFeatures.Items.Add(new Text3dFeature(new Graph(scene.Ctrl), "WWWW", 0, 15, 0, null, 1f, Color.Red, font, 1f, 1f));
                Bitmap picture = Paint(scene);
                // (15,10) is pixel (150,100); the text fills the box below and to the right of it,
                // with nothing left of x = 140.
                Assert.True(Scene.Count(picture, Color.Black, 150, 250, 100, 140) > 50);
                Assert.Equal(0, Scene.Count(picture, Color.Black, 0, 140, 0, 200));
                Assert.Equal(0, Scene.Count(picture, Color.Red, 0, 300, 0, 200));
                scene.Ctrl.AllFeatures.Items.Add(new Text3dFeature(new Graph(scene.Ctrl), "WWWW", 0, 15, 0, null, 1f, Color.Blue, font, 1f, 1f));
                // Added after the first paint, the blue label is drawn: its point (0,15) is pixel
                // (13.6,54.5), the corner of the counted box.
                Assert.True(Scene.Count(scene.Snapshot(), Color.Blue, 14, 140, 54, 100) > 50);
            }
        }

        [Fact]
        public void BlocksAreSolidBoxes()
        {
            using (Scene scene = Scene.Anchored(30, 20, new BlockFeature(15, 10, 0, 10f, 10f, 10f, Color.Blue, null, 1f)))
            {
                Bitmap picture = Paint(scene);
                Assert.Equal(Color.Blue.ToArgb(), picture.GetPixel(150, 100).ToArgb());
                // A 10-unit block centred on x = 15 spans 10..20; pixel 210 is x ≈ 21.6, past its
                // edge, so it stays white.
                Assert.Equal(Color.White.ToArgb(), picture.GetPixel(210, 100).ToArgb());
            }
        }
    }
}
