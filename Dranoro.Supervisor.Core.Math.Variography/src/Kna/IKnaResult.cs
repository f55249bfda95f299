using System;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna;

/// <summary>
/// An interface that holds KNA Results
/// </summary>
public interface IKnaResult
{
    /// <summary>
    /// Gets the block centroid
    /// </summary>
    Point3d Centroid { get;}

    /// <summary>
    /// Gets the block variance
    /// </summary>
    double BlockVariance { get;}

    /// <summary>
    /// Gets the block kriging estimate
    /// </summary>
    double Estimate { get; }

    /// <summary>
    /// Gets the kriging variance
    /// </summary>
    double EstimateVariance { get;}

    /// <summary>
    /// Gets the number of informing samples
    /// </summary>
    double InformingSampleCount { get; }

    /// <summary>
    /// Gets the kriging slope
    /// </summary>
    double Slope { get;}

    /// <summary>
    /// Gets the kriging efficiency
    /// </summary>
    double KrigingEfficiency { get; }

    /// <summary>
    /// Gets the lagrange multipler
    /// </summary>
    double LagrangeMultiplier { get; }

    /// <summary>
    /// Gets the number of negative weights
    /// </summary>
    double NegativeWeightCount { get; }

    /// <summary>
    /// Gets the sum of negative weights
    /// </summary>
    double NegativeWeightSum { get; }
}
