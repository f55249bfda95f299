using System;
using System.Runtime.InteropServices;
namespace PriviNia
{
    /// <summary>
    /// Class CylinderFeatureSet.
    /// </summary>
    public class CylinderFeatureSet : FeatureSet
    {
        private Texture texture;
        private float textureScale;
        /// <summary>
        /// Initializes a new instance of the <see cref="CylinderFeatureSet"/> class.
        /// </summary>
        /// <param name="texture">The texture.</param>
        /// <param name="textureScale">The texture scale.</param>
        public CylinderFeatureSet(Texture texture, float textureScale)
        {
            // Same guard as the feature constructors: if setup throws, the base part is disposed
            // before the exception leaves.
            bool errorInConstructor = true;
            try
            {
                // Sets start in preview mode with clipping on; the single-feature Draw methods
                // turn both off again.
                Preview = true;
                Visible = true;
                Deleted = false;
                Clip = true;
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
        override internal void Draw(bool presentation, Graph graph)
        {
            // Hidden or deleted sets draw nothing, and nothing is drawn while the graph reports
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
                        DrawCylinders(presentation, graph);
                    }
                }
            }
        }
        /// <summary>
        /// Draws the cylinders.
        /// </summary>
        /// <param name="presentation">if set to <c>true</c> [presentation].</param>
        /// <param name="graph">The graph.</param>
        public void DrawCylinders(bool presentation, Graph graph)
        {
            // An empty set returns before the temporary triangle set is created.
            if (items.Count == 0) return;

            //set the polygons to be displayed: normal of all polygons
            int polygonPercent = 1;
            // Only a non-presentation draw of a set in preview mode skips items; a step of
            // previewDecimation draws every n-th cylinder, and a step of 1 draws all of them.
            if ((presentation == false) && (preview == true))
                polygonPercent = previewDecimation; //preview mode
            //this draws all the cylinders
            LodDrawFeatures(graph, polygonPercent);
        }
        /// <summary>
        /// Prepares the specified triangle feature set.
        /// </summary>
        /// <param name="triangleFeatureSet">The triangle feature set.</param>
        /// <param name="cylinder">The cylinder.</param>
        public void Prepare(
            TriangleFeatureSet triangleFeatureSet,
            CylinderFeature cylinder)
        {
            // Builds the cylinder from 60 slices of 6 degrees each (PI/30 radians). Each side
            // slice gives two triangles, and each base adds 60 fan triangles, so one cylinder adds
            // 120 triangles, or 240 when DrawBases is set.
            Vertex3d xA;
            float heightHalf = cylinder.ZHeight * 0.5f;
            Vertex3d xB;
            double angle1, angle2;
            Vertex3d xAUpper, xBUpper;
            double angleUpper;
            int episode, episode2;
            double x1, x2, x3, x4, y1, y2, y3, y4, z1, z2, z3, z4;
            double angle;
            for (episode = 0; episode < 60; episode++)
            {
                // Sin goes to y and Cos goes to x, so slice 0 starts at (xCenter + radius,
                // yCenter) and the angle grows towards +y.
                angle1 = episode * (System.Math.PI / 30.0);
                x1 = System.Math.Sin(angle1) * cylinder.Radius;
                y1 = System.Math.Cos(angle1) * cylinder.Radius;
                xA = new Vertex3d(cylinder.XCenter + y1,
                                       cylinder.YCenter + x1,
                                       cylinder.ZCenter - heightHalf);
                xAUpper = new Vertex3d(xA.X,
                                       xA.Y,
                                       cylinder.ZCenter + heightHalf);

                //angle of the point B in radians
                angle2 = angle1 + (System.Math.PI / 30.0);
                x2 = System.Math.Sin(angle2) * cylinder.Radius;
                y2 = System.Math.Cos(angle2) * cylinder.Radius;

                //determine another node in this same section of the cylinder
                xB = new Vertex3d(cylinder.XCenter + y2,
                                       cylinder.YCenter + x2,
                                       cylinder.ZCenter - heightHalf);
                xBUpper = new Vertex3d(xB.X,
                                       xB.Y,
                                       cylinder.ZCenter + heightHalf);

                //get normal vector
                Vector3d cross;
                // vec1 is the slice diagonal from the lower A corner to the upper B corner, and it
                // is shared by both side triangles.
                Vector3d vec1 = new Vector3d(xBUpper.X - xA.X,
                                             xBUpper.Y - xA.Y,
                                             xBUpper.Z - xA.Z);
                Vector3d vec2 = new Vector3d(xAUpper.X - xA.X,
                                             xAUpper.Y - xA.Y,
                                             xAUpper.Z - xA.Z);
                //obtain cross product of the 2 vectors (that are normalized)
                cross = Vector3d.Cross(vec1, vec2, true);

                //get normal vector of triangle 2
                Vector3d cross2;
                Vector3d vec3 = new Vector3d(xB.X - xA.X,
                                             xB.Y - xA.Y,
                                             xB.Z - xA.Z);
                //obtain cross product of the 2 vectors (that are normalized)
                cross2 = Vector3d.Cross(vec3, vec1, true);

                TextureCoord uVSphere, uVLower;	//texture for top node and for lower node of cylinder
                TextureCoord uVSphere2, uVLower2;

                //get texture mapping
                uVSphere = new TextureCoord((float)(cylinder.Radius * (angle1 / (2 * System.Math.PI))), 0.0f);
                // Despite the names, uVSphere belongs to the lower vertex xA (V 0) and uVLower
                // belongs to the upper vertex (V 1).
                uVLower = new TextureCoord(uVSphere.U, 1.0f);
                uVSphere2 = new TextureCoord((float)(cylinder.Radius * (angle2 / (2 * System.Math.PI))), 0.0f);
                uVLower2 = new TextureCoord(uVSphere2.U, 1.0f);

                //add first triangle to representation
                TriangleFeature triangle1 = new TriangleFeature(xA, xAUpper, xBUpper,
                                                                cross, cross, cross,
                                                                cylinder.Color, cylinder.Color, cylinder.Color,
                                                                uVSphere, uVLower, uVLower2,
                                                                null, 1.0f);
                triangleFeatureSet.Items.Add(triangle1);
                //add second triangle to representation
                TriangleFeature triangle2 = new TriangleFeature(xA, xBUpper, xB,
                                                                cross2, cross2, cross2,
                                                                cylinder.Color, cylinder.Color, cylinder.Color,
                                                                uVSphere, uVLower2, uVSphere2,
                                                                null, 1.0f);
                triangleFeatureSet.Items.Add(triangle2);
            }//end of for (episode...)
            // Bases are optional; without them the cylinder is an open tube.
            if (cylinder.DrawBases)
            {
                //draw base circles
                //divide 360/60=6 degrees for each episode
                for (episode = 0; episode < 60; episode++)
                {
                    // The lower base is a fan around the bottom centre, and every triangle uses
                    // the fixed normal (0, 0, -1).
                    angle = episode * (System.Math.PI / 30.0);
                    x1 = System.Math.Sin(angle) * cylinder.Radius;
                    y1 = System.Math.Cos(angle) * cylinder.Radius;
                    Vertex3d v1 = new Vertex3d(cylinder.XCenter + y1,
                                               cylinder.YCenter + x1,
                                               cylinder.ZCenter - heightHalf);
                    Vertex3d center = new Vertex3d(cylinder.XCenter,
                                                   cylinder.YCenter,
                                                   cylinder.ZCenter - heightHalf);
                    //angle of axis of rotation(i.e, center of the circle)
                    angle2 = angle + (System.Math.PI / 30.0);
                    x2 = System.Math.Sin(angle2) * cylinder.Radius;
                    y2 = System.Math.Cos(angle2) * cylinder.Radius;
                    //determine another node in this same section of the circle
                    Vertex3d v2 = new Vertex3d(cylinder.XCenter + y2,
                                               cylinder.YCenter + x2,
                                               cylinder.ZCenter - heightHalf);
                    //normal vector for the lower triangle set
                    Vector3d normal = new Vector3d(0.0, 0.0, -1.0);
                    //get texture mapping
                    //the 3d drawing of the texture seems to have the y axis from the top of the image
                    //so the texture is mapped with v from 1.0 to 0.0
                    TextureCoord uVUpper1 = new TextureCoord((float)(cylinder.Radius * (angle / (2 * System.Math.PI))), 0.0f);	//texture for top node and for oponent midle node of circle
                    // The U of the centre vertex is the mid-angle in radians, not scaled by the
                    // radius the way the rim vertices are.
                    TextureCoord uVUpperMiddle = new TextureCoord((float)((angle2 + angle) * 0.5), 1.0f);
                    TextureCoord uVUpper2 = new TextureCoord((float)(cylinder.Radius * (angle2 / (2 * System.Math.PI))), 0.0f);	//texture for top node and for oponent midle node of circle

                    //add first triangle to representation
                    TriangleFeature triangle = new TriangleFeature(v1, center, v2,
                                                                   normal, normal, normal,
                                                                   cylinder.Color, cylinder.Color, cylinder.Color,
                                                                   uVUpper1, uVUpperMiddle, uVUpper2,
                                                                   null, 1.0f);
                    triangleFeatureSet.Items.Add(triangle);
                }
                //now we will make the upper base triangle set
                for (episode = 0; episode < 60; episode++)
                {
                    // The upper base repeats the lower fan at zCenter + heightHalf with the normal
                    // (0, 0, +1); the vertex order stays v1, center, v2.
                    angle = episode * (System.Math.PI / 30.0);
                    x1 = System.Math.Sin(angle) * cylinder.Radius;
                    y1 = System.Math.Cos(angle) * cylinder.Radius;
                    Vertex3d v1 = new Vertex3d(cylinder.XCenter + y1,
                                               cylinder.YCenter + x1,
                                               cylinder.ZCenter + heightHalf);
                    Vertex3d center = new Vertex3d(cylinder.XCenter,
                                                   cylinder.YCenter,
                                                   cylinder.ZCenter + heightHalf);
                    //angle of axis of rotation(i.e, center of the circle)
                    angle2 = angle + (System.Math.PI / 30.0);
                    x2 = System.Math.Sin(angle2) * cylinder.Radius;
                    y2 = System.Math.Cos(angle2) * cylinder.Radius;
                    //determine another node in this same section of the circle
                    Vertex3d v2 = new Vertex3d(cylinder.XCenter + y2,
                                               cylinder.YCenter + x2,
                                               cylinder.ZCenter + heightHalf);
                    //normal vector for the upper triangle set
                    Vector3d normal = new Vector3d(0.0, 0.0, 1.0);
                    //get texture mapping
                    //the 3d drawing of the texture seems to have the y axis from the top of the image
                    //so the texture is mapped with v from 1.0 to 0.0
                    TextureCoord uVUpper1 = new TextureCoord((float)(cylinder.Radius * (angle / (2 * System.Math.PI))), 0.0f);	//texture for top node and for opponent midle node of circle
                    TextureCoord uVUpperMiddle = new TextureCoord((float)((angle2 + angle) * 0.5), 1.0f);
                    TextureCoord uVUpper2 = new TextureCoord((float)(cylinder.Radius * (angle2 / (2 * System.Math.PI))), 0.0f);	//texture for top node and for opponent midle node of circle

                    //add first triangle to representation
                    TriangleFeature triangle = new TriangleFeature(v1, center, v2,
                                                                   normal, normal, normal,
                                                                   cylinder.Color, cylinder.Color, cylinder.Color,
                                                                   uVUpper1, uVUpperMiddle, uVUpper2,
                                                                   null, 1.0f);
                    triangleFeatureSet.Items.Add(triangle);

                }
            }//end of (if (cylinder.DrawBases)...
        }
        /// <summary>
        /// LODs the draw features.
        /// </summary>
        /// <param name="graph">The graph.</param>
        /// <param name="decimationFactor">The decimation factor.</param>
        override protected void LodDrawFeatures(Graph graph, int decimationFactor)
        {
            //We want to get index values (instead of elements from array of items).
            //Each feature index will appear only once, but in
            //any order: sort(if necessary) elements of this array before using them!
            if ((LOD == true) && (lodFeatureItemsCount == 0))
                return;
            //create a temporary plane set to hold the features, and then to draw them!
            TriangleFeatureSet tempSet = new TriangleFeatureSet(texture,
                                                                textureScale);
            // The temporary set takes this set's state fields directly, with clipping, LOD and
            // preview off, so it draws every triangle it is handed.
            tempSet.Clip = false;
            tempSet.LOD = false;
            tempSet.Preview = false;
            tempSet.Visible = visible;
            tempSet.Deleted = deleted;
            tempSet.Transform = worldTransform;
            tempSet.BlendSettings = blending;

            int featuresCount;
            // In LOD mode the loop walks the selected indices in lodFeatureItems; otherwise it
            // walks items directly.
            if (LOD)
                featuresCount = lodFeatureItemsCount;
            else
                featuresCount = items.Count;

            Camera cam = graph.GraphControl.CameraSettings;
            int index;
            // The step is the decimation factor, so a factor of 3 over 10 items draws indices 0,
            // 3, 6 and 9.
            for (index = 0; index < featuresCount; index += decimationFactor)
            {
                int featureToShow;
                if (LOD)
                    featureToShow = lodFeatureItems[index];
                else
                    featureToShow = index;
                // The cast throws if the set holds anything other than a CylinderFeature.
                CylinderFeature cylinder = (CylinderFeature)items[featureToShow];
                // With clipping on, cylinders the camera reports as not visible are skipped before
                // any triangles are built for them.
                if ((clip == false) || (cam.IsVisible(cylinder)))
                {
                    Prepare(tempSet, cylinder);
                }
            }
            //now draw cylinders      
            tempSet.Draw(true, graph);
            tempSet.Dispose();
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
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        override protected void Dispose(
                            [MarshalAs(UnmanagedType.U1)]
                            bool disposing)
        {
            // Same disposal pattern as CylinderFeature: Tag is cleared on the disposing path, then
            // the base is disposed even if that throws.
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
