using System.Runtime.InteropServices;
using System.Drawing;
namespace PriviNia
{
    /// <summary>
    /// Class EllipsoidFeature.
    /// </summary>
    public class EllipsoidFeature : ComplexFeature
    {
        /// <summary>
        /// Sizes and partition counts are stored unchecked, so zero or negative values pass
        /// straight through to the bounds and LOD data.
        /// </summary>
        private double xCenter;
        private double yCenter;
        private double zCenter;
        private float xSize;		//size in the x axis
        private float ySize;		//size in the y axis
        private float zSize;		//size in the zaxis
        private int verticalPartitions;
        private int horizontalPartitions;
        private System.Drawing.Color _color;
        private Texture texture;
        private float textureScale;
        /// <summary>
        /// Initializes a new instance of the <see cref="EllipsoidFeature"/> class.
        /// </summary>
        /// <param name="xCenter">X center.</param>
        /// <param name="yCenter">Y center.</param>
        /// <param name="zCenter">Z center.</param>
        /// <param name="xSize">Size of the x.</param>
        /// <param name="ySize">Size of the y.</param>
        /// <param name="zSize">Size of the z.</param>
        /// <param name="verticalPartitions">The vertical partitions.</param>
        /// <param name="horizontalPartitions">The horizontal partitions.</param>
        /// <param name="color">The color.</param>
        /// <param name="texture">The texture.</param>
        /// <param name="textureScale">The texture scale.</param>
        public EllipsoidFeature(double xCenter, double yCenter, double zCenter,
                                    float xSize, float ySize, float zSize,
                                    int verticalPartitions, int horizontalPartitions,
                                    System.Drawing.Color color,
                                    Texture texture, float textureScale)
        {
            // If an assignment throws, the finally block disposes the base part.
            bool errorInConstructor = true;
            try
            {
                this.xCenter = xCenter;		//center coordinates
                this.yCenter = yCenter;		//center coordinates
                this.zCenter = zCenter;		//center coordinates
                this.xSize = xSize;
                this.ySize = ySize;
                this.zSize = zSize;
                this.verticalPartitions = verticalPartitions;	//number of vertical partitions of sphere
                this.horizontalPartitions = horizontalPartitions;	//number of horizontal partitions of sphere
                _color = color;
                Visible = true;
                Deleted = false;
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
        override public void Draw(
            [MarshalAs(UnmanagedType.U1)]
            bool presentation, Graph graph)
        {
            //draw sphere as a triangle set
            EllipsoidFeatureSet sphere = new EllipsoidFeatureSet(texture,
                                                                  textureScale);
            // Draws through a one-item EllipsoidFeatureSet with clip, LOD and preview off, copying
            // this feature's state, texture and texture scale.
            sphere.Items.Add(this);
            sphere.Clip = false;
            sphere.LOD = false;
            sphere.Preview = false;
            sphere.Visible = Visible;
            sphere.Deleted = Deleted;
            sphere.Transform = Transform;
            sphere.BlendSettings = BlendSettings;
            sphere.Tx = texture;
            sphere.TextureScale = textureScale;
            sphere.Draw(presentation, graph);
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
            // The bounds are a cube of half-side equal to the largest of the three sizes: sizes
            // (2, 5, 3) around the origin give -5..5 on every axis.
            float hold = this.xSize;
            if (hold < this.ySize) hold = this.ySize;
            if (hold < this.zSize) hold = this.zSize;
            xMin = this.xCenter - hold;
            yMin = this.yCenter - hold;
            zMin = this.zCenter - hold;
            xMax = this.xCenter + hold;
            yMax = this.yCenter + hold;
            zMax = this.zCenter + hold;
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
            // zSize is not part of the LOD size; only the x and y sizes are reported.
            xSize = this.xSize;
            ySize = this.ySize;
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
        /// Gets or sets the size of the X.
        /// </summary>
        /// <value>The size of the X.</value>
        public float XSize
        {
            get
            {
                return xSize;
            }
            set
            {
                xSize = value;
            }
        }
        /// <summary>
        /// Gets or sets the size of the Y.
        /// </summary>
        /// <value>The size of the Y.</value>
        public float YSize
        {
            get
            {
                return ySize;
            }
            set
            {
                ySize = value;
            }
        }
        /// <summary>
        /// Gets or sets the size of the Z.
        /// </summary>
        /// <value>The size of the Z.</value>
        public float ZSize
        {
            get
            {
                return zSize;
            }
            set
            {
                zSize = value;
            }
        }
        /// <summary>
        /// Gets or sets the vertical partitions.
        /// </summary>
        /// <value>The vertical partitions.</value>
        public int VerticalPartitions
        {
            get
            {
                return verticalPartitions;
            }
            set
            {
                verticalPartitions = value;
            }
        }
        /// <summary>
        /// Gets or sets the horizontal partitions.
        /// </summary>
        /// <value>The horizontal partitions.</value>
        public int HorizontalPartitions
        {
            get
            {
                return horizontalPartitions;
            }
            set
            {
                horizontalPartitions = value;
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
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        override protected void Dispose(
            [MarshalAs(UnmanagedType.U1)]
            bool disposing)
        {
            // Tag is cleared on the disposing path, then the base is disposed even if that throws;
            // the finalizer path calls base.Dispose(false) alone.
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
