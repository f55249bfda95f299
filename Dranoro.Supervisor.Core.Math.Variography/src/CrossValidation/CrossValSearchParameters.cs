using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation;

/// <summary>
/// Search parameters for crossvalidation
/// </summary>
public class CrossValSearchParameters : KnaSearchParams
{
    /// <summary>
    /// Flag whether to exclude points coming from the same drillhole
    /// </summary>
    public bool ExcludePointsFromSameDrillhole { get; private set; }

    /// <summary>
    /// Creates the kriging search parameters
    /// </summary>
    /// <param name="minSamples">The minimum number of samples</param>
    /// <param name="maxSamples">The maximum number of samples</param>
    /// <param name="maxSamplesPerDrillHole">The maximum number of samples per drill hole</param>
    /// <param name="searchRange1">The search range 1</param>
    /// <param name="searchRange2">The search range 2</param>
    /// <param name="searchRange3">The search range 3</param>
    /// <param name="searchAngle1">The search angle 1</param>
    /// <param name="searchAngle2">The search angle 2</param>
    /// <param name="searchAngle3">The search angle 3</param>
    /// <param name="excludePointsFromSameDrillhole">Flag whetehr to exlude points from the same drillhole</param>
    public CrossValSearchParameters(int minSamples, int maxSamples, int maxSamplesPerDrillHole, double searchRange1, double searchRange2, double searchRange3, double searchAngle1, double searchAngle2, double searchAngle3, bool excludePointsFromSameDrillhole)
      : base(minSamples, maxSamples, maxSamplesPerDrillHole, searchRange1, searchRange2, searchRange3, searchAngle1, searchAngle2, searchAngle3)
    {
        // This is the only value kept here. The sample counts, ranges and angles are all held by
        // the base class. It is set only in the constructor, so it stays fixed for the life of the
        // instance.
        ExcludePointsFromSameDrillhole = excludePointsFromSameDrillhole;
    }
}
