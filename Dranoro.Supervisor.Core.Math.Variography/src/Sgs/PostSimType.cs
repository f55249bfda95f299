namespace Dranoro.Supervisor.Core.Math.Variography.Sgs;

/// <summary>
/// An enum for post processing options
/// </summary>
public enum PostSimType
{
    /// <summary>
    /// Output Etype option
    /// </summary>
    Etype = 0,

    /// <summary>
    /// Output Probablity greater than cut-off option
    /// </summary>
    ProbAboveCutoff = 1,

    /// <summary>
    /// Output Z percentile option
    /// </summary>
    ZPercentile = 2,

    /// <summary>
    /// Output symetric interval probability option
    /// </summary>
    SymmetricInterval = 3,

    /// <summary>
    /// Output conditional variance option
    /// </summary>
    ConditionalVar = 4
}
