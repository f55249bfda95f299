using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Xunit;

namespace ScientificComputing.Tests.Sgs
{
    /// <summary>
    /// The post-simulation, PPMT and GPCA classes keep their state in static fields, so the Sgs
    /// tests run one at a time.
    /// </summary>
    [CollectionDefinition("Sgs", DisableParallelization = true)]
    public class SgsCollection
    {
    }

    /// <summary>
    /// A temporary folder per test. The base path handed to the jobs lies one level below it, so
    /// that whatever the jobs write beside it is removed too.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        readonly string _root = Path.Combine(Path.GetTempPath(), "sgs-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Dir = Path.Combine(_root, "b");
            Directory.CreateDirectory(Dir);
        }

        protected string Dir { get; }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }
    }

    /// <summary>
    /// The grid and the caller's part of one SGS run: 20 x 20 x 1 nodes of 5 x 5 x 10,
    /// 41 samples in domain "1" (the last, 7.0, on the node centre (12.5, 12.5, 5)), 4 realisations.
    /// </summary>
    internal static class SgsRun
    {
        internal const int Numsim = 4;

        internal static readonly SimReblockParams Reblock = new SimReblockParams(new Size3<double>(10, 10, 10));

        internal static List<SgsDatum> Samples()
        {
            var rnd = new Random(7);
            var samples = Enumerable.Range(0, 40)
                .Select(i => new SgsDatum("H" + i, rnd.NextDouble() * 100, rnd.NextDouble() * 100, 5, System.Math.Exp(0.5 * GslibUtils.Gauinv(rnd.NextDouble())), "1"))
                .ToList();
            samples.Add(new SgsDatum("H40", 12.5, 12.5, 5, 7.0, "1"));
            return samples;
        }

        internal static GslibVariogram Variogram()
        {
            var vario = new GslibVariogram { Nugget = 0.1 };
            vario.Add(new GslibStructure(GslibStructureType.Spherical, 0.9, 0, 0, 0, 40, 40, 10));
            return vario;
        }

        internal static ModelParams Model(string dir, int ktype = 0, IEnumerable<SgsDatum> samples = null)
        {
            var mp = new ModelParams(Numsim, 69069, ktype, new Point3d(0, 0, 0), new Point3d(100, 100, 10), new Size3<double>(5, 5, 10),
                new Size3<int>(1, 1, 1), 1000, samples ?? Samples(), 0, null);
            mp.BasePath = dir;
            return mp;
        }

        /// <summary>
        /// The grid set-up that comes before simulating: the domain's nodes, sorted by IJK, with their
        /// centres, stored as IJK and XYZ files.
        /// </summary>
        internal static double[] SetGrid(dynamic model, ModelParams mp, string d)
        {
            double[] irock = model.CopyDomainGrid(mp, d);
            var xc = new double[irock.Length];
            var yc = new double[irock.Length];
            var zc = new double[irock.Length];
            for (var i = 0; i < irock.Length; i++)
            {
                model.CellCentre((int)irock[i], out xc[i], out yc[i], out zc[i]);
            }
            model.irockKJI = irock;
            model.Xc = xc;
            model.Yc = yc;
            model.Zc = zc;
            model.BinaryStoreIJK(irock, d);
            model.BinaryStoreXYZ(irock, d);
            return irock;
        }

        /// <summary>
        /// One SGS run over every domain, then the merge; returns the model parameters.
        /// </summary>
        internal static ModelParams Run(string dir, int sstrat = 0, int ktype = 0)
        {
            var mp = Model(dir, ktype);
            var model = new SgsModelHelper(mp);
            foreach (var d in mp.DomainName)
            {
                SetGrid(model, mp, d);
                var ds = mp.Sample.Where(s => s.Domain == d).ToList();
                var data = new Data(ds);
                var trans = new SgsGaussianTransform(new SgsTransformParams(LowTailType.Linear, 1, 0, UpTailType.Linear, 1, 10), ds);
                trans.GaussianTransformSample(ref data.vr);
                var search = new SgsSearchHelper(Search(sstrat), model);
                search.Setsupr(0, ref data.x, ref data.y, ref data.z, ref data.vr);
                search.Picksup();
                search.Ctable(model, Variogram());
                model.DataIndex(data, model);
                var krige = new SgsKrigingHelper(model, search, Variogram());
                using (model.MeanVarianceWriter = new StreamWriter(Path.Combine(dir, "meanvariance.csv")))
                {
                    for (var isim = 0; isim < mp.Numsim; isim++)
                    {
                        SgsCalculator.Sgsim(isim, data, model, search, krige, trans, d);
                    }
                }
            }
            Assert.True(SgsValidation.SisValidationHelper(mp));
            return mp;
        }

        internal static SgsSearchParams Search(int sstrat)
        {
            return new SgsSearchParams(1, 16, 12, 1.0, 50, 50, 10, 0, 0, 0, 0, 0, 0, sstrat);
        }

        internal static SisSearchParams SisSearch()
        {
            return new SisSearchParams(1, 16, 12, 1.0, 50, 50, 10, 0, 0, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Kriges the node (12.5, 2.5, 5), IJK (2, 0, 0), from one datum of value 1.5 at (2.5, 2.5, 5),
        /// 10 m away; the SIS helper takes the threshold index first.
        /// </summary>
        internal static dynamic KrigeOneDatum(dynamic krige, int? icut = null)
        {
            int[] ixyz = { 2, 0, 0 };
            double[] x = { 2.5 }, y = { 2.5 }, z = { 5.0 }, vr = { 1.5 }, centre = { 12.5, 2.5, 5.0 }, datclose = { 0.0 };
            return icut.HasValue
                ? krige.KrigeKSOLSIM(icut.Value, ixyz, x, y, z, vr, centre, datclose, 1, null, null, null, null, null)
                : krige.KrigeKSOLSIM(ixyz, x, y, z, vr, centre, datclose, 1, null, null, null, null, null);
        }

        /// <summary>
        /// The sorted realisations of each block, read back one realisation at a time.
        /// </summary>
        internal static double[][] SortedBlockValues(Func<int, SimReblockParams, IEnumerable<ReblockResult>> reblockSim)
        {
            var sims = Enumerable.Range(0, Numsim).Select(k => reblockSim(k, Reblock).ToList()).ToList();
            return Enumerable.Range(0, sims[0].Count).Select(b => sims.Select(s => s[b].Ave).OrderBy(v => v).ToArray()).ToArray();
        }

        /// <summary>
        /// Dig line with cutoff 3, risk aversion 1 and no resource preservation: a unit with a mean
        /// above the cutoff larger than the one below has the threshold (3 - below) / (above - below)
        /// and is dug when its probability above the cutoff exceeds it.
        /// </summary>
        internal static void AssertDigLine(Dictionary<string, string[]> columns, int rows)
        {
            Assert.Equal(SgsPostSimCalculator.DigLineColumnNames, columns.Keys);
            Assert.Equal(rows, columns["InDigLine"].Length);
            Func<string, int, double> at = (name, i) => double.Parse(columns[name][i]);
            var checkedRows = 0;
            for (var i = 0; i < rows; i++)
            {
                if (!(at("AboveMean", i) > at("BelowMean", i)))
                {
                    continue;
                }
                var threshold = (3 - at("BelowMean", i)) / (at("AboveMean", i) - at("BelowMean", i));
                Assert.Equal(threshold, at("ThresholdProb", i), 6);
                Assert.Equal(at("AboveMeanProb", i) > at("ThresholdProb", i) ? "1" : "0", columns["InDigLine"][i]);
                checkedRows++;
            }
            Assert.True(checkedRows > 0);
        }

        /// <summary>
        /// With 4 realisations (plotting positions .125, .375, .625, .875) and v the sorted values of
        /// a block: P20 = 0.7 v[0] + 0.3 v[1], between the first two positions; P87.5, on the last
        /// position, is v[3]; the 60 % interval runs from 0.7 v[0] + 0.3 v[1] to
        /// 0.3 v[2] + 0.7 v[3], and the 75 % interval ends on the last position, at v[3].
        /// </summary>
        internal static void AssertPercentiles(double[][] values, Func<double, IEnumerable<ZPercentileResult>> percentile, Func<double, IEnumerable<ZIntervalResult>> interval)
        {
            var p20 = percentile(20).ToList();
            var p875 = percentile(87.5).ToList();
            var z60 = interval(60).ToList();
            var z75 = interval(75).ToList();
            Assert.Equal(values.Length, p20.Count);
            for (var b = 0; b < values.Length; b++)
            {
                var v = values[b];
                Assert.Equal(0.7 * v[0] + 0.3 * v[1], p20[b].Zvalue, 5);
                Assert.Equal(v[3], p875[b].Zvalue, 5);
                Assert.Equal(0.7 * v[0] + 0.3 * v[1], z60[b].Zlower, 5);
                Assert.Equal(0.3 * v[2] + 0.7 * v[3], z60[b].Zupper, 5);
                Assert.Equal(v[3], z75[b].Zupper, 5);
            }
        }
    }
}
