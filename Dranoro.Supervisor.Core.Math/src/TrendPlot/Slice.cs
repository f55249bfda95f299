/*
 * Trend plot reporting types: slice orientations, report kinds, and a Slice interface exposing a
 * centroid, a BoundingBox extent, the sample count, sum and mean, and volume and tonnes.
 */
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    /// <summary>
    /// Orientations that can be chosen for apply trend plot reporting
    /// </summary>
    public enum ReportOrientation
    {
        X,
        Y,
        Z,
        STRIKE,
        CROSS_STRIKE
    }

    /// <summary>
    /// Members take ordinal values 0 to 5 in declared order.
    /// </summary>
    public enum ReportType
    {
        NaiveMean,
        NaiveTopCutMean,
        DeclusteredMean,
        DeclusteredTopCutMean,
        SamplesCount,
        EstimateMean
    }

    public interface Slice
    {
        double Centroid { get; }
        BoundingBox Extents { get; }

        int Count { get; }
        double Sum { get; }
        double Mean { get; }

        double Volume { get; }
        double Tonnes { get; }
    }
}
