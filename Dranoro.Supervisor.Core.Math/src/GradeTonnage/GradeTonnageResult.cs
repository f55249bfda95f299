/*
 * Keeps running totals for one cut-off: block volume, block tonnes, and one tonnes-weighted grade
 * sum per grade position. The constructor builds one rolling sum processor for volume, one for
 * tonnes and one per grade. Add checks the grade array length, then feeds grade times tonnes to
 * each grade processor and the block's volume and tonnes to theirs. Volume, Tonnes and MeanGradeAt
 * read the sums on each call, so they reflect every block added so far. CutOff is only stored; no
 * block is tested against it here.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Processing;

namespace Dranoro.Supervisor.Core.Math.GradeTonnage
{
    /// <summary>
    /// Totals for one cut-off; grades are stored as tonnes-weighted sums so the mean is a
    /// tonnage-weighted average.
    /// </summary>
    public class GradeTonnageResult 
        : IGradeTonnageResult
    {
        public double CutOff { get; private set; }
        public double Volume { get { return _volumeAccumulator.Results.Get(DatumOpType.Sum, DatumType.Unweighted); } }
        public double Tonnes { get { return _tonnesAccumulator.Results.Get(DatumOpType.Sum, DatumType.Unweighted); } }
        /// <summary>
        /// Fixed at construction, since only CreateAccumulators fills this list.
        /// </summary>
        public int GradeCount { get { return _weightedGradeAccumulators.Count; } }

        public double MeanGradeAt(int position)
        {
            // The upper bound is exclusive: with 3 grades, valid positions are 0, 1 and 2.
            if (position < 0 || position >= _weightedGradeAccumulators.Count)
                throw new GradeTonnageReportException(String.Format("Grade tonnage result mean grade access error: Requested position ({0}) is not between 0 and {1}", position, _weightedGradeAccumulators.Count));
            // No blocks at this cut-off (or zero tonnes) gives a mean of 0 instead of a division
            // by zero.
            if (Tonnes == 0)
                return 0;
            // E.g. blocks of 10 t at 2.0 and 30 t at 4.0 give (20 + 120) / 40 = 3.5.
            return _weightedGradeAccumulators[position].Results.Get(DatumOpType.Sum, DatumType.Unweighted) / Tonnes;
        }

        List<IRollingDatumOpProcessor> _weightedGradeAccumulators;
        IRollingDatumOpProcessor _volumeAccumulator;
        IRollingDatumOpProcessor _tonnesAccumulator;

        public GradeTonnageResult(double cutOff, int gradeCount)
        {
            // Zero or negative counts are rejected before any accumulator exists.
            if (gradeCount < 1)
                throw new GradeTonnageReportException(string.Format("Error creating grade tonnage result: grade count ({0}) must be > 0", gradeCount));
            CutOff = cutOff;
            CreateAccumulators(gradeCount);
        }

        /// <summary>
        /// Every grade is weighted by the block's tonnes, not its volume.
        /// </summary>
        public void Add(double[] grades, BlockInfo block)
        {
            // A length mismatch throws before anything is accumulated, so a rejected block leaves
            // every total unchanged.
            if (grades.Length != _weightedGradeAccumulators.Count)
                throw new GradeTonnageReportException(string.Format("Grade tonange result error: grade count ({0}) not equal to expected count ({1})", grades.Length, _weightedGradeAccumulators.Count));
            AccumulateGrades(grades, block.Tonnes);
            AccumulateBlockInfo(block);
        }

        void CreateAccumulators(int gradeCount)
        {
            // Each processor tracks only the unweighted sum, the one value the properties read
            // back.
            var ops = new DatumOpSet { new DatumOpDefinition(DatumOpType.Sum, DatumType.Unweighted) };
            _volumeAccumulator = DatumOpProcessorFactory.CreateRolling(ops);
            _tonnesAccumulator = DatumOpProcessorFactory.CreateRolling(ops);
            _weightedGradeAccumulators = new List<IRollingDatumOpProcessor>();
            // Processor i holds the sum for grades[i], so position order must match the grade
            // arrays passed to Add.
            for (int index = 0; index < gradeCount; index++)
                _weightedGradeAccumulators.Add(DatumOpProcessorFactory.CreateRolling(ops));
        }

        void AccumulateGrades(double[] grades, double weight)
        {
            // For example, grades {2.0, 0.5} on a 10 t block add 20 and 5 to the two sums.
            for (int i = 0; i < _weightedGradeAccumulators.Count; i++)
                _weightedGradeAccumulators[i].Accumulate(new Datum(grades[i] * weight));            
        }

        void AccumulateBlockInfo(BlockInfo block)
        {
            _volumeAccumulator.Accumulate(new Datum(block.Volume));
            _tonnesAccumulator.Accumulate(new Datum(block.Tonnes));
        }

    }
}
