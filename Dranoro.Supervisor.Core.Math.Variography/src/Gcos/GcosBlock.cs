/*
 * Models a selective mining block as a grid of discretisation points and computes its average
 * internal covariance from a variogram. The constructor clamps the point count on each axis to
 * 1..10 and lays out the point offsets once. CalcVariance then reads those stored offsets on every
 * call.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    /// <summary>
    /// Point offsets are kept in three parallel arrays of InX * InY * InZ entries.
    /// </summary>
    class GcosBlock
    {
        private readonly Size3<double> _size;
        private readonly Size3<int> _discretisation;
        /// <summary>
        /// Entries are indexed as (ix * InY + iy) * InZ + iz, with z varying fastest.
        /// </summary>
        private double[] _xDiscLocations;
        private double[] _yDiscLocations;
        private double[] _zDiscLocations;

        /// <summary>
        /// Counts outside 1..10 are clamped, not rejected, so 0 becomes 1 and 12 becomes 10; that
        /// allows at most 1000 points and so 1,000,000 covariance pairs per call.
        /// </summary>
        public const int MinDiscretisationPointsInX = 1;
        public const int MinDiscretisationPointsInY = 1;
        public const int MinDiscretisationPointsInZ = 1;
        public const int MaxDiscretisationPointsInX = 10;
        public const int MaxDiscretisationPointsInY = 10;
        public const int MaxDiscretisationPointsInZ = 10;
        public Size3<double> Size { get { return _size; } }
        public Size3<int> Discretisation { get { return _discretisation; } }

        // Constructor
        public GcosBlock(double xSize, double ySize, double zSize, int xDisc, int yDisc, int zDisc)
        {
            _size = new Size3<double>(xSize, ySize, zSize);
            _discretisation = new Size3<int>(
                xDisc.Clamp(MinDiscretisationPointsInX, MaxDiscretisationPointsInX),
                yDisc.Clamp(MinDiscretisationPointsInY, MaxDiscretisationPointsInY),
                zDisc.Clamp(MinDiscretisationPointsInZ, MaxDiscretisationPointsInZ));
            // Must run after _discretisation is set, because the array sizes and spacing come from
            // it.
            PrepareDiscretisationPartitions();
        }

        /// <summary>
        /// Returns the mean scov over every ordered pair of discretisation points.
        /// </summary>
        public double CalcVariance(GslibVariogram vario)
        {
            int numPoints = _discretisation.InX * _discretisation.InY * _discretisation.InZ;
            // A single point needs no averaging, so the variogram's total sill is returned without
            // calling PointCovariance.
            if (numPoints == 1)
            {
                return vario.TotalSill;
            }

            double nugget = vario.Nugget;
            double cov, scov;
            double variance = 0.0d;

            double[] disci = new double[3];
            double[] discj = new double[3];

            for (int i = 0; i < numPoints; i++)
            {
                disci[0] = _xDiscLocations[i];
                disci[1] = _yDiscLocations[i];
                disci[2] = _zDiscLocations[i];
                for (int j = 0; j < numPoints; j++)
                {
                    discj[0] = _xDiscLocations[j];
                    discj[1] = _yDiscLocations[j];
                    discj[2] = _zDiscLocations[j];
                    // Only the scov output is summed; for a point paired with itself the nugget is
                    // taken off first.
                    GslibUtils.PointCovariance(vario, disci, discj, out cov, out scov);
                    if (i == j)
                    {
                        scov -= nugget;
                    }
                    variance += scov;
                }
            }
            // Divides by the number of ordered pairs; with 2 x 2 x 1 points that is 4 * 4 = 16
            // pairs.
            variance /= Convert.ToDouble(numPoints * numPoints);
            return variance;
        }

        private void PrepareDiscretisationPartitions()
        {
            int numBlocks = _discretisation.InX * _discretisation.InY * _discretisation.InZ;
            _xDiscLocations = new double[numBlocks];
            _yDiscLocations = new double[numBlocks];
            _zDiscLocations = new double[numBlocks];

            // Spacing is block size over point count; clamping already keeps the count at least 1,
            // so Max never changes the divisor here.
            double dx = _size.InX / System.Math.Max(Convert.ToDouble(_discretisation.InX), 1.0d);
            double dy = _size.InY / System.Math.Max(Convert.ToDouble(_discretisation.InY), 1.0d);
            double dz = _size.InZ / System.Math.Max(Convert.ToDouble(_discretisation.InZ), 1.0d);

            // n starts at -1 and is incremented before each write, so it runs from 0 to numBlocks
            // - 1.
            int n = -1;
            double xU = -0.5 * (_size.InX + _discretisation.InX);
            for (int ix = 0; ix < _discretisation.InX; ix++)
            {
                xU = xU + dx;
                double yU = -0.5 * (_size.InY + _discretisation.InY);
                for (int iy = 0; iy < _discretisation.InY; iy++)
                {
                    yU = yU + dy;
                    double zU = -0.5 * (_size.InX + _discretisation.InZ);
                    for (int iz = 0; iz < _discretisation.InZ; iz++)
                    {
                        zU = zU + dz;
                        n++;
                        _xDiscLocations[n] = xU + 0.5 * _size.InX;
                        _yDiscLocations[n] = yU + 0.5 * _size.InY;
                        _zDiscLocations[n] = zU + 0.5 * _size.InZ;
                    }
                }
            }
        }
    }
}
