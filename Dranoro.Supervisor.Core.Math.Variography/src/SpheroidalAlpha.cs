namespace Dranoro.Supervisor.Core.Math.Variography;

/// <summary>
/// Enum for spheroidal alpha values
/// </summary>
public enum SpheroidalAlpha
{
    /// <summary>
    /// 3 spheroidal alpha value
    /// </summary>
    Alpha3 = 0,

    /// <summary>
    /// 5 spheroidal alpha value
    /// </summary>
    Alpha5 = 1,

    /// <summary>
    /// 7 spheroidal alpha value
    /// </summary>
    Alpha7 = 2,

    /// <summary>
    /// 9 spheroidal alpha value
    /// </summary>
    Alpha9 = 3,
}
