using System.Drawing;

namespace PriviNia
{
    /// <summary>
    /// text geometric feature ... modifier used to display text
    /// </summary>
    public class Text2dFeature : ComplexFeature
    {
        private double x;
        private double y;
        private double z;
        private System.Drawing.Color fontColor;
        private string text;
        private System.Drawing.Font tfont;

        /// <summary>
        /// initializes instance of Text2dFeature; this constructor is used by FeatureSet
        /// </summary>
        /// <param name="x">text x coordinate</param>
        /// <param name="y">text y coordinate</param>
        /// <param name="z">text z coordinate</param>
        /// <param name="fontColor">text color</param>
        /// <param name="text">text string to display</param>
        /// <param name="font">text font</param>
        public Text2dFeature(double x, double y, double z, System.Drawing.Color fontColor, string text, System.Drawing.Font font)
            : base()
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.fontColor = fontColor;
            this.text = text;
            this.tfont = font;
            Visible = true;
            Deleted = false;
        }

        /// <summary>
        /// frees native resources of the instance
        /// </summary>
        /// <param name="on">true to release all resources; otherwise, false</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool on)
        {
            if (on)
            {
                try { Free(); }
                finally { base.Dispose(true); }
            }
            else base.Dispose(false);
        }

        private void Free()
        {
            Tag = null;
        }

        /// <summary>
        /// overridden - handles text feature rendering in a feature set
        /// </summary>
        /// <param name="presentation">if true draws, otherwise prepares vertex buffer to fill vertex data</param>
        /// <param name="graph">graph control instance</param>
        public override void Draw(bool presentation, Graph graph)
        {
            // A single label is drawn by wrapping it in a temporary one-item set that uses this
            // feature's font.
            Text2dFeatureSet text2dSet = new Text2dFeatureSet(tfont);
            text2dSet.Items.Add(this);
            // Clipping, LOD and preview are turned off so the single label is always considered
            // for drawing.
            text2dSet.Clip = false;
            text2dSet.LOD = false;
            text2dSet.Preview = false;
            text2dSet.Visible = this.visible;
            text2dSet.Deleted = this.deleted;
            text2dSet.Transform = this.worldTransform;
            text2dSet.BlendSettings = this.blending;
            text2dSet.Draw(presentation, graph);
        }

        /// <summary>
        /// Returns bounding box extent - minimum and maximum x, y and z values from all points contained in the feature.
        /// </summary>
        /// <param name="xMin">minimum x value</param>
        /// <param name="yMin">minimum y value</param>
        /// <param name="zMin">minimum z value</param>
        /// <param name="xMax">maximum x value</param>
        /// <param name="yMax">maximum y value</param>
        /// <param name="zMax">maximum z value</param>
        override public void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
        {
            // The text is placed at a single anchor point, so its bounding box has no size.
            xMin = this.x;
            yMin = this.y;
            zMin = this.z;
            xMax = this.x;
            yMax = this.y;
            zMax = this.z;
        }

        /// <summary>
        /// Returns feature center and color - properties used for LOD subset composition.
        /// </summary>
        /// <param name="x">Bounding box center x coordinate is returned as output parameter.</param>
        /// <param name="y">Bounding box center y coordinate is returned as output parameter.</param>
        /// <param name="z">Bounding box center z coordinate is returned as output parameter.</param>
        /// <param name="color">Feature color is returned as output parameter.</param>
        override public void GetLodXYZColor(out double x, out double y, out double z, out int color)
        {
            x = this.x;
            y = this.y;
            z = this.z;
            color = this.fontColor.ToArgb();
        }

        /// <summary>
        /// Returns feature size in x and y plane - properties preview, LOD.
        /// </summary>
        /// <param name="xSize">Minimum size of the visible portion of the feature in x axis direction using current camera settings and current graph viewport.</param>
        /// <param name="ySize">Minimum size of the visible portion of the feature in x axis direction using current camera settings and current graph viewport.</param>
        override public void GetLodXYSize(out float xSize, out float ySize)
        {
            // The size is estimated from the character count at half a unit per character, not
            // measured with the font. For example, "Total" gives 2.5 by 0.5. A null text throws
            // here.
            xSize = this.text.Length*0.5f;
            ySize = 0.5f;
        }

        //Public properties

        /// <summary>
        /// Gets or sets x coordinate.
        /// </summary>
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Gets or sets y coordinate.
        /// </summary>
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Gets or sets z coordinate.
        /// </summary>
        public double Z
        {
            get { return z; }
            set { z = value; }
        }

        /// <summary>
        /// Gets or sets text color.
        /// </summary>
        public System.Drawing.Color FontColor
        {
            get { return fontColor; }
            set { fontColor = value; }
        }

        /// <summary>
        /// Gets or sets text.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Gets or sets text font.
        /// </summary>
        public System.Drawing.Font TextFont
        {
            get { return tfont; }
            set { tfont = value; }
        }

    } 
   
    /// <summary>
    /// feature type which
    /// handles rendering of text features - Text2dFeature
    /// </summary>
    public class Text2dFeatureSet : FeatureSet
    {
        /// <summary>
        /// The font is held by reference and is never disposed by this set.
        /// </summary>
        private System.Drawing.Font tfont;

         /// <summary>
        /// initializes instance of Text2dFeatureSet
        /// </summary>
        /// <param name="font">txt font</param>
        public Text2dFeatureSet(System.Drawing.Font font)
            : base()
        {
            // Sets are created with preview and clipping on by default.
            Preview = true;
            Visible = true;
            Deleted = false;
            Clip = true;
            tfont = font;
        }

        /// <summary>
        /// frees native resources of the instance
        /// </summary>
        /// <param name="on">true to release all resources; otherwise, false</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool on)
        {
            if (on)
            {
                try { Free(); }
                finally { base.Dispose(true); }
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
            if (Visible && !Deleted && !graph.InDeviceLostMode())
            {
                if (LOD)
                {
                    LodDraw(presentation, graph);
                }
                else
                {
                    //draw texts
                    DrawTexts(presentation, graph);
                }
            }
        }

        /// <summary>
        /// performs text features retreival from scenegraph
        /// </summary>
        /// <param name="presentation">if false simplifies scenegraph</param>
        /// <param name="graph">graph control instance</param>
        public void DrawTexts(bool presentation, Graph graph)
        {
            // retrieve the number of text features
            int textsCount = items.Count;
            // check is it empty collection
            if (textsCount != 0)
            {                
                // A factor of 1 keeps every text; only a non-presentation draw with preview
                // enabled thins the set.
                int decimationFactor = 1;
                if (!presentation)
                {
                    if (preview)
                    {
                        decimationFactor = previewDecimation;
                    }
                }
                // Texts are drawn through the base class LOD path, with the decimation factor as
                // its stride.
                LodDrawFeatures(graph, decimationFactor);
            }
        }

        /// <summary>
        /// draws each text in the set's font, its top-left at the projected point
        /// </summary>
        /// <param name="graph">graph control instance</param>
        /// <param name="decimationFactor">step through the texts</param>
        override protected void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            DataExtents extents = graph.GraphControl.DataExtentsSettings;
            DrawItems(graph, decimationFactor, (device, feature) =>
            {
                Text2dFeature text = (Text2dFeature)feature;
                device.DrawText(extents.Local(text.X, text.Y, text.Z), text.Text, tfont, Blend(text.FontColor));
            });
        }


        // Public properties
        
        /// <summary>
        /// Gets or sets text font.
        /// </summary>
        public System.Drawing.Font TextFont
        {
            get { return tfont; }
            set { tfont = value; }
        }

    } 
} //end of namespace PriviNia
