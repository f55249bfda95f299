namespace Dranoro.Supervisor.Core.Math.Variography.LKNO;

/// <summary>
/// An enum of LKNO options
/// </summary>
public enum LKNOOption
{
    /// <summary>
    /// The Keff option
    /// </summary>
    Keff = 0x01,
    /// <summary>
    /// The SoR option
    /// </summary>
    SoR = 0x02,
    /// <summary>
    /// A combined Keff and SoR option
    /// </summary>
    KeffAndSoR = Keff|SoR,
    /// <summary>
    /// The sum of negative weights option
    /// </summary>
    SumNegativeWeights = 0x04,
    /// <summary>
    /// A combined sum of negatives and sor option
    /// </summary>
    SumNegAndSor = 0x05,
    /// <summary>
    /// A combined sum of negatives and Keff option
    /// </summary>
    SumNegAndKeff = 0x06,
    /// <summary>
    /// A combined option of sum of negative weights, Keff and SoR
    /// </summary>
    AllThreeOptions = SumNegativeWeights|Keff|SoR
}
