namespace Dranoro.Supervisor.Core.Math.Variography.Sgs;

/// <summary>
/// An enum for sequential indicator up tail types
/// </summary>
public enum SisUpTailType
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
    /// A hyperbolic up tail type,
    /// </summary>
    Hyperpolic = 4,

    /// <summary>
    /// A table up tail type
    /// </summary>
    Table = 3
}
