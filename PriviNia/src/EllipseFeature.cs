using System.Runtime.InteropServices;
using System.Drawing;
namespace PriviNia
{
    /// <summary>
    /// Class EllipseFeature.
    /// </summary>
    public class EllipseFeature : ComplexFeature
    {
        /// <summary>
        /// Feature stored as a reference point, two axes and a rotation in degrees; all values are
        /// stored exactly as given, with no range checks.
        /// </summary>
        private LineStyleEnum _lineStyle;		//line style
        private double x;	//X coordinates of reference point
        private double y;	//Y coordinates of reference point
        private double z;	//Z coordinates of reference point
        private float primaryAxis;
        private float secondaryAxis;
        private float rotationDeg;
        private Color lineColor;
        private float lineSize;
        private bool fixedSize;
        private float lineStyleScale;
        /// <summary>
        /// Initializes a new instance of the <see cref="EllipseFeature"/> class.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        /// <param name="primaryAxis">The primary axis.</param>
        /// <param name="secondaryAxis">The secondary axis.</param>
        /// <param name="rotationDeg">The rotation deg.</param>
        /// <param name="lineColor">Color of the line.</param>
        /// <param name="lineSize">Size of the line.</param>
        /// <param name="fixedSize">if set to <c>true</c> [fixed size].</param>
        /// <param name="lineStyle">The line style.</param>
        /// <param name="lineStyleScale">The line style scale.</param>
        public EllipseFeature(double x, double y, double z,
                             float primaryAxis, float secondaryAxis,
                             float rotationDeg,
                             Color lineColor,
                             float lineSize,
                             [MarshalAs(UnmanagedType.U1)]bool fixedSize,
                             LineStyleEnum lineStyle, float lineStyleScale)
        {
            // If an assignment throws, the finally block disposes the base part.
            bool errorInConstructor = true;
            try
            {
                this.x = x;
                this.y = y;
                this.z = z;
                this.primaryAxis = primaryAxis;
                this.secondaryAxis = secondaryAxis;
                this.rotationDeg = rotationDeg;
                this.lineColor = lineColor;
                this.lineSize = lineSize;
                this.fixedSize = fixedSize;
                _lineStyle = lineStyle;
                this.lineStyleScale = lineStyleScale;
                Visible = true;
                Deleted = false;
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
            // Draws through a one-item EllipseFeatureSet with clip, LOD and preview off, copying
            // this feature's visibility, deletion, transform and blending.
            EllipseFeatureSet es = new EllipseFeatureSet();
            es.Items.Add(this);
            es.Clip = false;
            es.LOD = false;
            es.Preview = false;
            es.Visible = Visible;
            es.Deleted = Deleted;
            es.Transform = Transform;
            es.BlendSettings = BlendSettings;
            es.Draw(presentation, graph);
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
            // The bounds are a square of side primaryAxis in the xy plane, flat at z;
            // secondaryAxis and rotation are not used. For example, x 10 with primaryAxis 4 gives
            // x 8..12.
            float attachSize = this.primaryAxis * 0.5f;
            xMin = this.x - attachSize;
            yMin = this.y - attachSize;
            zMin = this.z;
            xMax = this.x + attachSize;
            yMax = this.y + attachSize;
            zMax = this.z;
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
            x = this.x;
            y = this.y;
            z = this.z;
            color = this.lineColor.ToArgb();
        }
        /// <summary>
        /// Gets the LOD X and Y size.
        /// </summary>
        /// <param name="xSize">Size of the x.</param>
        /// <param name="ySize">Size of the y.</param>
        override public void GetLodXYSize(out float xSize, out float ySize)
        {
            // The LOD size reports the two axes as given, unrotated.
            xSize = this.primaryAxis;
            ySize = this.secondaryAxis;
        }

        /// <summary>
        /// Gets or sets the line style.
        /// </summary>
        /// <value>The line style.</value>
        public LineStyleEnum LineStyle
        {
            get
            {
                return _lineStyle;
            }
            set
            {
                _lineStyle = value;
            }
        }
        /// <summary>
        /// Gets or sets the X coordinate.
        /// </summary>
        /// <value>The X.</value>
        public double X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }
        /// <summary>
        /// Gets or sets the Y coordinate.
        /// </summary>
        /// <value>The Y.</value>
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }
        /// <summary>
        /// Gets or sets the Z coordinate.
        /// </summary>
        /// <value>The Z.</value>
        public double Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
            }
        }
        /// <summary>
        /// Gets or sets the primary axis.
        /// </summary>
        /// <value>The primary axis.</value>
        public float PrimaryAxis
        {
            get
            {
                return primaryAxis;
            }
            set
            {
                primaryAxis = value;
            }
        }
        /// <summary>
        /// Gets or sets the secondary axis.
        /// </summary>
        /// <value>The secondary axis.</value>
        public float SecondaryAxis
        {
            get
            {
                return secondaryAxis;
            }
            set
            {
                secondaryAxis = value;
            }
        }
        /// <summary>
        /// Gets or sets the rotation deg.
        /// </summary>
        /// <value>The rotation deg.</value>
        public float RotationDeg
        {
            get
            {
                return rotationDeg;
            }
            set
            {
                rotationDeg = value;
            }
        }
        /// <summary>
        /// Gets or sets the color of the line.
        /// </summary>
        /// <value>The color of the line.</value>
        public System.Drawing.Color LineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                lineColor = value;
            }
        }
        /// <summary>
        /// Gets or sets the size of the line.
        /// </summary>
        /// <value>The size of the line.</value>
        public float LineSize
        {
            get
            {
                return lineSize;
            }
            set
            {
                lineSize = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [fixed size].
        /// </summary>
        /// <value><c>true</c> if [fixed size]; otherwise, <c>false</c>.</value>
        public bool FixedSize
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return fixedSize;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                fixedSize = value;
            }
        }
        /// <summary>
        /// Gets or sets the line style scale.
        /// </summary>
        /// <value>The line style scale.</value>
        public float LineStyleScale
        {
            get
            {
                return lineStyleScale;
            }
            set
            {
                lineStyleScale = value;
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
            // Tag is cleared on the disposing path, then the base is disposed even if that throws;
            // the finalizer path goes straight to the base.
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
