/*
 * Holds one polyline as an ordered vertex list with its line colour, width, fixed-size flag, line
 * style and style scale. Draw hands the feature to a one-item PolylineFeatureSet, and the bounds,
 * LOD point and zero footprint are computed from the current vertices. Callers fill the Items list
 * directly; the feature creates it empty.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PriviNia
{
    public class PolylineFeature : ComplexFeature
    {
        // Commonly used properties

        List<Vertex3d> items;

        // Geometry styling
        LineStyleEnum lineStyle;

        // Outline styling
        Color lineColor;
        float lineSize;
        bool fixedSize;
        float lineStyleScale;

        /// <summary>
        /// Stores the styling unchecked and starts out visible with no vertices. If an assignment
        /// throws, the base is disposed before the exception propagates.
        /// </summary>
        public PolylineFeature(Color lineColor, float lineSize, bool fixedSize, LineStyleEnum lineStyle, float lineStyleScale)
            :
            base()
        {
            bool finish = false;

            try
            {
                this.lineColor = lineColor;
                this.lineSize = lineSize;
                this.fixedSize = fixedSize;
                this.lineStyle = lineStyle;
                this.lineStyleScale = lineStyleScale;
                this.visible = true;
                this.deleted = false;

                this.items = new List<Vertex3d>();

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
        /// The finalizer path runs only base cleanup. Explicit disposal clears the tag first, and
        /// the finally block still disposes the base if that step throws.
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
        /// The wrapper set holds only this feature, so its clipping, LOD and preview are off. It
        /// copies visibility, world transform and blending, and the presentation flag is passed
        /// through.
        /// </summary>
        public override void Draw(bool presentation, Graph graph)
        {
            PolylineFeatureSet featureSet = new PolylineFeatureSet();

            featureSet.Items.Add(this);

            featureSet.Clip = false;
            featureSet.LOD = false;

            featureSet.Preview = false;

            featureSet.Visible = visible;
            featureSet.Deleted = deleted;
            featureSet.Transform = worldTransform;
            featureSet.BlendSettings = blending;

            featureSet.Draw(presentation, graph);
        }

        /// <summary>
        /// The first vertex seeds all six bounds, and later vertices widen them. An empty polyline
        /// reports a box of zeros.
        /// </summary>
        public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
        {
            Vertex3d item;

            xMin = 0; yMin = 0; zMin = 0;
            xMax = 0; yMax = 0; zMax = 0;

            // Calculate MIN/MAX of (x,y,z)

            for (int i2 = 0; i2 < items.Count; i2++)
            {
                item = items[i2];

                if (i2 == 0)
                {
                    xMin = item.X;
                    yMin = item.Y;
                    zMin = item.Z;
                    xMax = item.X;
                    yMax = item.Y;
                    zMax = item.Z;
                }
                else
                {
                    if (item.X < xMin) xMin = item.X;
                    if (item.Y < yMin) yMin = item.Y;
                    if (item.Z < zMin) zMin = item.Z;
                    if (item.X > xMax) xMax = item.X;
                    if (item.Y > yMax) yMax = item.Y;
                    if (item.Z > zMax) zMax = item.Z;
                }
            }
        }

        /// <summary>
        /// The LOD point is the mean of all vertices: (0,0,0) and (4,2,0) give (2,1,0). An empty
        /// list leaves it at the origin instead of dividing by zero. The colour is the line colour.
        /// </summary>
        public override void GetLodXYZColor(out double x, out double y, out double z, out int color)
        {
            double sumX = 0, sumY = 0, sumZ = 0;

            x = 0; y = 0; z = 0;

            for (int i = 0; i < items.Count; i++)
            {
                sumX += items[i].X;
                sumY += items[i].Y;
                sumZ += items[i].Z;
            }

            if (items.Count > 0)
            {
                x = sumX / items.Count;
                y = sumY / items.Count;
                z = sumZ / items.Count;
            }

            color = this.lineColor.ToArgb();
        }

        /// <summary>
        /// Both sizes are zero, no matter how far the vertices spread.
        /// </summary>
        public override void GetLodXYSize(out float xSize, out float ySize)
        {
            // its a vector feature - size is stroke size;

            xSize = 0;
            ySize = 0;
        }

        public LineStyleEnum LineStyle
        {
            get
            {
                return lineStyle;
            }
            set
            {
                lineStyle = value;
            }
        }

        public Color LineColor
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

        public bool FixedSize
        {
            get
            {
                return fixedSize;
            }
            set
            {
                fixedSize = value;
            }
        }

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

        /// <summary>
        /// Exposes the feature's own list rather than a copy, so edits made through it show up in
        /// the next bounds, LOD and draw calls.
        /// </summary>
        public List<Vertex3d> Items
        {
            get
            {
                return items;
            }
        }
    }
}
