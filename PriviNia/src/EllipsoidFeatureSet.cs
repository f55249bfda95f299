/*
 * Renders a set of ellipsoid features by tessellating each visible one into triangles and drawing
 * them together through one temporary TriangleFeatureSet. Draw chooses the base level-of-detail
 * path or DrawEllipsoids, which picks a decimation step and calls LodDrawFeatures. That method
 * culls ellipsoids against the camera and hands each remaining one to Prepare. Prepare builds
 * horizontal elliptical rings with GenerateEllipsePlane, stitches them and the two poles into a
 * mesh through GenerateTriangleMesh and MergeIntoTriangles, then shifts the mesh to the
 * ellipsoid's centre.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PriviNia
{
    public class EllipsoidFeatureSet : FeatureSet
    {
        private Texture tx;
        private float textureScale;

        /// <summary>
        /// Preview and clipping start on, so interactive draws are decimated and off-screen
        /// ellipsoids skipped. If an assignment throws, the finally block disposes the base before
        /// the exception leaves, because the caller never receives the object.
        /// </summary>
        public EllipsoidFeatureSet(Texture texture, float textureScale)
            :
            base()
        {
            bool finish = false;

            try
            {
                this.preview = true;

                this.visible = true;
                this.deleted = false;
                this.clip = true;

                this.tx = texture;
                this.textureScale = textureScale;

                finish = true;
            }
            finally
            {
                if (!finish)
                {
                    base.Dispose(true);
                }
            }
        }

        private void Preserve()
        {
            this.tag = null;
        }

        /// <summary>
        /// The finalizer path runs only base cleanup. Explicit disposal clears the tag first, and
        /// the finally block still disposes the base if that step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false); return;
            }

            try
            {
                Preserve();
            }
            finally
            {
                base.Dispose(true);
            }
        }

        internal override void Draw(bool presentation, Graph graph)
        {
            // Nothing is drawn when hidden or deleted, or in device-lost mode.
            if (!visible || deleted || graph.InDeviceLostMode()) return;

            if (lod)
            {
                LodDraw(presentation, graph);
            }
            else
            {
                DrawEllipsoids(presentation, graph);
            }
        }

        /// <summary>
        /// Presentation draws keep every ellipsoid. Otherwise, with preview on, candidates are
        /// stepped by previewDecimation: a factor of 3 over 10 items keeps indices 0, 3, 6 and 9.
        /// </summary>
        public void DrawEllipsoids(bool presentation, Graph graph)
        {
            if (items.Count == 0) return;

            int decimationFactor = 1;

            if (!presentation)
            {
                if (preview)
                {
                    decimationFactor = previewDecimation;
                }
            }

            LodDrawFeatures(graph, decimationFactor);
        }

        /// <summary>
        /// Appends one ellipsoid's triangles to triangleFeatureSet. The mesh is built around the
        /// origin from the two poles, the equator ring and the rings below and above it, and each
        /// vertex is then offset by the feature's centre.
        /// </summary>
        public void Prepare(TriangleFeatureSet triangleFeatureSet, EllipsoidFeature ellipsoidFeature)
        {
            triangleFeatureSet.Preview = false;

            Vertex3d v1 = new Vertex3d();
            Vertex3d v2 = new Vertex3d();

            Triangle3d triangle3d;

            Vertex3d a, b, c;

            v1.X = 0f;
            v1.Y = 0f;
            v1.Z = (float)-ellipsoidFeature.ZSize;

            v2.X = 0f;
            v2.Y = 0f;
            v2.Z = (float)ellipsoidFeature.ZSize;

            List<Vertex3d> first = GenerateEllipsePlane(ellipsoidFeature.XSize, ellipsoidFeature.YSize, ellipsoidFeature.ZSize, 0, ellipsoidFeature.HorizontalPartitions);

            List<List<Vertex3d>> under = new List<List<Vertex3d>>();
            List<List<Vertex3d>> over = new List<List<Vertex3d>>();

            // Rings are spaced evenly over the full height 2·ZSize. With ZSize 1 and
            // VerticalPartitions 8, step is 0.25 and y_half is 4, so the under rings sit at -0.75,
            // -0.5 and -0.25 and the over rings at 0.25, 0.5 and 0.75.
            double relevelHeight = ellipsoidFeature.ZSize*2;

            double step = relevelHeight / ellipsoidFeature.VerticalPartitions;

            // Integer division. With fewer than four vertical partitions both loops are empty, and
            // the poles join the equator ring directly.
            int y_half = ellipsoidFeature.VerticalPartitions / 2;

            // Built bottom to top, so under[0] is the ring nearest the lower pole;
            // GenerateTriangleMesh relies on this order.
            for (int y=1; y < y_half; y++)
            {
                double offset = y * step - ellipsoidFeature.ZSize;

                List<Vertex3d> levelDown = GenerateEllipsePlane(ellipsoidFeature.XSize, ellipsoidFeature.YSize, ellipsoidFeature.ZSize, offset, ellipsoidFeature.HorizontalPartitions);
                under.Add(levelDown);
            }

            for (int y = 1; y < y_half; y++)
            {

                List<Vertex3d> levelUp = GenerateEllipsePlane(ellipsoidFeature.XSize, ellipsoidFeature.YSize, ellipsoidFeature.ZSize, y * step, ellipsoidFeature.HorizontalPartitions);
                over.Add(levelUp);
            }

          

            List<Triangle3d> triangles = GenerateTriangleMesh(v1, v2, first, under, over);

            for (int i = 0; i < triangles.Count; i++)
            {

                triangle3d = triangles[i];

                a = triangle3d.v1;
                b = triangle3d.v2;
                c = triangle3d.v3;

                Vertex3d v1n = new Vertex3d(ellipsoidFeature.XCenter + a.X, ellipsoidFeature.YCenter + a.Y, ellipsoidFeature.ZCenter + a.Z);
                Vertex3d v2n = new Vertex3d(ellipsoidFeature.XCenter + b.X, ellipsoidFeature.YCenter + b.Y, ellipsoidFeature.ZCenter + b.Z);
                Vertex3d v3n = new Vertex3d(ellipsoidFeature.XCenter + c.X, ellipsoidFeature.YCenter + c.Y, ellipsoidFeature.ZCenter + c.Z);

                // The face normal is the cross product of the two edges leaving the first vertex,
                // and all three corners share it.
                Vector3d va = Vector3d.MakeVector(v1n, v2n, false);
                Vector3d vb = Vector3d.MakeVector(v1n, v3n, false);

                Vector3d vn = Vector3d.Cross(va, vb, true);

                // Texture coordinates are the world X and Y of each shifted vertex, which is a
                // straight top-down projection.
                TextureCoord t1 = new TextureCoord((float)v1n.X, (float)v1n.Y);
                TextureCoord t2 = new TextureCoord((float)v2n.X, (float)v2n.Y);
                TextureCoord t3 = new TextureCoord((float)v3n.X, (float)v3n.Y);

                Color color1 = ellipsoidFeature.Color;
                Color color2 = ellipsoidFeature.Color;
                Color color3 = ellipsoidFeature.Color;

                TriangleFeature triangleFeature = new TriangleFeature(v1n, v2n, v3n, vn, vn, vn, color1, color2, color3, t1, t2, t3, null, 1f);
                triangleFeatureSet.Items.Add(triangleFeature);
            }

        }

        /// <summary>
        /// Builds one temporary triangle set per call and copies this set's visibility, transform
        /// and blending onto it. Its clipping and LOD are off because culling is done here, per
        /// ellipsoid. In LOD mode the entries of lodFeatureItems serve as indices into items;
        /// otherwise items are walked directly. Both paths step by decimationFactor.
        /// </summary>
        protected override void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            // LOD with nothing selected means there is nothing to draw, so no triangle set is
            // built.
            if ((lod) && (lodFeatureItemsCount == 0)) return;

            Camera camera = graph.GraphControl.CameraSettings;

            TriangleFeatureSet triangleFeatureSet = new TriangleFeatureSet(tx, textureScale);

            triangleFeatureSet.Clip = false;
            triangleFeatureSet.LOD = false;

            triangleFeatureSet.Preview = false;

            triangleFeatureSet.Visible = visible;
            triangleFeatureSet.Deleted = deleted;
            triangleFeatureSet.Transform = worldTransform;
            triangleFeatureSet.BlendSettings = blending;

            int i1;

            if (lod)
            {
                i1 = lodFeatureItemsCount;
            }
            else
            {
                i1 = items.Count;
            }

            EllipsoidFeature ellipsoidFeature;

            int index;

            for (int i = 0; i < i1; i += decimationFactor)
            {
                if (lod)
                {
                    index = lodFeatureItems[i];
                }
                else
                {
                    index = i;
                }

                ellipsoidFeature = (EllipsoidFeature)items[index];

                if (clip)
                {
                    if (!camera.IsVisible(ellipsoidFeature))
                    {
                        continue;
                    }
                }

                Prepare(triangleFeatureSet, ellipsoidFeature);
            }

            // draw them all at once

            triangleFeatureSet.Draw(true, graph);
            // The triangle set lives for this single draw only and is rebuilt from the ellipsoids
            // on each call.
            triangleFeatureSet.Dispose();
        }

        public Texture Tx
        {
            get
            {
                return tx;
            }
            set
            {
                tx = value;
            }
        }

        public float TextureScale
        {
            get
            {
                return textureScale;
            }
            set
            {
                textureScale = value;
            }
        }

        /// <summary>
        /// Empty, because the triangle set that does the drawing exists only inside
        /// LodDrawFeatures, so nothing is held here across a device loss.
        /// </summary>
        internal override void OnLostDevice()
        {

        }

        internal override void OnResetDevice(Graph graph)
        {

        }

        /// <summary>
        /// Returns one closed ring at height alignment. The ring walks x from -sx to sx on the +y
        /// side, comes back on the -y side, and repeats its start point. That gives 2·partitions +
        /// 1 vertices at every height, and the equal count lets neighbouring rings be stitched
        /// index by index.
        /// </summary>
        private List<Vertex3d> GenerateEllipsePlane(double Xsize, double Ysize, double Zsize, double alignment, int partitions)
        {
            List<Vertex3d> vertices = new List<Vertex3d>();

            // general equation for x ^ 2 / sx ^ 2 + y ^ 2 / sy ^ 2 + z ^ 2 / sz ^ 2 = 1 where sxyz - sizes

            // x = + -sqrt(sx^2*(1-z^2/sz^2))
            // y = + -sqrt(sy^2*(1-z^2/sz^2))

            double planeParameters = 1 - (alignment*alignment) / (Zsize * Zsize); // below 1

            // Half-width along X at this height. For example, ZSize 1 and alignment 0.5 give
            // planeParameters 0.75 and sx ≈ 0.866·Xsize.
            double sx = Math.Sqrt(planeParameters) * Xsize;

            double partitionStep = (sx * 2 / partitions);

            double x,y;

            // get lower part
            double xPlus = -sx;

            vertices.Add(new Vertex3d(xPlus, 0, alignment));

            for (int i=1;i<partitions;i++)
            {
                x = i * partitionStep - sx;
                y = GetVerticalParameter(x, Xsize, Ysize, planeParameters, partitionStep);
        
                vertices.Add(new Vertex3d(x, y, alignment));
            }

            vertices.Add(new Vertex3d(sx, 0, alignment));

            // get upper part
            int i1 = partitions - 1;
            // Walks back from the last interior point so the -y side continues the loop instead of
            // restarting at -sx.
            while (i1 > 0)
            {
                x = i1 * partitionStep - sx;
                y = GetVerticalParameter(x, Xsize, Ysize, planeParameters, partitionStep);
                vertices.Add(new Vertex3d(x, -y, alignment));

                i1--;
            }

            // Closes the ring: with partitions 4 the ring holds 9 vertices, and the last one
            // equals the first.
            vertices.Add(new Vertex3d(xPlus, 0, alignment));

            return vertices;
        }

        /// <summary>
        /// Y half-width at x, equal to sqrt(sx² − x²) scaled by Ysize/Xsize, since both axes shrink
        /// by the same factor at a given height.
        /// </summary>
        private double GetVerticalParameter(double x, double Xsize, double Ysize, double planeParameters, double partitionStep)
        {
            return Math.Sqrt(Xsize * Xsize * planeParameters - x * x) * (Ysize / Xsize);
        }

        /// <summary>
        /// Builds the surface from bottom to top: a fan from the lower pole v1 to the lowest ring,
        /// bands through the under rings, the equator and the over rings, then a fan from the upper
        /// pole v2. The upper fan takes each vertex pair in reverse order, so its winding is the
        /// opposite of the lower fan's. With rings of 2p + 1 vertices and k rings on each side,
        /// this yields 4p + 8pk triangles; p = 4 and k = 3 give 112.
        /// </summary>
        List<Triangle3d> GenerateTriangleMesh(Vertex3d v1, Vertex3d v2, List<Vertex3d> first, List<List<Vertex3d>> under, List<List<Vertex3d>> over)
        {
            List<Triangle3d> triangles3d = new List<Triangle3d>();

            List<Vertex3d> verticesDown;
          
            if (under.Count > 0)
            {
                // use first - under
                verticesDown = under[0];
            }
            else
            {
                // use first
                verticesDown = first;
            }

            for (int i = 1; i < verticesDown.Count; i++)
            {
                Vertex3d b = verticesDown[i - 1];
                Vertex3d c = verticesDown[i];

                Triangle3d triangle = new Triangle3d(v1, b, c);
                triangles3d.Add(triangle);
            }

            // connect under structure
            for (int i = 1; i < under.Count; i++)
            {
                MergeIntoTriangles(under[i - 1], under[i], triangles3d);
            }

            // connect first to last under structure
            if (under.Count > 0)
            {
                MergeIntoTriangles(under[under.Count - 1], first, triangles3d);
            }

            // connect first to first over structure
            if (over.Count > 0)
            {
                MergeIntoTriangles(first, over[0], triangles3d);
            }

            // connect over structure
            for (int i = 1; i < over.Count; i++)
            {
                MergeIntoTriangles(over[i - 1], over[i], triangles3d);
            }

            List<Vertex3d> verticesUp;

            if (over.Count > 0)
            {
                // use last - over
                verticesUp = over[over.Count - 1];
            }
            else
            {
                // use first
                verticesUp = first;
            }

            for (int i = 1; i < verticesUp.Count; i++)
            {
                Vertex3d b = verticesUp[i];
                Vertex3d c = verticesUp[i - 1];

                Triangle3d triangle = new Triangle3d(v2, b, c);
                triangles3d.Add(triangle);
            }

            return triangles3d;
        }

        /// <summary>
        /// Stitches two rings into a band of two triangles per pair of neighbouring vertices,
        /// matched by index, so set2 needs at least as many vertices as set1.
        /// </summary>
        void MergeIntoTriangles(List<Vertex3d> set1, List<Vertex3d> set2, List<Triangle3d> triangles3d)
        {
            for (int i = 1; i < set1.Count; i++)
            {
                Vertex3d v1 = set1[i - 1];
                Vertex3d v2 = set1[i];

                Vertex3d v3 = set2[i - 1];
                Vertex3d v4 = set2[i];

                /*
                 * 
                * 2 -- 4
                * |  \  |
                * |   \ |
                * 1 -- 3
                */
                

                Triangle3d triangle1 = new Triangle3d(v2, v1, v3);
                Triangle3d triangle2 = new Triangle3d(v2, v3, v4);

                triangles3d.Add(triangle1);
                triangles3d.Add(triangle2);
            }
        }
    }
}
