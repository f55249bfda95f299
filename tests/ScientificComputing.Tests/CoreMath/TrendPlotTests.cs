/*
 * Checks the slicing reports behind trend plots. Samples or blocks are cut into slabs of a set
 * width along an axis or along a rotated direction. Each slab reports a count and a mean, and for
 * blocks also a volume and tonnes. A resliced report merges finished slabs into wider ones, and
 * the pre-calculated builder accepts slices whose extents it derives from a centre.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.TrendPlot;
using Dranoro.Supervisor.Core.Math.Utils;
using Xunit;

namespace ScientificComputing.Tests.CoreMath
{
    public class TrendPlotTests
    {
        /// <summary>
        /// Every point sits at y = z = 5 inside the 0–10 box, so only x decides which slab it falls
        /// in.
        /// </summary>
        static Point3d AtX(double x)
        {
            return new Point3d(x, 5, 5);
        }

        [Fact]
        public void AxisTrendPlots_SliceSamplesAndBlocksAlongX()
        {
            // Width 10 over x = 0–30 gives three slabs. Add refuses x = 35 and returns false. The
            // 20–30 slab receives no sample and reports a count and mean of 0.
            var naive = new NaiveMeanReportBuilder(ReportOrientation.X, 10, new BoundingBox(0, 30, 0, 10, 0, 10));
            Assert.True(naive.Add(AtX(5), 2));
            Assert.True(naive.Add(AtX(7), 4));
            Assert.True(naive.Add(AtX(15), 6));
            Assert.False(naive.Add(AtX(35), 8));
            var slices = naive.Report.Slices;
            // Slab 0–10 averages the values 2 and 4 to a mean of 3.
            Assert.Equal(new[] { 3.0, 6, 0 }, slices.Select(s => s.Mean));
            Assert.Equal(new[] { 2, 1, 0 }, slices.Select(s => s.Count));

            var declustered = new DeclusteredMeanReportBuilder(ReportOrientation.X, 10, new BoundingBox(0, 30, 0, 10, 0, 10));
            // The third argument weights each value: (2·1 + 4·3)/4 = 3.5.
            declustered.Add(AtX(5), 2, 1);
            declustered.Add(AtX(7), 4, 3);
            Assert.Equal(3.5, declustered.Report.Slices[0].Mean, 9);

            // The first block straddles x = 10; the second only touches slab 0-10 at its face.
            var estimate = new EstimateMeanReportBuilder(ReportOrientation.X, 10, new BoundingBox(0, 20, 0, 10, 0, 10));
            // Blocks are 10 wide, so the first block spans 5–15 and puts 500 of its 1000 units of
            // volume into each slab. Its fourth argument of 2 turns that 500 volume into 1000
            // tonnes.
            Assert.True(estimate.Add(AtX(10), new Point3d(10, 10, 10), 2, 2));
            Assert.True(estimate.Add(AtX(15), new Point3d(10, 10, 10), 4, 1));
            var low = estimate.Report.Slices[0];
            var high = estimate.Report.Slices[1];
            Assert.Equal(new[] { 1.0, 500, 1000, 2 }, new[] { low.Count, low.Volume, low.Tonnes, low.Mean });
            // The high slab holds 500 + 1000 volume and 1000 + 1000 tonnes. Its mean of (2·1000 +
            // 4·1000)/2000 = 3 is weighted by tonnes; weighting by volume would give 3.33 instead.
            Assert.Equal(new[] { 2.0, 1500, 2000, 3 }, new[] { high.Count, high.Volume, high.Tonnes, high.Mean });
        }

        [Fact]
        public void Reslicing_MergesSlabsWeightingMeansByCount()
        {
            // Slab 10–20 holds 2, slab 20–30 holds 4 and 6, slab 30–40 is empty, and slab 40–50
            // holds 8.
            var naive = new NaiveMeanReportBuilder(ReportOrientation.X, 10, new BoundingBox(10, 50, 0, 10, 0, 10));
            naive.Add(AtX(15), 2);
            naive.Add(AtX(25), 4);
            naive.Add(AtX(26), 6);
            naive.Add(AtX(45), 8);

            // Width 20 pairs the slabs. Slab 10–30 pools counts 1 and 2 with means 2 and 5 as (2·1
            // + 5·2)/3 = 4, centred at 20. Slab 30–50 joins the empty slab to the one holding 8.
            var slices = new ReslicedReportBuilder(naive.Report, 20).Report.Slices;

            Assert.Equal(2, slices.Count);
            Assert.Equal(new[] { 3.0, 4, 20, 10, 30 },
                new[] { slices[0].Count, slices[0].Mean, slices[0].Centroid, slices[0].Extents.MinX, slices[0].Extents.MaxX });
            Assert.Equal(new[] { 1.0, 8, 30, 50 },
                new[] { slices[1].Count, slices[1].Mean, slices[1].Extents.MinX, slices[1].Extents.MaxX });

            // A report with no slices has zero start, end and count.
            var empty = new NullSlicingReport();
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { empty.Start, empty.End, empty.Count });
        }

        [Fact]
        public void PreCalculatedReport_CutsSlabsInsideExtentsOnly()
        {
            var builder = new PreCalculatedReportBuilder
            {
                Orientation = ReportOrientation.X,
                Width = 10,
                Extents = new BoundingBox(0, 30, 0, 10, 0, 10)
            };

            // Slice extents are the centre ± half a width, so 15 gives x from 10 to 20, with y
            // taken from the box.
            var inside = builder.CalcSliceExtents(15);
            Assert.Equal(new[] { 10.0, 20, 0, 10 }, new[] { inside.MinX, inside.MaxX, inside.MinY, inside.MaxY });
            // A centre of 28 would span 23–33, which runs past MaxX 30, so it gets an all-zero
            // box. The builder's own extents stay at 0–30.
            var outside = builder.CalcSliceExtents(28);
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { outside.MinX, outside.MaxX, outside.RangeX });
            Assert.Equal(new[] { 0.0, 30 }, new[] { builder.Extents.MinX, builder.Extents.MaxX });

            builder.Add(new PreCalculatedSlice { Centroid = 15, Extents = inside, Count = 2, Mean = 3 });
            var report = builder.Report;
            Assert.Equal(1, report.Count);
            Assert.Equal(3, report.Slices[0].Mean);
            // End comes from the builder's extents, 30, not from the one slice's upper edge of 20.
            Assert.Equal(30, report.End);
        }

        [Fact]
        public void RotatedTrendPlot_SlicesAlongTheAngleWithWeightedMeans()
        {
            var points = new[] { 0.0, 10, 20, 30 }.Select(x => new Point3d(x, 0, 0)).ToList();
            var blocks = new RotTrendPlotIntermediateDataSet(
                points.Select((p, i) => new RotTrendPlotIntermediateData(p, new Point3d(0.5, 0.5, 0.5), i + 1, 1)).ToList());
            var samples = new RotTrendPlotIntermediateDataSet(
                points.Select((p, i) => new RotTrendPlotIntermediateData(p, new Datum(i + 1, 0.25))).ToList());

            // Each point carries one block and one sample, both with first value i + 1.
            var table = RotTrendPlotHelper.Calculator(samples, blocks, null, null,
                new RotTrendPlotParams(45, 10, new Point3d(1, 1, 1), true));

            // Rotated x is -x/sqrt(2); slabs of 10 step down from 0.354, so x = 0 and 10 share the first.
            var expected = new[,]
            {
                { 1, 2, 1.5, 0, 1.5, 0, 1.5, 2, 0.25, 0.25 },
                { 2, 1, 3, 0, 3, 0, 3, 1, 0.125, 0.125 },
                { 3, 1, 4, 0, 4, 0, 4, 1, 0.125, 0.125 },
            };
            // Four points fall into three slabs: the first row pools x = 0 and 10 to a mean of
            // 1.5, and the next rows hold 3 and 4 alone.
            Assert.Equal(3, table.GetLength(0));
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 10; col++)
                {
                    Assert.Equal(expected[row, col], table[row, col], 9);
                }
            }
        }

        [Fact]
        public void RotatedTrendPlot_RefusesNearAxisAnglesAndMissingModels()
        {
            // Angles of 2°, 178° and 270° are refused, while 45° is accepted below.
            Assert.Throws<ArgumentException>(() => new RotTrendPlotParams(2, 10, new Point3d(1, 1, 1), false));
            Assert.Throws<ArgumentException>(() => new RotTrendPlotParams(178, 10, new Point3d(1, 1, 1), false));
            Assert.Throws<ArgumentException>(() => new RotTrendPlotParams(270, 10, new Point3d(1, 1, 1), false));
            var samples = new RotTrendPlotIntermediateDataSet(new[] { new RotTrendPlotIntermediateData(new Point3d(), 1.0) });
            // Passing no block set makes the calculator throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => RotTrendPlotHelper.Calculator(samples, null, null, null,
                new RotTrendPlotParams(45, 10, new Point3d(1, 1, 1), false)));
        }
    }
}
