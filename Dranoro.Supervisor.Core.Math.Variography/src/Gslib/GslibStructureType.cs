using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Gslib;

/// <summary>
/// An enum that holds structure types from gslib
/// </summary>
public enum GslibStructureType
{
    /// <summary>
    /// A spherical structure type
    /// </summary>
    Spherical = 1,

    /// <summary>
    /// An exponential structure type
    /// </summary>
    Exponential = 2,

    /// <summary>
    /// A gaussian structure type
    /// </summary>
    Gaussian = 3,

    /// <summary>
    /// A powerlaw type
    /// </summary>
    PowerLaw = 4,

    /// <summary>
    /// A cosine hole effect type
    /// </summary>
    CosineHoleEffect = 5
}
