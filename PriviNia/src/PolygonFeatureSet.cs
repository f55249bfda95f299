/*
 * Draws polygon features as unlit filled triangle fans, outlines, or both, depending on each
 * feature's flags. Draw returns early when the set is hidden, deleted or the device is lost, then
 * either takes the base LOD path or calls DrawPolygons. DrawPolygons picks a step from the preview
 * setting and passes it to LodDrawFeatures. The near, far and very far paths all end in the
 * four-argument LodPaint, which converts each polygon's vertices through the graph's data extents
 * and paints them in a DrawItems callback.
 */
using System.Windows.Forms;

namespace PriviNia
{
    public partial class PolygonFeatureSet : FeatureSet
    {
        public PolygonFeatureSet()
            :
            base()
        {
            // Stays false if a setup step throws, so the finally block releases the base resources
            // before the exception leaves the constructor.
            bool finish = false;

            try
            {
                this.preview = true;

                this.visible = true;
                this.deleted = false;
                this.clip = true;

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
            // Clearing the tag keeps a disposed set from holding the tagged object reachable.
            this.tag = null;
        }

        protected override void Dispose(bool disposing)
        {
            // On the finalizer path only the base cleanup runs, because managed references may
            // already be gone.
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
                // Runs even if Preserve throws, so explicit disposal always reaches the base
                // cleanup.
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
                DrawPolygons(presentation, graph);
            }
        }

        public void DrawPolygons(bool presentation, Graph graph)
        {
            if (items.Count == 0) return;

            int decimationFactor = 1;

            // Decimation applies only outside presentation with preview on; a previewDecimation of
            // 4 paints items 0, 4, 8 and so on.
            if (!presentation)
            {
                if (preview)
                {
                    decimationFactor = previewDecimation;
                }
            }

            LodDrawFeatures(graph, decimationFactor);
        }

        protected override void LodDrawFeatures(Graph graph, int decimationFactor)
        {

            // In LOD mode an empty near list leaves nothing for this pass; the far and very far
            // lists go through their own overrides.
            if ((lod) && (lodFeatureItemsCount == 0)) return;

            // Drawing goes through the shared base LOD routines; painting happens only when the
            // prepare step reports success.
            if (LodPrepare(graph, decimationFactor))
            {
                LodPaint(graph, decimationFactor);
            }
        }

        protected override void LodDrawFarFeatures(Graph graph)
        {
            int n = lodFarFeatureItemsCount;

            if (n == 0) return;

            // Far features are painted with a step of 1, so none are skipped.
            LodPaint(graph, n, 1, lodFarFeatureItems);
        }

        protected override void LodDrawVeryFarFeatures(Graph graph)
        {
            int n = lodVeryFarFeatureItemsCount;

            if (n == 0) return;

            // Very far features are painted with a step of 10, so about one in ten is drawn.
            LodPaint(graph, n, 10, lodVeryFarFeatureItems);
        }

        /// <summary>
        /// True when there is anything to paint.
        /// </summary>
        private bool LodPrepare(Graph graph, int decimationFactor)
        {
            return (lod ? lodFeatureItemsCount : items.Count) > 0;
        }

        private void LodPaint(Graph graph, int decimationFactor)
        {
            if (lod)
            {
                LodPaint(graph, lodFeatureItemsCount, decimationFactor, lodFeatureItems);
            }
            else
            {
                // With no index list, DrawItems treats each position as the item index.
                LodPaint(graph, items.Count, decimationFactor, null);
            }
        }

        /// <summary>
        /// Paints list[0], list[step], ... while below count; a null list means the index itself.
        /// </summary>
        private void LodPaint(Graph graph, int count, int step, System.Collections.Generic.List<int> list)
        {
            // The extents are read once per paint call and captured by the callback for every
            // feature.
            DataExtents extents = graph.GraphControl.DataExtentsSettings;
            DrawItems(graph, count, step, list, (device, feature) =>
            {
                PolygonFeature polygon = (PolygonFeature)feature;
                System.Numerics.Vector3[] points = polygon.Items.ConvertAll(v => extents.Local(v.X, v.Y, v.Z)).ToArray();

                // The fill is a fan from vertex 0 in the fill colour, unlit; a concave polygon
                // fills as its fan.
                if (polygon.Fill)
                {
                    // Lighting is saved and switched off for the fill, then restored, so the unlit
                    // fill leaves the device's lighting state as it found it.
                    bool lit = device.LightEnabled;
                    device.LightEnabled = false;
                    // Five points give triangles (0,1,2), (0,2,3) and (0,3,4); fewer than three
                    // points draw no fill.
                    for (int k = 1; k + 1 < points.Length; k++)
                    {
                        device.DrawTriangle(points[0], points[k], points[k + 1], System.Numerics.Vector3.UnitZ, Blend(polygon.FillColor));
                    }
                    device.LightEnabled = lit;
                }
                if (polygon.Outline)
                {
                    // The outline is drawn after the fill from the same local points; a polygon
                    // with neither flag set draws nothing.
                    DrawLine(graph, device, points, true, polygon.LineColor, polygon.LineSize, polygon.FixedSize, polygon.LineStyle, polygon.LineStyleScale);
                }
            });
        }

        /// <summary>
        /// The set keeps no device resources of its own, so there is nothing to release or rebuild
        /// here.
        /// </summary>
        internal override void OnLostDevice()
        {

        }

        internal override void OnResetDevice(Graph graph)
        {

        }
    }
}
