namespace Dranoro.Supervisor.Core.Math.Variography.Sgs;

/// <summary>
/// An enum for up tail types
/// </summary>
public enum UpTailType
{
    /// <summary>
    /// A linear up tail type
    /// </summary>
    Linear = 1,

    /// <summary>
    /// A power law up tail type
    /// </summary>
    Power = 2,

    /// <summary>
    /// A hyperbolic up tail type
    /// </summary>
    Hyperpolic = 4
}
