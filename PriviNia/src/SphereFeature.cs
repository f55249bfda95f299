using System;
using System.Drawing;

// Constructed spheres from the TriangleFeature

namespace PriviNia
{
    /// <summary>
    /// sphere geometric feature
    /// provides owner with sphere dimensions (radius, vertical and horizontal partitions)
    /// </summary>
    public class SphereFeature : ComplexFeature
    {
        private double xCenter;
        private double yCenter;
        private double zCenter;
        private float radius;
        private int verticalPartitions;
        private int horizontalPartitions;
        private System.Drawing.Color color;
        private Texture texture;
        private float textureScale;

        /// <summary>
        /// initializes instance of the sphere feature; constructor is used by SphereFeautureSet
        /// </summary>
        /// <param name="xCenter">x center coordinate of the sphere</param>
        /// <param name="yCenter">y center coordinate of the sphere</param>
        /// <param name="zCenter">z center coordinate of the sphere</param>
        /// <param name="radius">radius of the sphere</param>
        /// <param name="verticalPartitions">sphere vertical partitions</param>
        /// <param name="horizontalPartitions">sphere horizontal partitions</param>
        /// <param name="color">feature color</param>
        /// <param name="texture">feature texture</param>
        /// <param name="textureScale">scale of texture</param>
        public SphereFeature(double xCenter, double yCenter, double zCenter, float radius, int verticalPartitions, int horizontalPartitions, System.Drawing.Color color, Texture texture, float textureScale)
            : base()
        {
            this.xCenter = xCenter;
            this.yCenter = yCenter;
            this.zCenter = zCenter;
            // The radius and partition counts are stored without any check. Partition counts of
            // zero lead to division by zero in Prepare, which produces infinite angles.
            this.radius = radius;
            this.verticalPartitions = verticalPartitions;
            this.horizontalPartitions = horizontalPartitions;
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
        /// overridden - handles sphere feature rendering in a feature set
        /// </summary>
        /// <param name="presentation">if true uses normal level of detail, otherwise simplifies scenegraph</param>
        /// <param name="graph">graph control instance</param>
        public override void Draw(bool presentation, Graph graph)
        {
            // A single sphere is drawn by wrapping it in a temporary one-item set, with clipping,
            // LOD and preview turned off.
            SphereFeatureSet sphereSet = new SphereFeatureSet(texture, textureScale);
            sphereSet.Items.Add(this);
            sphereSet.Clip = false;
            sphereSet.LOD = false;
            sphereSet.Preview = false;
            sphereSet.Visible = this.visible;
            sphereSet.Deleted = this.deleted;
            sphereSet.Transform = this.Transform;
            sphereSet.BlendSettings = this.BlendSettings;
            sphereSet.Tx = this.texture;
            sphereSet.TextureScale = this.textureScale;
            sphereSet.Draw(presentation, graph);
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
            xMin = this.xCenter - this.radius;
            yMin = this.yCenter - this.radius;
            zMin = this.zCenter - this.radius;
            xMax = this.xCenter + this.radius;
            yMax = this.yCenter + this.radius;
            zMax = this.zCenter + this.radius;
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
            x = this.xCenter;
            y = this.yCenter;
            z = this.zCenter;
            color = this.color.ToArgb();
        }

        /// <summary>
        /// Returns feature size in x and y plane - properties preview, LOD.
        /// </summary>
        /// <param name="xSize">Minimum size of the visible portion of the feature in x axis direction using current camera settings and current graph viewport.</param>
        /// <param name="ySize">Minimum size of the visible portion of the feature in x axis direction using current camera settings and current graph viewport.</param>
        override public void GetLodXYSize(out float xSize, out float ySize)
        {
            // The size reported on both axes is the diameter. For example, a radius of 1.5 gives 3
            // by 3.
            xSize = this.radius*2.0f;
            ySize = this.radius*2.0f;
        }

        // Public properties

        /// <summary>
        /// Gets or sets x center coodinate of the sphere.
        /// </summary>
        public double XCenter
        {
            get { return xCenter; }
            set { xCenter = value; }
        }
        
        /// <summary>
        /// Gets or sets y center coodinate of the sphere.
        /// </summary>
        public double YCenter
        {
            get { return yCenter; }
            set { yCenter = value; }
        }

        /// <summary>
        /// Gets or sets z center coodinate of the sphere.
        /// </summary>
        public double ZCenter
        {
            get { return zCenter; }
            set { zCenter = value; }
        }

        /// <summary>
        /// Gets or sets the value - radius of the sphere.
        /// </summary>
        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        /// <summary>
        /// Gets or sets number of sphere vertical partitions..
        /// </summary>
        public int VerticalPartitions
        {
            get { return verticalPartitions; }
            set { verticalPartitions = value; }
        }

        /// <summary>
        /// Gets or sets number of sphere horizontal partitions..
        /// </summary>
        public int HorizontalPartitions
        {
            get { return horizontalPartitions; }
            set { horizontalPartitions = value; }
        }

        /// <summary>
        /// Gets or sets the color of the sphere.
        /// </summary>

        public System.Drawing.Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets or sets the texture of the sphere.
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

    // Constructed spheres from the TriangleFeature
    /// <summary>
    /// feature type which
    /// manages collection of SphereFeature instances, supports LOD ans preview
    /// </summary>
    public class SphereFeatureSet : FeatureSet
    {
        private Texture texture;
        private float textureScale;

        /// <summary>
        /// initializes instance of SphereFeatureSet
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="textureScale"></param>
        public SphereFeatureSet(Texture texture, float textureScale)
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
                    DrawSpheres(presentation, graph);
                }
            }
        }

