/*
 * Holds one polygon as an ordered list of vertices together with its outline and fill styling.
 * Drawing is delegated to a one-item PolygonFeatureSet. The other overrides supply the bounding
 * box, a level-of-detail point and colour, and a zero footprint, all computed from the current
 * vertex list. Callers add vertices through Items; the feature creates that list empty in its
 * constructor.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PriviNia
{
    public class PolygonFeature : ComplexFeature
    {
        // Commonly used properties

        List<Vertex3d> items;

        // Geometry styling
        LineStyleEnum lineStyle;

        // Outline styling
        bool outline;
        Color lineColor;
        float lineSize;
        bool fixedSize;
        float lineStyleScale;

        // Fill styling
        bool fill;
        Color fillColor;

        /// <summary>
        /// Stores the styling as given, with no checks, and starts out visible with no vertices. If
        /// any assignment throws, the base is disposed before the exception leaves.
        /// </summary>
        public PolygonFeature(bool outline, Color lineColor, float lineSize, bool fixedSize, LineStyleEnum lineStyle, float lineStyleScale, bool fill, Color fillColor)
            :
            base()
        {
            bool finish = false;

            try
            {
                this.outline = outline;
                this.lineColor = lineColor;
                this.lineSize = lineSize;
                this.fixedSize = fixedSize;
                this.lineStyle = lineStyle;
                this.lineStyleScale = lineStyleScale;
                this.fill = fill;
                this.fillColor = fillColor;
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
        /// The finalizer path runs only base cleanup. Explicit disposal clears the tag first, with
        /// base disposal in finally so it still happens if that step throws.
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
        /// Wraps this feature in a throwaway set with clipping, LOD and preview off, since the
        /// single item has already been chosen for drawing. The set copies this feature's
        /// visibility, world transform and blending, and the presentation flag is passed through.
        /// </summary>
        public override void Draw(bool presentation, Graph graph)
        {
            PolygonFeatureSet featureSet = new PolygonFeatureSet();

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
        /// The first vertex seeds all six bounds, and each later vertex can only widen them. With
        /// no vertices, every bound stays 0.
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
        /// The LOD point is the average of the vertices: (0,0,0), (2,0,0) and (2,2,0) give (4/3,
        /// 2/3, 0). With no vertices the point stays at the origin, which avoids dividing by zero.
        /// The colour is always the outline colour, even when outline is off and only the fill is
        /// set.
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
        /// Both sizes are zero for every polygon, whatever the extent of its vertices.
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

        public bool Outline
        {
            get
            {
                return outline;
            }
            set
            {
                outline = value;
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

        public bool Fill
        {
            get
            {
                return fill;
            }
            set
            {
                fill = value;
            }
        }

        public Color FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                fillColor = value;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so vertices added or removed through it change
        /// the bounds, the LOD point and what the next Draw renders.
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
