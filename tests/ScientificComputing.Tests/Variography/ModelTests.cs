/*
 * Checks the numeric building blocks beneath the kriging code against values that can be worked by
 * hand. These are spherical covariance with and without rotation, block variance, a drillhole
 * layout, the spheroidal model, the search-ellipse adapter and model-range validation. The GSLIB
 * routines for solving, sorting, indexing and normal probabilities are checked too. Covariances go
 * through a helper that also confirms the maximum covariance equals the sill of 1.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using Dranoro.Supervisor.Core.Math.Variography.LKNO;
using Xunit;

namespace ScientificComputing.Tests.Variography
{
    public class ModelTests
    {
        /// <summary>
        /// Measures the covariance from the origin to (x, y, z) and checks cmax against the single
        /// structure's sill of 1 each time.
        /// </summary>
        static double Covariance(GslibVariogram variogram, double x, double y, double z)
        {
            GslibUtils.PointCovariance(variogram, new[] { 0.0, 0, 0 }, new[] { x, y, z }, out var cmax, out var cova);
            Assert.Equal(1, cmax, 9);
            return cova;
        }

        [Fact]
        public void Variogram_GivesSphericalCovarianceAlongItsAxes()
        {
            var variogram = KrigingTests.Spherical(10);
            // Half the range gives 0.3125 on the isotropic model.
            Assert.Equal(0.3125, Covariance(variogram, 5, 0, 0), 9);

            var rotated = new GslibVariogram();
            // Azimuth 90 with ranges 20, 10 and 10 puts the 20 m range along x and the 10 m range
            // along y. The equal covariances at half of each range show this.
            rotated.Add(new GslibStructure(GslibStructureType.Spherical, 1, 90, 0, 0, 20, 10, 10));
            Assert.Equal(0.3125, Covariance(rotated, 10, 0, 0), 9);
            Assert.Equal(0.3125, Covariance(rotated, 0, 5, 0), 9);

            // Spherical(10) already holds one structure, so this loop brings it to four, and the
            // next Add is rejected.
            for (var i = 0; i < 3; i++)
            {
                variogram.Add(new GslibStructure(GslibStructureType.Spherical, 1, 0, 0, 0, 10, 10, 10));
            }
            Assert.Throws<ArgumentException>(() => variogram.Add(new GslibStructure(GslibStructureType.Spherical, 1, 0, 0, 0, 10, 10, 10)));
        }

        [Fact]
        public void BlockVariance_AveragesCovarianceOverTheDiscretisation()
        {
            var block = new BlockHelper(new KnaBlockParams(new Point3d(0, 0, 0), new Size3<int>(2, 1, 1), new Size3<double>(10, 10, 10)), false);
            // The result is the mean over four point pairs, two at C(0) = 1 and two at C(5) =
            // 0.3125. That fits two discretisation points 5 apart, and both block helpers must
            // agree.
            Assert.Equal(0.65625, block.Bloc_Var(KrigingTests.Spherical(10)), 9);

            var lknoBlock = new LKNOBlockHelper(new LKNOBlockParams(new Point3d(0, 0, 0), new Size3<int>(1, 1, 1), new Size3<int>(2, 1, 1), new Size3<double>(10, 10, 10)));
            Assert.Equal(0.65625, lknoBlock.BlocVar(KrigingTests.Spherical(10)), 9);
        }

        [Fact]
        public void DrillholeGrid_SpacesHolesAndSamples()
        {
            // The expected points are four holes at the corners of a 10 by 10 square, with x
            // varying first, each sampled at z = 0 and z = 5.
            var points = DrillHoleGridGenerator.GenerateDrillholes(90, -90, 10, 10, 10, 10, 10, 5);

            var expected = new[] { 0, 0, 0, 0, 0, 5, 10, 0, 0, 10, 0, 5, 0, 10, 0, 0, 10, 5, 10, 10, 0, 10, 10, 5 };
            Assert.Equal(expected.Select(v => (double)v), points.SelectMany(p => new[] { p.X, p.Y, p.Z }).Select(v => Math.Round(v, 9)));
            // A zero fourth argument yields no points at all.
            Assert.Empty(DrillHoleGridGenerator.GenerateDrillholes(90, -90, 10, 0, 10, 10, 10, 5));
        }

        [Fact]
        public void Spheroidal_RisesFromTheNuggetToTheSill()
        {
            var model = new SpheroidalModelCalculator { Nugget = 0.1, Sill = 1.1, Range = 100, Alpha = SpheroidalAlpha.Alpha9 };

            Assert.Equal(0.1, model.CalcGamma(0), 6);
            // At lag 10 the expected value is the nugget plus 0.1·9/(2√10) ≈ 0.1423. A very large
            // lag reaches the full sill of 1.1.
            Assert.Equal(0.1 + 0.1 * 9 / (2 * Math.Sqrt(10)), model.CalcGamma(10), 6);
            Assert.Equal(1.1, model.CalcGamma(1e6), 6);
        }

        [Fact]
        public void SearchRanges_ComeInGslibOrderAndMustNotBeNegative()
        {
            var p = SearchEllipseOrientationAdapter.ToGSLIBOrientation(10, 20, 30);

            // The first two ranges swap places and the third stays, so (10, 20, 30) becomes (20,
            // 10, 30).
            Assert.Equal(new[] { 20.0, 10, 30 }, new[] { p.X, p.Y, p.Z });
            Assert.Throws<InvalidSearchRangeException>(() => SearchEllipseOrientationAdapter.ToGSLIBOrientation(-1, 1, 1));
        }

        [Fact]
        public void ModelRanges_MustRiseAndAgreeInCount()
        {
            var range = new ModelRange(5, 5, 8);

            // Ranges that never decrease are valid. The last one is the total range, and the
            // number of ranges is the structure count.
            Assert.True(range.Valid);
            Assert.Equal(8, range.TotalRange);
            Assert.Equal(3, range.StructureCount);
            // A drop from 5 to 4 makes a range invalid. A set whose members have 2, 2 and 1
            // structures is also invalid.
            Assert.False(new ModelRange(5, 4).Valid);
            Assert.False(new ModelRangeSet(new ModelRange(1, 2), new ModelRange(1, 2), new ModelRange(1)).Valid);
        }

        [Fact]
        public void GslibNumerics_SolveSortLocateAndInvert()
        {
            // For [[4,1],[1,3]]·x = [1,2] the determinant is 11, so x = (3 − 2)/11 = 1/11 and (8 −
            // 1)/11 = 7/11, with ising 0.
            KnaGslibHelper.Ktsol(2, new[] { 4.0, 1, 1, 3 }, new[] { 1.0, 2 }, out var x, out var ising);
            Assert.Equal(0, ising);
            Assert.Equal(1 / 11.0, x[0], 9);
            Assert.Equal(7 / 11.0, x[1], 9);
            // Two equal rows make the matrix singular, which is reported as ising = −1.
            KnaGslibHelper.Ktsol(2, new[] { 1.0, 1, 1, 1 }, new[] { 1.0, 2 }, out x, out ising);
            Assert.Equal(-1, ising);

            var a = new[] { 3.0, 1, 2 };
            var b = new[] { 30.0, 10, 20 };
            // Sorts a ascending over indices 0 to 2 and permutes b the same way. The Dummy fields
            // fill the remaining companion-array parameters.
            KnaGslibHelper.Dsortem(0, 2, ref a, 1, ref b, ref Dummy.dum_c, ref Dummy.dum_d, ref Dummy.dum_e, ref Dummy.dum_f, ref Dummy.dum_g, ref Dummy.dum_h);
            Assert.Equal(new[] { 1.0, 2, 3 }, a);
            Assert.Equal(new[] { 10.0, 20, 30 }, b);

            Assert.Equal(3, KnaGslibHelper.Getindx(10, 0, 10, 27));
            // Gauinv is the standard normal quantile and Gcum its cumulative probability, so 0.975
            // and 1.96 map to each other.
            Assert.Equal(1.95996, GslibUtils.Gauinv(0.975), 4);
            Assert.Equal(0.975002, GslibUtils.Gcum(1.96), 6);
            // 1.5 lies between entries 1 and 2, so the lower bracket index 1 is returned.
            Assert.Equal(1, GslibUtils.Locate(new[] { 0.0, 1, 2, 3 }, 4, 0, 3, 1.5));
        }
    }
}
