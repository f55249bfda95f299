/*
 * Represents a 3D text label at a point, with font, colour, optional texture, extrusion and
 * quality, backed by a native text mesh. The constructor stores the settings and builds the mesh
 * through Prepare. Draw hands the label to a temporary one-item Text3dFeatureSet, which does the
 * rendering. GetMinMaxXYZ and the Lod methods give bounds and level-of-detail data derived from
 * the point, text length and font size. Dispose frees the native mesh and, on the managed path,
 * also clears Tag.
 */
using System;
using System.Drawing;

namespace PriviNia
{
    public class Text3dFeature:ComplexFeature
    {
        bool dispose;
        double x;
        double y;
        double z;
        Color fontColor;
        String text;
        Font font;
        float extrusion;
        float quality;
        /// <summary>
        /// Null when no mesh exists, either because Prepare failed or because the feature set
        /// released it on device loss; the set skips drawing labels whose buffer is null.
        /// </summary>
        internal NativeBuffer nativeText;
        Texture texture;
        float textureScale;

        public Text3dFeature(Graph graph, String text, double x, double y, double z, Texture texture, float textureScale, Color fontColor, Font font, float extrusion, float quality)
        {
            try
            {
                dispose = false;
                this.text = text;
                this.x = x;
                this.y = y;
                this.z = z;
                this.texture = texture;
                this.textureScale = textureScale;
                this.fontColor = fontColor;
                this.font = font;
                this.extrusion = extrusion;
                this.quality = quality;
                nativeText = null;

                // A failed Prepare returns false rather than throwing, so construction still
                // succeeds and leaves nativeText null.
                Prepare(graph);
                
                Visible = true;
                Deleted = false;
            }
            catch
            {
                // Releases base resources before rethrowing, because the caller never receives a
                // half-built object that it could dispose.
                base.Dispose(true);
                throw;
            }
        }

        void DisposeManaged()
        {
            // dereference tag
            Tag = null;

            // release resources
            if (nativeText != null)
            {
                nativeText.Dispose();
                nativeText = null;
            }

            // prevent double free
            dispose = true;
        }

        public override void Draw(bool presentation, Graph graph)
        {
            // With LOD, clipping and preview all off, the set's Draw goes straight to DrawTexts
            // with a decimation of 1. It copies this feature's visibility, deletion, transform and
            // blending so that the label is drawn in the same state.
            Text3dFeatureSet fs = new Text3dFeatureSet();
            fs.Items.Add(this);

            fs.Clip = false;
            fs.LOD = false;
            fs.Preview = false;

            fs.Visible = visible;
            fs.Deleted = deleted;

            fs.Transform = worldTransform;
            fs.BlendSettings = blending;

            fs.Draw(presentation, graph);
        }
        public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
        {
            // Gives each letter a length from the font size; for example, 12 pt over 5 letters
            // gives 12/72*25/1000 ≈ 0.00417 per letter and a radius of about 0.0208. The same
            // radius is used on all three axes, so the bounds form a cube centred on the point.
            double allocatedLengthByTheFontForEachLetter = font.SizeInPoints / 72.0 * 25.0 / 1000.0;
            float radius = (float)(text.Length * allocatedLengthByTheFontForEachLetter);
            xMin = x - radius;
            yMin = y - radius;
            zMin = z - radius;
            xMax = x + radius;
            yMax = y + radius;
            zMax = z + radius;
        }
        public override void GetLodXYZColor(out double x, out double y, out double z, out int color)
        {
            x = this.x;
            y = this.y;
            z = this.z;
            color = fontColor.ToArgb();
        }
        public override void GetLodXYSize(out float xSize, out float ySize)
        {
            // Width is 5 per character and height is fixed at 5, so "abc" gives 15 by 5.
            xSize = text.Length * 5.0f;
            ySize = 5.0f;
        }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public double Z { get { return z; } set { z = value; } }
        public Color FontColor { get { return fontColor; } set { fontColor = value; } }
        public string Text { get { return text; } set { text = value; } }
        public Font TextFont { get { return font; } set { font = value; } }
        public float Extrusion { get { return extrusion; } set { extrusion = value; } }
        public float Quality { get { return quality; } set { quality = value; } }
        public Texture TextureImage { get { return texture; } set { texture = value; } }
        public float TextureScale { get { return textureScale; } set { textureScale = value; } }

        /// <summary>
        /// Builds a new native mesh from the current text, font, extrusion and quality. The
        /// property setters above only store values, so the mesh reflects what they held at the
        /// last call. Returns false and leaves nativeText null if the build fails.
        /// </summary>
        public bool Prepare(Graph graph)
        {
            nativeText = new NativeBuffer();
            if (texture != null)
            {
                // With a texture, the overload without font colour is used; the colour is passed
                // only for untextured text.
                if (!nativeText.BuildTextMesh(graph.GraphControl, text, font, extrusion, quality))
                {
                    if (nativeText != null) nativeText.Dispose();
                    nativeText = null;
                    return false;
                }
            }
            else
            {
                if (!nativeText.BuildTextMesh(graph.GraphControl, text, fontColor, font, extrusion, quality))
                {
                    if (nativeText != null) nativeText.Dispose();
                    nativeText = null;
                    return false;
                }
            }

            return true;
        }


        ///<summary>
        ///Called when the object is finalized
        ///</summary>
        private void DisposeNative()
        {
            // release resources
            if (nativeText != null)
            {
                nativeText.Dispose();
                nativeText = null;
            }

            // prevent double free
            dispose = true;
        }


        /// <summary>
        /// The managed path (disposing true) runs DisposeManaged; the finalizer path frees only the
        /// native buffer. In both cases the base class is disposed in a finally block, even if the
        /// release throws.
        /// </summary>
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
                    DisposeNative();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
