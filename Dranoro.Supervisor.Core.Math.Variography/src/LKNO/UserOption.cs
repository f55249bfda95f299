namespace Dranoro.Supervisor.Core.Math.Variography.LKNO;

/// <summary>
/// An enum of user options
/// </summary>
public enum UserOption
{
    /// <summary>
    /// A No Topcut option
    /// </summary>
    NoTopcut = 1,

    /// <summary>
    /// A GlobalTopCut option
    /// </summary>
    GlobalTopCut = 2,

    /// <summary>
    /// A LocalTopCut option
    /// </summary>
    LocalTopCut = 3,
}
