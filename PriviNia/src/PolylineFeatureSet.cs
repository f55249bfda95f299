namespace PriviNia
{
    /// <summary>
    /// feature type which
    /// handles rendering of polyline features - PolylineFeature,
    /// works with LOD - large collections of polylines are not rendered all polylines, but the LOD polyline subset
    /// </summary>
    public partial class PolylineFeatureSet : FeatureSet
    {
        /// <summary>
        /// initializes PolylineFeatureSet instance
        /// </summary>
        public PolylineFeatureSet()
            : base()
        {
            Preview = true;
            Visible = true;
            Deleted = false;
            Clip = true;
        }

        /// <summary>
        /// frees native resources of the instance
        /// </summary>
        /// <param name="on">true to release all resources; otherwise, false</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool on) 
	    {
            // Managed cleanup runs only on an explicit dispose, and the base dispose runs in the
            // finally block even if Free throws.
            if (on)
            {
                try { Free();}
                finally  { base.Dispose(true); }
            }
            else base.Dispose(false);
	    }

        private void Free()
        {
            Tag = null;
        }


        /// <summary>
        /// OnLostDevice
        /// </summary>
        internal override void OnLostDevice()
        {
        }

        /// <summary>
        /// OnResetDevice
        /// </summary>
        /// <param name="graph">Graph instance</param>
        internal override void OnResetDevice(Graph graph)
        {
        }

        /// <summary>
        /// overridden - handles features retreival from scenegraph and prepares for rendering
        /// </summary>
        /// <param name="presentation">if true uses normal level of detail, otherwise simplifies scenegraph</param>
        /// <param name="graph">graph control instance</param>
        internal override void Draw(bool presentation, Graph graph)
        {
            // Nothing is drawn when the set is hidden or deleted, or in device-lost mode.
            if (this.Visible && !this.Deleted && !graph.InDeviceLostMode())
            {
                if (LOD)
                {
                    LodDraw(presentation, graph);
                }
                else
                {
                    this.DrawPolylines(presentation, graph);
                }
            }
        }

        /// <summary>
        /// draws polylines contained by collection
        /// </summary>
        /// <param name="presentation">if true draws all polylines, otherwise decimates collection contents</param>
        /// <param name="graph">graph control instance</param>
        public void DrawPolylines(bool presentation, Graph graph)
        {
            // retrieve the number of polyline features
            int polylinesCount = items.Count;
            // check is it empty
            if (polylinesCount != 0)
            {
                // A factor of 1 keeps every item; only a non-presentation draw with preview
                // enabled skips items.
                int decimationFactor = 1;
                if (!presentation)
                {
                    // Preview on its own does not thin the set; a presentation draw always renders
                    // every item.
                    if (preview)
                    {
                        decimationFactor = previewDecimation;
                    }
                }
                // Polylines are drawn through the base class LOD path even when LOD is off, with
                // the decimation factor as its stride.
                LodDrawFeatures(graph, decimationFactor);
            }
        }

        /// <summary>
        /// draws list[0], list[step], ... while below count; a null list means the index itself
        /// </summary>
        private void DrawLodItemSubset(Graph graph, int count, int step, System.Collections.Generic.List<int> list)
        {
            DataExtents extents = graph.GraphControl.DataExtentsSettings;
            DrawItems(graph, count, step, list, (device, feature) =>
            {
                PolylineFeature polyline = (PolylineFeature)feature;
                System.Numerics.Vector3[] points = polyline.Items.ConvertAll(v => extents.Local(v.X, v.Y, v.Z)).ToArray();
                DrawLine(graph, device, points, false, polyline.LineColor, polyline.LineSize, polyline.FixedSize, polyline.LineStyle, polyline.LineStyleScale);
            });
        }

        override protected void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            if (LOD)
                DrawLodItemSubset(graph, lodFeatureItemsCount, decimationFactor, lodFeatureItems);
            else
                DrawLodItemSubset(graph, items.Count, decimationFactor, null);
        }

        override protected void LodDrawFarFeatures(Graph graph)
        {
            int maxCount = lodFarFeatureItemsCount;
            if (maxCount != 0)
            {
                // The far subset is drawn with a stride of 1, so every far item in the LOD subset
                // is kept.
                DrawLodItemSubset(graph, maxCount, 1, lodFarFeatureItems);
            }
        }

        /// <summary>
        /// prepares rendering of the most far away polylines in the subset
        /// </summary>
        /// <param name="graph">graph control instance</param>
        override protected void LodDrawVeryFarFeatures(Graph graph)
        {
            int maxCount = lodVeryFarFeatureItemsCount;
            if (maxCount != 0)
            {
                // The very far subset is drawn with a stride of 10, so only about one item in ten
                // is rendered. For example, 35 items give 4 drawn.
                DrawLodItemSubset(graph, maxCount, 10, lodVeryFarFeatureItems);
            }
        }
    } 

} //end of namespace PriviNia
