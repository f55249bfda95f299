using System;
using System.Collections.Generic;
using System.Numerics;

namespace PriviNia
{
    /// <summary>
    /// The box around every item of the graph, taken at the control's set-up: va..vb in x, vc..vd
    /// in y, e..f in z, and its centre (g, h, i). The camera keeps the eye relative to the centre,
    /// so vertices are handed to the device through Local.
    /// </summary>
    internal class DataExtents
    {
        internal double va, vb, vc, vd, e, f;

        internal double g, h, i;

        /// <summary>
        /// With no items every axis is 0..1; a zero range is widened by ±0.5, because an axis
        /// needs min &lt; max.
        /// </summary>
        internal DataExtents(FeatureSets featureSets, Features features)
        {
            va = vc = e = double.MaxValue;
            vb = vd = f = double.MinValue;
            foreach (FeatureSet set in featureSets.Items)
            {
                Add(set.Items);
            }
            Add(features.Items);
            if (va > vb)
            {
                va = vc = e = 0.0;
                vb = vd = f = 1.0;
            }
            Widen(ref va, ref vb);
            Widen(ref vc, ref vd);
            Widen(ref e, ref f);
            g = (va + vb) * 0.5;
            h = (vc + vd) * 0.5;
            i = (e + f) * 0.5;
        }

        private void Add(List<Feature> items)
        {
            foreach (Feature feature in items)
            {
                double xMin, yMin, zMin, xMax, yMax, zMax;
                feature.GetMinMaxXYZ(out xMin, out yMin, out zMin, out xMax, out yMax, out zMax);
                va = Math.Min(va, xMin);
                vb = Math.Max(vb, xMax);
                vc = Math.Min(vc, yMin);
                vd = Math.Max(vd, yMax);
                e = Math.Min(e, zMin);
                f = Math.Max(f, zMax);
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
        internal double b()
        {
            double dz = f - e;
            return Math.Sqrt(d() * d() + c() * c() + dz * dz);
        }

        /// <summary>
        /// The y range.
        /// </summary>
        internal double c()
        {
            return vd - vc;
        }

        /// <summary>
        /// The x range.
        /// </summary>
        internal double d()
        {
            return vb - va;
        }

        /// <summary>
        /// The offset of a point from the centre, as the device takes it.
        /// </summary>
        internal Vector3 Local(double x, double y, double z)
        {
            return new Vector3((float)(x - g), (float)(y - h), (float)(z - i));
        }
    }
}
