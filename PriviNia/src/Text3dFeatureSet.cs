using System;

using Gdi = System.Drawing;
using SWF = System.Windows.Forms;

namespace PriviNia
{
    /// <summary>
    /// A group of Text3dFeature items drawn together; by default it clips and uses preview
    /// decimation, unlike the single-label path.
    /// </summary>
    public class Text3dFeatureSet : FeatureSet
    {
        bool dispose;

        public Text3dFeatureSet()
        {
            try
            {
                dispose = false;
                Preview = true;
                Visible = true;
                Deleted = false;
                Clip = true;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        void DisposeManaged()
        {
            // dereference tag
            Tag = null;

            // release resources
            DisposeItems();
        }
        /// <summary>
        /// The dispose flag makes this run at most once, so items are not disposed again by a
        /// second Dispose call. Every item is assumed to be a Text3dFeature.
        /// </summary>
        void DisposeItems()
        {
            if (!dispose)
            {
                dispose = true;

                int i = 0;
                if (0 < items.Count)
                    do
                    {
                        Text3dFeature cModel = (Text3dFeature)items[i];

                        // release resources
                        if (cModel != null) cModel.Dispose();

                        i++;
                    } while (i < items.Count);
            }
        }

        ///<summary>
        ///This method should only be called internally by the library.
        ///</summary>
        ///<exclude/>
        internal override void Draw(bool presentation, Graph graph)
        {
            // Nothing is drawn while hidden, deleted or in device-lost mode.
            if (Visible && !Deleted && !graph.InDeviceLostMode())
            {
                if (LOD)
                    LodDraw(presentation, graph);
                else
                    DrawTexts(presentation, graph);
            }
        }

        ///<summary>
        ///This method should only be called internally by the library.
        ///</summary>
        ///<exclude/>
        public void DrawTexts(bool presentation, Graph graph)
        {
            if (items.Count != 0)
            {
                // Presentation images always draw every item; previews use previewDecimation
                // instead.
                int modelFillDecimation = 1;

                // get model decimation
                if (!presentation && preview)
                {
                    modelFillDecimation = previewDecimation;
                }
                LodDrawFeatures(graph, modelFillDecimation);
            }
        }

        /// <summary>
        /// Draws each label whose mesh was built, in its font and font colour, its top-left at the
        /// projected point.
        /// </summary>
        protected override void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            DataExtents extents = graph.GraphControl.DataExtentsSettings;
            DrawItems(graph, decimationFactor, (device, feature) =>
            {
                Text3dFeature label = (Text3dFeature)feature;
                if (label.nativeText != null)
                {
                    device.DrawText(extents.Local(label.X, label.Y, label.Z), label.Text, label.TextFont, Blend(label.FontColor));
                }
            });
        }


        ///<summary>
        ///This method should only be called internally by the library.
        ///</summary>
        ///<exclude/>
        internal override void OnLostDevice()
        {
            // Releases only the native meshes, keeping the labels themselves so OnResetDevice can
            // rebuild them on the new device.
            int i = 0;
            if (0 < items.Count)
            {
                do
                {
                    Text3dFeature cModel = (Text3dFeature)items[i];

                    // release resources
                    if (cModel.nativeText != null) cModel.nativeText.Dispose();
                    cModel.nativeText = null;

                    i++;
                } while (i < items.Count);
            }
        }

        ///<summary>
        ///This method should only be called internally by the library.
        ///</summary>
        ///<exclude/>
        internal override void OnResetDevice(Graph graph)
        {
            int i = 0;
            if (0 < items.Count)
            {
                do
                {
                    Text3dFeature cModel = (Text3dFeature)items[i];

                    // rebuild resources
                    cModel.Prepare(graph);

                    i++;
                } while (i < items.Count);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    DisposeItems();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
