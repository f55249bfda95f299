using System;
using System.Drawing;

namespace PriviNia
{
    /// <summary>
    /// pyramid geometric feature which
    /// provides owner with width, height and depth properties
    /// </summary>
    public class PyramidFeature : ComplexFeature
    { 
        private double xCenterBase;
        private double yCenterBase;
        private double zCenterBase;
        private float xSize;
        private float ySize;
        private float zSize;
        private System.Drawing.Color color;
        private Texture texture;
        private float textureScale;

        /// <summary>
        /// initializes pyramid feature; this constructor is used by pyramid feature set for rendering
        /// </summary>
        /// <param name="xCenterBase">x coordinate of pyramid center</param>
        /// <param name="yCenterBase">y coordinate of pyramid center</param>
        /// <param name="zCenterBase">z coordinate of pyramid base center</param>
        /// <param name="xSize">pyramid width</param>
        /// <param name="ySize">pyramid depth</param>
        /// <param name="zSize">pyramid height</param>
        /// <param name="color">feature color</param>
        /// <param name="texture">feature texture</param>
        /// <param name="textureScale">scale of texture</param>
        public PyramidFeature(double xCenterBase, double yCenterBase, double zCenterBase, float xSize, float ySize, float zSize, System.Drawing.Color color, Texture texture, float textureScale)
            : base()
        {
            this.xCenterBase = xCenterBase;
            this.yCenterBase = yCenterBase;
            this.zCenterBase = zCenterBase;
            // A size that is zero or negative is ignored and the field keeps its default of 0, so
            // a pyramid built with such a size is flat along that axis.
            if (xSize > 0) this.xSize = xSize;
            if (ySize > 0) this.ySize = ySize;
            if (zSize > 0) this.zSize = zSize;
            this.color = color;
            Visible = true;
            Deleted = false;
            this.texture = texture;
            this.textureScale = textureScale;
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
        /// overridden - handles pyramid feature rendering in a feature set
        /// </summary>
        /// <param name="presentation"></param>
        /// <param name="graph">graph control instance</param>
        public override void Draw(bool presentation, Graph graph)
        {
            // A single pyramid is drawn by wrapping it in a temporary one-item set, so it goes
            // through the same triangle build as a full set.
            PyramidFeatureSet pyramidSet = new PyramidFeatureSet(texture, textureScale);
            pyramidSet.Items.Add(this);
            // Clipping, LOD and preview are turned off so the wrapped pyramid is never culled or
            // decimated.
            pyramidSet.Clip = false;
            pyramidSet.LOD = false;
            pyramidSet.Preview = false;
            pyramidSet.Visible = this.visible;
            pyramidSet.Deleted = this.deleted;
            pyramidSet.Transform = this.Transform;
            pyramidSet.BlendSettings = this.BlendSettings;
            pyramidSet.Tx = this.texture;
            pyramidSet.TextureScale = this.textureScale;
            pyramidSet.Draw(presentation, graph);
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
        public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
        {
            // The base is centred on x and y, so each extent is half the size on either side. For
            // example, a centre of 10 with a size of 4 gives 8 to 12.
            xMin = this.xCenterBase - this.xSize * 0.5;
            xMax = this.xSize * 0.5 + this.xCenterBase;
            yMin = this.yCenterBase - this.ySize * 0.5;
            yMax = this.ySize * 0.5 + this.yCenterBase;
            // The base sits at zCenterBase and the peak is zSize above it, so z is not centred.
            zMin = this.zCenterBase;
            zMax = this.zSize + this.zCenterBase;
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
            // This is the centre of the base, not the centre of the bounding box; the z value is
            // half the height below the box centre.
            x = this.xCenterBase;
            y = this.yCenterBase;
            z = this.zCenterBase;
            color = this.color.ToArgb();
        }

        /// <summary>
        /// Returns feature size in x and y plane - properties preview, LOD.
        /// </summary>
        /// <param name="xSize">Minimum size of the visible portion of the feature in x axis direction using current camera settings and current graph viewport.</param>
        /// <param name="ySize">Minimum size of the visible portion of the feature in x axis direction using current camera settings and current graph viewport.</param>
        override public void GetLodXYSize(out float xSize, out float ySize)
        {
            // The second size is the height (zSize), not the depth (ySize).
            xSize = this.xSize;
            ySize = this.zSize;
        }

        // Public properties

        /// <summary>
        /// Gets or sets x coordinate of base center.
        /// </summary>
        public double XCenterBase
        {
            get { return xCenterBase; }
            set { xCenterBase = value; }
        }

        /// <summary>
        /// Gets or sets y coordinate of base center.
        /// </summary>
        public double YCenterBase
        {
            get { return yCenterBase; }
            set { yCenterBase = value; }
        }

        /// <summary>
        /// Gets or sets z coordinate of base center.
        /// </summary>
        public double ZCenterBase
        {
            get { return zCenterBase; }
            set { zCenterBase = value; }
        }

        /// <summary>
        /// Gets or sets x size.
        /// </summary>
        public float XSize
        {
            get { return xSize; }
            // Values that are zero or negative are ignored, so a size can never be set back to
            // zero after construction.
            set { if(value > 0.0) xSize = value; }
        }

        /// <summary>
        /// Gets or sets y size.
        /// </summary>
        public float YSize
        {
            get { return ySize; }
            set { if (value > 0.0) ySize = value; }
        }

        /// <summary>
        /// Gets or sets z size.
        /// </summary>
        public float ZSize
        {
            get { return zSize; }
            set { if (value > 0.0) zSize = value; }
        }

        /// <summary>
        /// Gets or sets the color of the pyramid.
        /// </summary>
        public System.Drawing.Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets or sets the texture of the pyramid.
        /// </summary>
        public Texture Tx
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Gets or sets the texture scale.
        /// </summary>
        public float TextureScale
        {
            get { return textureScale; }
            set { textureScale = value; }
        }
    }

    // Constructed pyramids from the TriangleFeature
    /// <summary>
    /// feature type which
    /// manages collection of PyramidFeature instances, supports LOD ans preview
    /// </summary>
    public class PyramidFeatureSet : FeatureSet
    {
        private Texture texture;
        private float textureScale;

        /// <summary>
        /// initializes instance of PyramidFeatureSet
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="textureScale"></param>
        public PyramidFeatureSet(Texture texture, float textureScale)
            : base()
        {
            Preview = true;
            Visible = true;
            Deleted = false;
            Clip = true;
            this.texture = texture;
            this.textureScale = textureScale;
        }

        /// <summary>
        /// frees native resources of the instance
        /// </summary>
        /// <param name="on"> </param>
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
            if (Visible && !Deleted && !graph.InDeviceLostMode())
            {
                if (LOD)
                {
                    LodDraw(presentation, graph);
                }
                else
                {
                    //draw pyramids 
                    DrawPyramids(presentation, graph);
                }
            }
        }

        /// <summary>
        /// performs pyramid features retreival from scenegraph and prepares for rendering
        /// </summary>
        /// <param name="presentation">if false simplifies scenegraph</param>
        /// <param name="graph">graph control instance</param>
        public void DrawPyramids(bool presentation, Graph graph)
        {
            // retrieve the number of pyramids
            int pyramidsCount = items.Count;
            // check is it empty collection
            if (pyramidsCount != 0)
            {                
                int decimationFactor = 1;
                if (!presentation)
                {
                    if (preview)
                    {
                        decimationFactor = previewDecimation;
                    }
                }
                LodDrawFeatures(graph, decimationFactor);
            }
        }

        /// <summary>
        /// fills triangle feature set with triangles which make pyramid on the virtual scene
        /// </summary>
        /// <param name="triangleFeatureSet">destination triangle feature set</param>
        /// <param name="pf">source pyramid feature</param>
        public void Prepare(TriangleFeatureSet triangleFeatureSet, PyramidFeature pf)
        {
            // Preview is forced off so that the triangles added here are not thinned when the
            // destination set is drawn.
            triangleFeatureSet.Preview = false;
            // Temporary variables 
            // sizes
            float halfXDim, halfYDim, ypos, yposn;
            // vertices
            Vertex3d vt1, vt2, vt3;
            // texture coordinates
            TextureCoord tcn0, tc0, tc1, tc2, tc3;
            // normals
            Vector3d ntr, n00, n01, n02, n03;
            // triangles
            TriangleFeature t0, t1, t2, t3, t4, t5;
            // color
            System.Drawing.Color color;

            // Pyramid sizes
            halfXDim = pf.XSize / 2.0F;
            halfYDim = pf.YSize / 2.0F;
            float height = pf.ZSize;

            // get pyramid peak

            vt3 = new Vertex3d(pf.XCenterBase, pf.YCenterBase, pf.ZCenterBase + height);

            // base vertices
            vt1 = new Vertex3d(pf.XCenterBase - halfXDim, pf.YCenterBase - halfYDim, pf.ZCenterBase);
            // The four base corners go around the base in the order vt1, vt2, vt4, vt5, and these
            // names are what the triangle calls below use.
            vt2 = new Vertex3d(pf.XCenterBase - halfXDim, pf.YCenterBase + halfYDim, pf.ZCenterBase);
            Vertex3d vt4 = new Vertex3d(pf.XCenterBase + halfXDim, pf.YCenterBase + halfYDim, pf.ZCenterBase);
            Vertex3d vt5 = new Vertex3d(pf.XCenterBase + halfXDim, pf.YCenterBase - halfYDim, pf.ZCenterBase);

            tcn0 = new TextureCoord(0, 0);
            tc0 = new TextureCoord(0, 1);
            tc1 = new TextureCoord(1, 0);
            tc2 = new TextureCoord(1, 1);
            tc3 = new TextureCoord(1, 0.5f);
            // The base faces downward, so both base triangles share the normal (0, 0, -1).
            ntr = new Vector3d(0, 0, -1);

            color = pf.Color;

            // base
            t5 = new TriangleFeature(vt1, vt2, vt4, ntr, ntr, ntr, color, color, color, tc2, tc1, tcn0, null, 1); 
            triangleFeatureSet.Items.Add(t5);

            t4 = new TriangleFeature(vt1, vt4, vt5, ntr, ntr, ntr, color, color, color, tc2, tcn0, tc0, null, 1); 
            triangleFeatureSet.Items.Add(t4);

            // four sides
            n00 = new Vector3d(-1, 0, 1);
            n01 = new Vector3d(1, 0, 1);
            n02 = new Vector3d(0, 1, 1);
            n03 = new Vector3d(0, -1, 1);
            
            t0 = new TriangleFeature(vt3, vt2, vt1, n00, n00, n00, color, color, color, tc3, tcn0, tc0, null, 1); // side
            triangleFeatureSet.Items.Add(t0);

            t1 = new TriangleFeature(vt3, vt5, vt4, n01, n01, n01, color, color, color, tc3, tc0, tcn0, null, 1); // side
            triangleFeatureSet.Items.Add(t1);

            t2 = new TriangleFeature(vt3, vt4, vt2, n02, n02, n02, color, color, color, tc3, tc0, tcn0, null, 1); // side
            triangleFeatureSet.Items.Add(t2);

            t3 = new TriangleFeature(vt3, vt1, vt5, n03, n03, n03, color, color, color, tc3, tcn0, tc0, null, 1); // side
            triangleFeatureSet.Items.Add(t3);
        }

        /// <summary>
        /// performs geometric primitives as TriangleFeature -> Sphere -> Pyramid calculations on the set of visible pyramid features
        /// </summary>
        /// <param name="graph">graph control instance</param>
        /// <param name="decimationFactor">collection contents decimation factor</param>
        override protected void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            // When LOD is on but no item is in the visible LOD subset, no temporary triangle set
            // is created at all.
            if (LOD && lodFeatureItemsCount == 0)         // no visible LOD items
                return;
            PyramidFeature currentPyramid;
            int i;
            int numItems;
            int currentItem;
            // retrieve the camera instance from the graph engine
            Camera graphCamera = graph.GraphControl.CameraSettings;
            // create transient instance of TriangleFeatureSet which will keep pyramids
            TriangleFeatureSet triangleFeatureSet = new TriangleFeatureSet(this.texture, textureScale);
            // disallow clipping of scene objects
            triangleFeatureSet.Clip = false;
            triangleFeatureSet.LOD = false;
            triangleFeatureSet.Preview = false;
            // propagate attributes of this instance to the triangle feature set
            triangleFeatureSet.Visible = this.visible;
            triangleFeatureSet.Deleted = this.deleted;
            triangleFeatureSet.Transform = this.worldTransform;
            triangleFeatureSet.BlendSettings = this.blending;
            if (LOD)                                      // use lod subset bounded by current decimation
                numItems = lodFeatureItemsCount;
            else                                         // plain collection
                numItems = items.Count;
            // Stepping by decimationFactor skips items. For example, with 10 items and a factor of
            // 3, only indices 0, 3, 6 and 9 are drawn.
            for (i = 0; i < numItems; i += decimationFactor)
            {
                if (LOD)  // use lod subset bounded by current decimation
                    currentItem = lodFeatureItems[i];
                else                                      // plain collection
                    currentItem = i;
                // The cast throws if the set holds anything other than PyramidFeature.
                currentPyramid = (PyramidFeature)items[currentItem];
                // if the clipping is on and the object is invisible don't use this one
                if (!clip || graphCamera.IsVisible(currentPyramid))
                {
                    // fill triangle feature set with code for distributing pyramids
                    Prepare(triangleFeatureSet, currentPyramid);
                }
            }
            // perform geometric primitives transformation and rendering
            triangleFeatureSet.Draw(true, graph);
            // dispose temporary triangle feature set
            if (triangleFeatureSet != null) ((IDisposable)triangleFeatureSet).Dispose();
        }

        /// <summary>
        /// Gets or sets the texture of the pyramids in the set.
        /// </summary>
        public Texture Tx
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Gets or sets the texture scale.
        /// </summary>
        public float TextureScale
        {
            get { return textureScale; }
            set { textureScale = value; }
        }
    } 
} //end of namespace PriviNia
