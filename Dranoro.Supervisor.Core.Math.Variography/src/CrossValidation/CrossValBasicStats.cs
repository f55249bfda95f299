/*
 * Holds three cross-validation counts (estimated points, samples, unestimated points) and compares
 * two instances.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
    public class CrossValBasicStats
    {
        public int NumberOfEstimatedPoints { get; set; }

        public int NumberOfSamples { get; set; }

        public int NumberOfUnestimatedPoints { get; set; }

        /// <summary>
        /// Returns false for null or another type. Every field is an integer, so every count must
        /// match exactly, whatever tolerance is passed.
        /// </summary>
        public bool EqualsWithTolerance(object obj, double withRealTolerance = 0.0)
        {
            var compare = obj as CrossValBasicStats;
            if (compare == null) { return false; }
            if (compare.NumberOfEstimatedPoints != NumberOfEstimatedPoints) { return false; }
            if (compare.NumberOfSamples != NumberOfSamples) { return false; }
            if (compare.NumberOfUnestimatedPoints != NumberOfUnestimatedPoints) { return false; }
            return true;
        }
    }
}