        /// <summary>
        /// performs sphere feature retreival from scenegraph
        /// </summary>
        /// <param name="presentation">if false simplifies scenegraph</param>
        /// <param name="graph">graph control instance</param>
        public void DrawSpheres(bool presentation, Graph graph)
        {
            // retrieve the number of sphere features
            int spheresCount = items.Count;
            // check is it empty collection
            if (spheresCount != 0)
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
        /// fills triangle feature set with triangles which make sphere on the virtual scene
        /// </summary>
        /// <param name="triangleFeatureSet">destination triangle feature set</param>
        /// <param name="sf">source sphere feature</param>
        public void Prepare(TriangleFeatureSet triangleFeatureSet, SphereFeature sf)
        {
            triangleFeatureSet.Preview = false;
            int k;
            int i;
            double value7;       // temporary value
            // vertices
            Vertex3d vt1, vt2, vt3, vt4;
            // values in radian
            double maxVertAngleRad, horizIncrement, horizAngleRad, nextHorizAngleRad, currHorizAngleRad;
            // short hand for sample value computation
            double newValue1;
            double value2, value4, vOffset, hOffset, value5, value6;


            // The angle band for each row covers only a quarter turn, from the equator to the
            // pole. For example, 4 vertical partitions give pi/8 per row.
            maxVertAngleRad = Math.PI / 2.0 / sf.VerticalPartitions;
            horizIncrement = Math.PI * 2 / sf.HorizontalPartitions;
            // Each row is turned by half a segment relative to the row before it, so the apex of
            // each triangle lands between two vertices of the adjacent row.
            hOffset = horizIncrement / 2.0;
            // The first pass, k = 0, builds the upper hemisphere. The second pass, k = 1, mirrors
            // the z values to build the lower hemisphere.
            for (k = 0; k < 2; k++)
            {
                // Generate rows
                for (i = 0; i < sf.VerticalPartitions; i++)
                {
                    // value6 and value2 are the height and ring radius at the lower edge of the
                    // band; value5 and value4 are the same at the upper edge.
                    value7 = i;
                    vOffset = value7 * maxVertAngleRad;
                    newValue1 = vOffset + maxVertAngleRad;
                    value6 = Math.Sin(vOffset) * sf.Radius;
                    value5 = Math.Sin(newValue1) * sf.Radius;
                    // Only the z offsets are negated for the lower hemisphere; the ring radii stay
                    // the same.
                    if (k == 1)
                    {
                        value6 = -value6;
                        value5 = -value5;
                    }
                    value2 = Math.Cos(vOffset) * sf.Radius;
                    value4 = Math.Cos(newValue1) * sf.Radius;
                    // The starting angle grows by half a segment with each row, which matches the
                    // stagger of the adjacent row.
                    horizAngleRad = value7 * hOffset;
                    // Generate row segments
                    for (int j = 0; j < sf.HorizontalPartitions; j++)
                    {
                        // Generate points on the current sphere row
                        currHorizAngleRad = j * horizIncrement + horizAngleRad;
                        nextHorizAngleRad = currHorizAngleRad + horizIncrement;
                        double xValue1 = Math.Sin(currHorizAngleRad) * value2;
                        double xValue2 = Math.Cos(currHorizAngleRad) * value2;
                        vt1 = new Vertex3d(sf.XCenter + xValue2, sf.YCenter + xValue1, sf.ZCenter + value6);
                        double xValue3 = Math.Sin(nextHorizAngleRad) * value2;
                        double xValue4 = Math.Cos(nextHorizAngleRad) * value2;
                        vt2 = new Vertex3d(sf.XCenter + xValue4, sf.YCenter + xValue3, sf.ZCenter + value6);
                        // Generate points on the other sphere row
                        double xValue5 = (nextHorizAngleRad + currHorizAngleRad) / 2.0;
                        double xValue6 = Math.Sin(xValue5) * value4;
                        double xValue7 = Math.Cos(xValue5) * value4;
                        vt3 = new Vertex3d(sf.XCenter + xValue7, sf.YCenter + xValue6, sf.ZCenter + value5);

                        // Compute the internal normal
                        Vector3d v0, v1;
                        Vector3d vn;
                        v0 = Vector3d.MakeVector(vt1, vt2, false);
                        v1 = Vector3d.MakeVector(vt1, vt3, false);
                        // The cross product order is reversed for the lower hemisphere because
                        // mirroring z flips the winding; this keeps the normals pointing outward.
                        if (k == 0)
                            vn = Vector3d.Cross(v0, v1, true);
                        else
                            vn = Vector3d.Cross(v1, v0, true);


                        // Texture coordinates are taken straight from the world x and y of each
                        // vertex, so the texture depends on position and radius. textureScale is
                        // not applied here.
                        TextureCoord tc0 = new TextureCoord((float)vt1.X, (float)vt1.Y);
                        TextureCoord tc1 = new TextureCoord((float)vt2.X, (float)vt2.Y);
                        TextureCoord tc2 = new TextureCoord((float)vt3.X, (float)vt3.Y);

                        System.Drawing.Color color0 = sf.Color;
                        System.Drawing.Color color1 = sf.Color;
                        System.Drawing.Color color2 = sf.Color;

                        // Triangle with external normals
                        TriangleFeature t0 = new TriangleFeature(vt1, vt2, vt3, vn, vn, vn, color0, color1, color2, tc0, tc1, tc2, null, 1);
                        triangleFeatureSet.Items.Add(t0);
                    }
                    // The top band gets no filler row, so the last band is left with just one fan
                    // of triangles toward the pole.
                    if (i < sf.VerticalPartitions - 1)       // Draw a row of triangles along horizontal axes if not in the middle
                    {
                        // Advancing by half a segment lines the filler triangles up between the
                        // apexes of the previous row, which closes the gaps in the band.
                        horizAngleRad = horizAngleRad + hOffset;
                        // Generate row segments again
                        for (int j = 0; j < sf.HorizontalPartitions; j++)
                        {
                            // Generate points on the other sphere row now since first time it's for the middle sphere
                            currHorizAngleRad = j * horizIncrement + horizAngleRad;
                            nextHorizAngleRad = currHorizAngleRad + horizIncrement;
                            double xValue1 = Math.Sin(currHorizAngleRad) * value4;
                            double xValue2 = Math.Cos(currHorizAngleRad) * value4;
                            vt3 = new Vertex3d(sf.XCenter + xValue2, sf.YCenter + xValue1, sf.ZCenter + value5);
                            double xValue3 = Math.Sin(nextHorizAngleRad) * value4;
                            double xValue4 = Math.Cos(nextHorizAngleRad) * value4;
                            vt4 = new Vertex3d(sf.XCenter + xValue4, sf.YCenter + xValue3, sf.ZCenter + value5);
                            // Generate points on the upper middle sphere row
                            double xValue5 = (nextHorizAngleRad + currHorizAngleRad) / 2.0;
                            double xValue6 = Math.Sin(xValue5) * value2;
                            double xValue7 = Math.Cos(xValue5) * value2;
                            vt2 = new Vertex3d(sf.XCenter + xValue7, sf.YCenter + xValue6, sf.ZCenter + value6);

                            // Compute the internal normal
                            Vector3d v0, v1;
                            Vector3d vn;
                            v0 = Vector3d.MakeVector(vt3, vt4, false);
                            v1 = Vector3d.MakeVector(vt3, vt2, false);
                            // The vertex order here is the opposite of the first row, so the cross
                            // product order is also swapped compared with the block above.
                            if (k == 0)
                                vn = Vector3d.Cross(v1, v0, true);
                            else
                                vn = Vector3d.Cross(v0, v1, true);
                            TextureCoord tc0 = new TextureCoord((float)vt3.X, (float)vt3.Y);
                            TextureCoord tc1 = new TextureCoord((float)vt4.X, (float)vt4.Y);
                            TextureCoord tc2 = new TextureCoord((float)vt2.X, (float)vt2.Y);

                            System.Drawing.Color color0 = sf.Color;
                            System.Drawing.Color color1 = sf.Color;
                            System.Drawing.Color color2 = sf.Color;

                            // Triangle with external normals
                            TriangleFeature t1 = new TriangleFeature(vt3, vt2, vt4, vn, vn, vn, color0, color1, color2, tc0, tc1, tc2, null, 1);
                            triangleFeatureSet.Items.Add(t1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// performs geometric primitives as TriangleFeature -> Sphere calculations on the set of visible sphere features
        /// </summary>
        /// <param name="graph">graph control instance</param>
        /// <param name="decimationFactor">collection contents decimation factor</param>
        override protected void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            // When LOD is on but no item is in the visible LOD subset, no temporary triangle set
            // is created at all.
            if (LOD && lodFeatureItemsCount == 0)         // no visible LOD items
                return;
            SphereFeature currentSphere;
            int i;
            int numItems;
            int currentItem;
            // retrieve the camera instance from the graph engine
            Camera graphCamera = graph.GraphControl.CameraSettings;
            // create transient instance of TriangleFeatureSet which will keep spheres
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
            else                                         // use plain collection
                numItems = items.Count;
            // Stepping by decimationFactor skips items. For example, with 10 items and a factor of
            // 3, only indices 0, 3, 6 and 9 are drawn.
            for (i = 0; i < numItems; i += decimationFactor)
            {
                if (LOD)  // use lod subset bounded by current decimation
                    currentItem = lodFeatureItems[i];
                else                                      // plain collection
                    currentItem = i;
                // The cast throws if the set holds anything other than SphereFeature.
                currentSphere = (SphereFeature)items[currentItem];
                // if the clipping is on and the object is invisible don't use this one
                if (!clip || graphCamera.IsVisible(currentSphere))
                {
                    // fill triangle feature set with code for distributing spheres
                    Prepare(triangleFeatureSet, currentSphere);
                }
            }
            // perform geometric primitives transformation and rendering
            triangleFeatureSet.Draw(true, graph);
            // dispose temporary triangle feature set
            if (triangleFeatureSet != null) ((IDisposable)triangleFeatureSet).Dispose();
        }

        /// <summary>
        /// Gets or sets the texture of the spheres in the set.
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
