/*
 * Holds the parameters of one nested variogram or search structure. At construction it turns the
 * angles and ranges into coefficients for anisotropic distance. The ranges give two anisotropy
 * ratios, and GslibUtils.CreateRotationMatrix combines these with the angles into a 3x3 matrix.
 * The constructor then folds that matrix into the six quadratic-form coefficients exposed as
 * RotationMatrix, which GslibUtils.Sqdist reads. Every property is set only in the constructor.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Gslib
{
    public class GslibStructure
    {
        private Tuple<double, double, double, double, double, double> _rotationMatrix;
        public GslibStructureType Type { get; private set; }
        public double Sill { get; private set; }
        public double Angle1 { get; private set; }
        public double Angle2 { get; private set; }
        public double Angle3 { get; private set; }
        public double Range1 { get; private set; }
        public double Range2 { get; private set; }
        public double Range3 { get; private set; }
        public Tuple<double, double, double, double, double, double> RotationMatrix
        {
            get
            {
                return _rotationMatrix;
            }
        }
        public double Anisotropy1 { get; private set; }
        public double Anisotropy2 { get; private set; }

        public GslibStructure(GslibStructureType type, double sill, 
            double angle1, double angle2, double angle3,
            double range1, double range2, double range3)
        {
            Type = type;
            Sill = sill;
            Angle1 = angle1;
            Angle2 = angle2;
            Angle3 = angle3;
            Range1 = range1;
            Range2 = range2;
            Range3 = range3;
            // Both ratios are taken against Range1, floored at 1e-8 so that a zero range cannot
            // divide by zero; ranges 100, 50 and 10 give 0.5 and 0.1.
            Anisotropy1 = Range2 / (System.Math.Max(Range1, 1.0e-8));
            Anisotropy2 = Range3 / (System.Math.Max(Range1, 1.0e-8));

            double[,] rotMat = GslibUtils.CreateRotationMatrix(Angle1, Angle2, Angle3, Anisotropy1, Anisotropy2);

            // Column dot products of the matrix M give M transposed times M. The three plain sums
            // are its diagonal and the three doubled sums its off-diagonal terms, so |M h|²
            // becomes a six-term polynomial in dx, dy and dz.
            double rotMat1 = rotMat[0, 0] * rotMat[0, 0] + rotMat[1, 0] * rotMat[1, 0] + rotMat[2, 0] * rotMat[2, 0];
            double rotMat4 = rotMat[0, 1] * rotMat[0, 1] + rotMat[1, 1] * rotMat[1, 1] + rotMat[2, 1] * rotMat[2, 1];
            double rotMat6 = rotMat[0, 2] * rotMat[0, 2] + rotMat[1, 2] * rotMat[1, 2] + rotMat[2, 2] * rotMat[2, 2];
            double rotMat2 = rotMat[0, 0] * rotMat[0, 1] * 2.0 + rotMat[1, 0] * rotMat[1, 1] * 2.0 +
                             rotMat[2, 0] * rotMat[2, 1] * 2.0;
            double rotMat3 = rotMat[0, 0] * rotMat[0, 2] * 2.0 + rotMat[1, 0] * rotMat[1, 2] * 2.0 +
                             rotMat[2, 0] * rotMat[2, 2] * 2.0;
            double rotMat5 = rotMat[0, 1] * rotMat[0, 2] * 2.0 + rotMat[1, 1] * rotMat[1, 2] * 2.0 +
                             rotMat[2, 1] * rotMat[2, 2] * 2.0;

            // The tuple order is xx, yy, zz, xy, xz, yz, and Sqdist reads the items in exactly
            // this order.
            _rotationMatrix =
                new Tuple<double, double, double, double, double, double>(rotMat1, rotMat4, rotMat6, rotMat2, rotMat3, rotMat5);
        }
    }
}
