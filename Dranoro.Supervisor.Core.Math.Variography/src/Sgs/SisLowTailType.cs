namespace Dranoro.Supervisor.Core.Math.Variography.Sgs;

/// <summary>
/// An enum for sequential indicator low tail types
/// </summary>
public enum SisLowTailType
{
    /// <summary>
    /// A Linear low tail type
    /// </summary>
    Linear = 1,

    /// <summary>
    /// A power law low tail type
    /// </summary>
    Power = 2,

    /// <summary>
    /// A table low tail type
    /// </summary>
    Table = 3
}
