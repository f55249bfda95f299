namespace Dranoro.Supervisor.Core.Math.Variography.Sgs;

/// <summary>
/// An enum of low tail types
/// </summary>
public enum LowTailType
{
    /// <summary>
    /// A linear low tail type
    /// </summary>
    Linear = 1,

    /// <summary>
    /// A power law low tail type
    /// </summary>
    Power = 2
}
