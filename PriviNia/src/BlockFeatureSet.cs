using System;

namespace PriviNia
{
    /// <summary>
    /// A set of BlockFeature boxes sharing one texture and texture scale; each box is drawn as 12
    /// triangles.
    /// </summary>
    public class BlockFeatureSet : FeatureSet
    {
        public BlockFeatureSet(Texture texture, float textureScale)
        {
            Preview = true;
            Clip = true;
            Texture = texture;
            TextureScale = textureScale;
        }

        public Texture Texture { get; set; }

        public float TextureScale { get; set; }

        internal override void OnLostDevice()
        {
        }

        internal override void OnResetDevice(Graph graph)
        {
        }

        /// <summary>
        /// Nothing is drawn when the set is hidden or deleted, or in device-lost mode.
        /// </summary>
        internal override void Draw(bool presentation, Graph graph)
        {
            if (Visible && !Deleted && !graph.InDeviceLostMode())
            {
                if (LOD)
                {
                    LodDraw(presentation, graph);
                }
                else if (items.Count != 0)
                {
                    LodDrawFeatures(graph, !presentation && preview ? previewDecimation : 1);
                }
            }
        }

        /// <summary>
        /// Adds the two triangles of each of the six faces, centre ± size/2, with outward normals
        /// and counter-clockwise seen from outside.
        /// </summary>
        private void Prepare(TriangleFeatureSet triangleFeatureSet, BlockFeature block)
        {
            double[] centre = { block.XCenter, block.YCenter, block.ZCenter };
            double[] half = { block.XSize * 0.5, block.YSize * 0.5, block.ZSize * 0.5 };
            TextureCoord t0 = new TextureCoord(0, 0), t1 = new TextureCoord(1, 0), t2 = new TextureCoord(1, 1), t3 = new TextureCoord(0, 1);
            for (int face = 0; face < 6; face++)
            {
                // The face across axis a on side s; (u, v, a) is right-handed, so the corners
                // (-u,-v), (+u,-v), (+u,+v), (-u,+v) turn counter-clockwise about the normal.
                int a = face % 3, s = face < 3 ? 1 : -1;
                int u = s > 0 ? (a + 1) % 3 : (a + 2) % 3, v = s > 0 ? (a + 2) % 3 : (a + 1) % 3;
                double[] n = new double[3];
                n[a] = s;
                Vertex3d[] corner = new Vertex3d[4];
                for (int k = 0; k < 4; k++)
                {
                    double[] p = (double[])centre.Clone();
                    p[a] += s * half[a];
                    p[u] += (k == 1 || k == 2 ? 1 : -1) * half[u];
                    p[v] += (k >= 2 ? 1 : -1) * half[v];
                    corner[k] = new Vertex3d(p[0], p[1], p[2]);
                }
                Vector3d normal = new Vector3d(n[0], n[1], n[2]);
                triangleFeatureSet.Items.Add(new TriangleFeature(corner[0], corner[1], corner[2], normal, normal, normal, block.Color, block.Color, block.Color, t0, t1, t2, Texture, TextureScale));
                triangleFeatureSet.Items.Add(new TriangleFeature(corner[0], corner[2], corner[3], normal, normal, normal, block.Color, block.Color, block.Color, t0, t2, t3, Texture, TextureScale));
            }
        }

        /// <summary>
        /// Builds the visible blocks into one temporary triangle set, with clipping, LOD and
        /// preview off, and draws it.
        /// </summary>
        protected override void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            if (LOD && lodFeatureItemsCount == 0)
                return;
            TriangleFeatureSet triangleFeatureSet = new TriangleFeatureSet(Texture, TextureScale);
            triangleFeatureSet.Clip = false;
            triangleFeatureSet.LOD = false;
            triangleFeatureSet.Preview = false;
            triangleFeatureSet.Visible = visible;
            triangleFeatureSet.Deleted = deleted;
            triangleFeatureSet.Transform = worldTransform;
            triangleFeatureSet.BlendSettings = blending;
            DrawItems(graph, decimationFactor, (device, feature) => Prepare(triangleFeatureSet, (BlockFeature)feature));
            triangleFeatureSet.Draw(true, graph);
            triangleFeatureSet.Dispose();
        }
    }
}
