namespace PriviNia
{
    /// <summary>
    /// What a feature is drawn with: the control, its camera and the drawing-skip check. The
    /// control's set-up creates it.
    /// </summary>
    public class Graph
    {
        internal Graph(GraphCtrl graphCtrl)
        {
            GraphControl = graphCtrl;
        }

        internal GraphCtrl GraphControl { get; }

        internal Camera CameraSettings
        {
            get
            {
                return GraphControl.CameraSettings;
            }
        }

        /// <summary>
        /// True while the control has no device, so nothing can be drawn.
        /// </summary>
        internal unsafe bool InDeviceLostMode()
        {
            return GraphControl.Device == null;
        }

        /// <summary>
        /// Draws the decorations once per frame, after the features: the 2-D axes in the 2-D
        /// orthographic view, the 3-D axes otherwise, then the look-at crosshair.
        /// </summary>
        internal void DrawDecorations()
        {
            if (CameraSettings.Projection == ProjectionType.TwoD_Orthographic)
            {
                GraphControl.Axis2dSettings.Draw(this);
            }
            else
            {
                GraphControl.Axes3dSettings.Draw(this);
            }
            GraphControl.LookAtSettings.Draw(this);
        }

        /// <summary>
        /// Runs after a selection is discarded: the cross cursor that BeginSelection set goes
        /// back to the default.
        /// </summary>
        internal void ResetCursor()
        {
            GraphControl.Cursor = System.Windows.Forms.Cursors.Default;
        }
    }
}
