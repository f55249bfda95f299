namespace Dranoro.Supervisor.Core.Math.Variography.Sgs;

/// <summary>
/// An enum for sequential indicator middle tail types
/// </summary>
public enum SisMiddleType
{
    /// <summary>
    /// A linear middle tail type
    /// </summary>
    Linear = 1,

    /// <summary>
    /// A power law middle tail type
    /// </summary>
    Power = 2,

    /// <summary>
    /// A table middle tail type
    /// </summary>
    Table = 3
}
