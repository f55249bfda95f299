using System.Runtime.InteropServices;
namespace PriviNia
{
    /// <summary>
    /// Class EllipseFeatureSet.
    /// </summary>
    public partial class EllipseFeatureSet : FeatureSet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EllipseFeatureSet"/> class.
        /// </summary>
        public EllipseFeatureSet()
        {
            // If setup throws, the base part is disposed. New sets start with Preview and Clip on.
            bool errorInConstructor = true;
            try
            {
                Preview = true;
                Visible = true;
                Deleted = false;
                Clip = true;
                errorInConstructor = false;
            }
            finally
            {
                if (errorInConstructor) base.Dispose(true);
            }

        }

        /// <summary>
        /// Only clears Tag.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            Tag = null;
        }
        /// <summary>
        /// Draws the specified presentation.
        /// </summary>
        /// <param name="presentation">if set to <c>true</c> [presentation].</param>
        /// <param name="graph">The graph.</param>
        override internal void Draw(bool presentation, Graph graph)
        {
            // Nothing is drawn when the set is hidden or deleted, or while the graph is in
            // device-lost mode.
            if ((Visible == true) && (Deleted == false))
            {
                //are we inside a device lost loop?
                if (graph.InDeviceLostMode() == false)
                {
                    if (LOD)
                    {
                        LodDraw(presentation, graph);
                    }
                    else
                    {
                        DrawEllipses(presentation, graph);
                    }
                }
            }
        }
        /// <summary>
        /// Draws the ellipses.
        /// </summary>
        /// <param name="presentation">if set to <c>true</c> [presentation].</param>
        /// <param name="graph">The graph.</param>
        public void DrawEllipses(bool presentation, Graph graph)
        {
            // Empty sets return at once.
            if (items.Count == 0) return;

            //set the polygons to be displayed: normal of all polygons
            int polygonPercent = 1;
            // In a non-presentation draw with preview on, only every previewDecimation-th item is
            // drawn.
            if ((presentation == false) && (preview == true))
                polygonPercent = previewDecimation; //preview mode

            //this draws all the curves
            LodDrawFeatures(graph, polygonPercent);
        }

        /// <summary>
        /// Draws each ellipse as a whole turn of an arc on its half axes.
        /// </summary>
        /// <param name="graph">The graph.</param>
        /// <param name="decimationFactor">The step through the items.</param>
        override protected void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            DrawItems(graph, decimationFactor, (device, feature) =>
            {
                EllipseFeature ellipse = (EllipseFeature)feature;
                System.Numerics.Vector3[] points = ArcPoints(graph, ellipse.X, ellipse.Y, ellipse.Z, ellipse.PrimaryAxis * 0.5, ellipse.SecondaryAxis * 0.5, 0.0, 360.0, ellipse.RotationDeg);
                DrawLine(graph, device, points, false, ellipse.LineColor, ellipse.LineSize, ellipse.FixedSize, ellipse.LineStyle, ellipse.LineStyleScale);
            });
        }

        #region Functions that deal with device lost goes here

        /// <summary>
        /// Called when [lost device].
        /// </summary>
        override internal void OnLostDevice()
        {
        }

        /// <summary>
        /// Called when [reset device].
        /// </summary>
        /// <param name="graph">The graph.</param>
        override internal void OnResetDevice(Graph graph)
        {
        }

        #endregion

        #region Functions that deal with disposing of graphics resources

        /// <summary>
        /// Overridden Dispose function for release of unmanaged resources.
        ///     Use Dispose() instead, when you don't need a finalizer on object.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        override protected void Dispose(
                            [MarshalAs(UnmanagedType.U1)]
                            bool disposing)
        {
            // Tag is cleared on the disposing path, then the base is disposed even if that throws.
            if (disposing)
            {
                try
                {
                    ReleaseUnmanagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

    }
}
