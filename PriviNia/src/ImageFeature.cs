/*
 * Represents one image as a rectangle given by two opposite corners, V1 and V2, with a single
 * texture. Draw wraps the feature in a one-item ImageFeatureSet, which turns the corners into two
 * triangles. The bounds, centre and size are all derived from the two corners and come out the
 * same if the corners are swapped.
 */
using System;
using System.Drawing;

namespace PriviNia
{
    public class ImageFeature : ComplexFeature
    {
        // Commonly used properties

        private Vertex3d v1;
        private Vertex3d v2;

        private Texture tx;     // only one texture per feature is supported

        /// <summary>
        /// If storing the fields throws, the finally block disposes the base object, because the
        /// caller never receives the instance.
        /// </summary>
        public ImageFeature(Vertex3d v1, Vertex3d v2, Texture texture)
            :
            base()
        {
            bool finish = false;

            try
            {
                this.v1 = v1;
                this.v2 = v2;
                
                this.tx = texture;

                finish = true;
            }
            finally
            {
                if (!finish)
                {
                    base.Dispose(true);
                }
            }
        }

        private void Preserve()
        {
            this.tag = null;
        }

        /// <summary>
        /// Explicit disposal clears the tag before base cleanup, and the finally block runs that
        /// cleanup even if the first step fails. The finalizer path goes straight to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false); return;
            }

            try
            {
                Preserve();
            }
            finally
            {
                base.Dispose(true);
            }
        }

        /// <summary>
        /// Clipping, LOD and preview are off on the wrapper because it holds only this feature.
        /// Visibility, transform, blending and texture mirror this feature's, and the presentation
        /// flag is passed through.
        /// </summary>
        public override void Draw(bool presentation, Graph graph)
        {
            ImageFeatureSet imageFeatureSet = new ImageFeatureSet(this.tx);

            imageFeatureSet.Items.Add(this);

            imageFeatureSet.Clip = false;
            imageFeatureSet.LOD = false;

            imageFeatureSet.Preview = false;

            imageFeatureSet.Visible = this.visible;
            imageFeatureSet.Deleted = deleted;
            imageFeatureSet.Transform = this.Transform;
            imageFeatureSet.BlendSettings = this.BlendSettings;
            imageFeatureSet.Tx = this.tx;

            imageFeatureSet.Draw(presentation, graph);
        }

        public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
        {
            xMin = Math.Min(v1.X, v2.X);
            yMin = Math.Min(v1.Y, v2.Y);
            zMin = Math.Min(v1.Z, v2.Z);

            xMax = Math.Max(v1.X, v2.X);
            yMax = Math.Max(v1.Y, v2.Y);
            zMax = Math.Max(v1.Z, v2.Z);
        }

        /// <summary>
        /// The LOD point is the rectangle's centre: corners (0,0,0) and (4,2,0) give (2,1,0). It is
        /// always coloured gray.
        /// </summary>
        public override void GetLodXYZColor(out double x, out double y, out double z, out int color)
        {
            double xLod, yLod, zLod;

            xLod = (v1.X + v2.X) * 0.5;
            yLod = (v1.Y + v2.Y) * 0.5;
            zLod = (v1.Z + v2.Z) * 0.5;

            x = xLod; y = yLod; z = zLod;

            Color lowLevelColor = Color.Gray; // always gray to show underlaying feautures

            color = lowLevelColor.ToArgb();
        }

        /// <summary>
        /// The same corners give a size of 4 by 2. The absolute value keeps the size positive
        /// whichever corner is smaller.
        /// </summary>
        public override void GetLodXYSize(out float xSize, out float ySize)
        {
            xSize = (float)Math.Abs(v1.X - v2.X);
            ySize = (float)Math.Abs(v1.Y - v2.Y);
        }

        public Vertex3d V1
        {
            get
            {
                return v1;
            }
            set
            {
                this.v1 = value;
            }
        }

        public Vertex3d V2
        {
            get
            {
                return v2;
            }
            set
            {
                this.v2 = value;
            }
        }

        public Texture Tx
        {
            get
            {
                return tx;
            }
            set
            {
                this.tx = value;
            }
        }
    }
}
