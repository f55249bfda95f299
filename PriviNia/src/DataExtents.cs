using System;
using System.Collections.Generic;
using System.Numerics;

namespace PriviNia
{
    /// <summary>
    /// The box around every item of the graph, taken at the control's set-up, and its centre. The
    /// camera keeps the eye relative to the centre, so vertices are handed to the device through
    /// Local.
    /// </summary>
    internal class DataExtents
    {
        internal double XMin, XMax, YMin, YMax, ZMin, ZMax;

        internal double CentreX, CentreY, CentreZ;

        /// <summary>
        /// With no items every axis is 0..1; a zero range is widened by ±0.5, because an axis
        /// needs min &lt; max.
        /// </summary>
        internal DataExtents(FeatureSets featureSets, Features features)
        {
            XMin = YMin = ZMin = double.MaxValue;
            XMax = YMax = ZMax = double.MinValue;
            foreach (FeatureSet set in featureSets.Items)
            {
                Add(set.Items);
            }
            Add(features.Items);
            if (XMin > XMax)
            {
                XMin = YMin = ZMin = 0.0;
                XMax = YMax = ZMax = 1.0;
            }
            Widen(ref XMin, ref XMax);
            Widen(ref YMin, ref YMax);
            Widen(ref ZMin, ref ZMax);
            CentreX = (XMin + XMax) * 0.5;
            CentreY = (YMin + YMax) * 0.5;
            CentreZ = (ZMin + ZMax) * 0.5;
        }

        private void Add(List<Feature> items)
        {
            foreach (Feature feature in items)
            {
                double xMin, yMin, zMin, xMax, yMax, zMax;
                feature.GetMinMaxXYZ(out xMin, out yMin, out zMin, out xMax, out yMax, out zMax);
                XMin = Math.Min(XMin, xMin);
                XMax = Math.Max(XMax, xMax);
                YMin = Math.Min(YMin, yMin);
                YMax = Math.Max(YMax, yMax);
                ZMin = Math.Min(ZMin, zMin);
                ZMax = Math.Max(ZMax, zMax);
            }
        }

        private static void Widen(ref double min, ref double max)
        {
            if (min >= max)
            {
                min -= 0.5;
                max += 0.5;
            }
        }

        /// <summary>
        /// The diagonal of the box.
        /// </summary>
        internal double Diagonal()
        {
            double dz = ZMax - ZMin;
            return Math.Sqrt(XRange() * XRange() + YRange() * YRange() + dz * dz);
        }

        /// <summary>
        /// The y range.
        /// </summary>
        internal double YRange()
        {
            return YMax - YMin;
        }

        /// <summary>
        /// The x range.
        /// </summary>
        internal double XRange()
        {
            return XMax - XMin;
        }

        /// <summary>
        /// The offset of a point from the centre, as the device takes it.
        /// </summary>
        internal Vector3 Local(double x, double y, double z)
        {
            return new Vector3((float)(x - CentreX), (float)(y - CentreY), (float)(z - CentreZ));
        }
    }
}
