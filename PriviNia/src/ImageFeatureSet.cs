/*
 * Draws a set of image features by converting each visible image into two textured triangles and
 * rendering them through one temporary TriangleFeatureSet. Draw chooses the base level-of-detail
 * path or DrawImages, which picks a decimation step and calls LodDrawFeatures. That method culls
 * images against the camera, calls Prepare for each remaining one, draws the collected triangles
 * once and then disposes them. Every image is drawn with this set's tx, not with the feature's own
 * Tx.
 */
using System.Drawing;

using System.Windows.Forms;

namespace PriviNia
{
    public class ImageFeatureSet : FeatureSet
    {
        private Texture tx;

        /// <summary>
        /// Preview and clipping start on. If storing a field throws, the base is disposed before
        /// the exception propagates.
        /// </summary>
        public ImageFeatureSet(Texture texture)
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
        /// base disposal sits in finally so it still happens if that step throws.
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
            if (!visible || deleted || graph.InDeviceLostMode()) return;

            if (lod)
            {
                LodDraw(presentation, graph);
            }
            else
            {
                DrawImages(presentation, graph);
            }
        }

        /// <summary>
        /// Presentation draws keep every image. Otherwise, with preview on, only every
        /// previewDecimation-th candidate is prepared.
        /// </summary>
        public void DrawImages(bool presentation, Graph graph)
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
        /// Splits the rectangle between V1 and V2 into two triangles that share the V1–V2 diagonal.
        /// The two added corners take V1's Z, and all four corners share the +Z normal. The u
        /// coordinate runs from 0 at V1.X to 1 at V2.X, and v from 0 at V1.Y to 1 at V2.Y. With V1
        /// (0,0) and V2 (4,2), corner (4,0) gets (1,0) and corner (0,2) gets (0,1).
        /// </summary>
        public void Prepare(TriangleFeatureSet triangleFeatureSet, ImageFeature imageFeature)
        {
            Vertex3d v4 = new Vertex3d(imageFeature.V2.X, imageFeature.V1.Y, imageFeature.V1.Z);
            Vertex3d v3 = new Vertex3d(imageFeature.V1.X, imageFeature.V2.Y, imageFeature.V1.Z);

            Vector3d normal = new Vector3d(0.0f, 0.0f, 1.0f);

            TextureCoord t1 = new TextureCoord(0.0f, 0.0f);
            TextureCoord t2 = new TextureCoord(1.0f, 1.0f);
            TextureCoord t3 = new TextureCoord(1.0f, 0.0f);
            TextureCoord t4 = new TextureCoord(0.0f, 1.0f);

            Color color1 = Color.White;
            Color color2 = Color.White;
            Color color3 = Color.White;

            TriangleFeature triangleFeature1 = new TriangleFeature(v3, imageFeature.V2, imageFeature.V1, normal, normal, normal,
                color1, color2, color3, t4, t2, t1, tx, 1.00f);

            TriangleFeature triangleFeature2 = new TriangleFeature(imageFeature.V2, v4, imageFeature.V1, normal, normal, normal,
                 color1, color2, color3, t2, t3, t1, tx, 1.00f);


            triangleFeatureSet.Items.Add(triangleFeature1);
            triangleFeatureSet.Items.Add(triangleFeature2);
        }

        /// <summary>
        /// The temporary triangle set takes this set's texture at scale 1 and copies visibility,
        /// transform and blending. Its clipping and LOD are off because culling happens here, per
        /// image. In LOD mode, lodFeatureItems supplies the indices into items, and both paths step
        /// by decimationFactor.
        /// </summary>
        protected override void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            // LOD with nothing selected means there is nothing to draw, so no triangle set is
            // built.
            if ((lod) && (lodFeatureItemsCount == 0)) return;

            Camera camera = graph.GraphControl.CameraSettings;

            TriangleFeatureSet triangleFeatureSet = new TriangleFeatureSet(tx, 1.00f);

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

            ImageFeature imageFeature;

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

                imageFeature = (ImageFeature)items[index];
                
                if (clip)
                {
                    if (!camera.IsVisible(imageFeature))
                    {
                        continue;
                    }
                }

                Prepare(triangleFeatureSet, imageFeature);
            }

            // draw them all at once

            triangleFeatureSet.Draw(true, graph);
            // The triangle set is disposed right after its single draw and rebuilt on the next
            // call.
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

        /// <summary>
        /// Empty, because the drawing triangle set exists only during LodDrawFeatures, so nothing
        /// is held here across a device loss.
        /// </summary>
        internal override void OnLostDevice()
        {

        }

        internal override void OnResetDevice(Graph graph)
        {

        }
    }
}
