using System.Runtime.InteropServices;
using System.Drawing;
namespace PriviNia
{
    /// <summary>
    /// Class CylinderFeature.
    /// </summary>
    public class CylinderFeature : ComplexFeature
    {
        private double xCenter;
        private double yCenter;
        private double zCenter;
        private float radius;
        private float zHeight;
        private System.Drawing.Color _color;
        private bool _drawBases;
        private Texture texture;
        private float textureScale;
        /// <summary>
        /// Initializes a new instance of the <see cref="CylinderFeature"/> class.
        /// </summary>
        /// <param name="xCenter">X center.</param>
        /// <param name="yCenter">Y center.</param>
        /// <param name="zCenter">Z center.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="zHeight">Height of the z.</param>
        /// <param name="color">The color.</param>
        /// <param name="drawBases">if set to <c>true</c> [draw bases].</param>
        /// <param name="texture">The texture.</param>
        /// <param name="textureScale">The texture scale.</param>
        public CylinderFeature(double xCenter, double yCenter, double zCenter,
                                float radius, float zHeight, System.Drawing.Color color,
                                [MarshalAs(UnmanagedType.U1)] bool drawBases,
                                Texture texture, float textureScale)
        {
            // Set to false only after every assignment has run; if any of them throws, the finally
            // block disposes the base part so a half-built feature holds nothing.
            bool errorInConstructor = true;
            try
            {
                this.xCenter = xCenter;
                this.yCenter = yCenter;
                this.zCenter = zCenter;
                // A radius of zero or less is ignored and the field keeps its default of 0, so
                // such a cylinder has zero width in its bounds and mesh.
                if (radius > 0.0f) this.radius = radius;
                // A height of zero or less is ignored in the same way, leaving zHeight at 0 and
                // collapsing both bases onto zCenter.
                if (zHeight > 0.0f) this.zHeight = zHeight;
                _color = color;
                Visible = true;
                Deleted = false;
                _drawBases = drawBases;
                this.texture = texture;
                this.textureScale = textureScale;
                errorInConstructor = false;
            }
            finally
            {
                if (errorInConstructor) base.Dispose(true);
            }
        }

        /// <summary>
        /// Only clears Tag; this class holds no other resource of its own.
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
        override public void Draw(
            [MarshalAs(UnmanagedType.U1)]
            bool presentation, Graph graph)
        {
            //draw cylinder as a triangle set
            CylinderFeatureSet cylinders = new CylinderFeatureSet(texture,
                                                                 textureScale);
            // A feature draws itself by wrapping itself in a one-item set, so the mesh building in
            // CylinderFeatureSet is the only drawing path.
            cylinders.Items.Add(this);
            // Clipping, LOD and preview are all turned off, so a single feature is drawn in full
            // whatever the set defaults are (the set constructor turns Preview and Clip on).
            cylinders.Clip = false;
            cylinders.LOD = false;
            cylinders.Preview = false;
            // Visible, Deleted, transform and blending are copied from this feature so the
            // temporary set shows exactly this feature's state.
            cylinders.Visible = Visible;
            cylinders.Deleted = Deleted;
            cylinders.Transform = Transform;
            cylinders.BlendSettings = BlendSettings;
            cylinders.Tx = texture;
            cylinders.TextureScale = textureScale;
            cylinders.Draw(presentation, graph);
        }
        /// <summary>
        /// Gets the minimum and maximum X Y Z.
        /// </summary>
        /// <param name="xMin">The x min.</param>
        /// <param name="yMin">The y min.</param>
        /// <param name="zMin">The z min.</param>
        /// <param name="xMax">The x max.</param>
        /// <param name="yMax">The y max.</param>
        /// <param name="zMax">The z max.</param>
        override public void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin,
                                 out double xMax, out double yMax, out double zMax)
        {
            // The x and y extents are the centre plus or minus the radius: centre (10, 5) with
            // radius 2 gives x 8..12 and y 3..7.
            xMin = this.xCenter - this.radius;
            xMax = this.radius + this.xCenter;
            yMin = this.yCenter - this.radius;
            yMax = this.radius + this.yCenter;
            // The height is split evenly about zCenter: zCenter 4 with height 6 gives z 1..7.
            zMin = this.zCenter - this.zHeight * 0.5f;
            zMax = this.zHeight * 0.5f + zCenter;
        }
        /// <summary>
        /// Gets the LOD X, Y, Z and color.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        /// <param name="color">The color.</param>
        override public void GetLodXYZColor(out double x, out double y, out double z, out int color)
        {
            x = xCenter;
            y = yCenter;
            z = zCenter;
            color = this._color.ToArgb();
        }
        /// <summary>
        /// Gets the LOD X and Y size.
        /// </summary>
        /// <param name="xSize">Size of the x.</param>
        /// <param name="ySize">Size of the y.</param>
        override public void GetLodXYSize(out float xSize, out float ySize)
        {
            // The LOD size is the diameter across and the full height: radius 2 and height 6 give
            // (4, 6).
            xSize = this.radius * 2.0f;
            ySize = this.zHeight;
        }
        /// <summary>
        /// Gets or sets the X center.
        /// </summary>
        /// <value>The X center.</value>
        public double XCenter
        {
            get
            {
                return xCenter;
            }
            set
            {
                xCenter = value;
            }
        }
        /// <summary>
        /// Gets or sets the Y center.
        /// </summary>
        /// <value>The Y center.</value>
        public double YCenter
        {
            get
            {
                return yCenter;
            }
            set
            {
                yCenter = value;
            }
        }
        /// <summary>
        /// Gets or sets the Z center.
        /// </summary>
        /// <value>The Z center.</value>
        public double ZCenter
        {
            get
            {
                return zCenter;
            }
            set
            {
                zCenter = value;
            }
        }
        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        /// <value>The radius.</value>
        public float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                // Values of zero or less are silently ignored, the same rule the constructor
                // applies.
                if (value > 0.0f) radius = value;
            }
        }
        /// <summary>
        /// Gets or sets the height of the area.
        /// </summary>
        /// <value>The height of the area.</value>
        public float ZHeight
        {
            get
            {
                return zHeight;
            }
            set
            {
                // Values of zero or less are silently ignored, as in the constructor.
                if (value > 0.0f) zHeight = value;
            }
        }
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public System.Drawing.Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [draw bases].
        /// </summary>
        /// <value><c>true</c> if [draw bases]; otherwise, <c>false</c>.</value>
        public bool DrawBases
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _drawBases;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                _drawBases = value;
            }
        }
        /// <summary>
        /// Gets or sets the Tx.
        /// </summary>
        /// <value>The Tx.</value>
        public Texture Tx
        {
            get
            {
                return texture;
            }
            set
            {
                texture = value;
            }
        }
        /// <summary>
        /// Gets or sets the texture scale.
        /// </summary>
        /// <value>The texture scale.</value>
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

        #region Functions that deal with disposing of graphics resources

        /// <summary>
        /// Overridden Dispose function for release of unmanaged resources.
        ///     Use Dispose() instead, when you don't need a finalizer on object.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        override protected void Dispose(
            [MarshalAs(UnmanagedType.U1)]
            bool disposing)
        {
            // On the disposing path ReleaseUnmanagedResources runs first, and the finally block
            // makes sure base.Dispose(true) still runs if it throws.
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
                // The finalizer path skips ReleaseUnmanagedResources and goes straight to the
                // base.
                base.Dispose(false);
            }
        }
        #endregion
    }
}
