using System;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO;

/// <summary>
/// An interface that is providing model block results
/// </summary>
public interface ILKNOLocalTopcutResult
{
    /// <summary>
    /// Gets the I,J,K block index
    /// </summary>
    int IJK { get; }

    /// <summary>
    /// Gets the block centroid
    /// </summary>
    Point3d Centroid { get; }

    /// <summary>
    /// Gets the block size
    /// </summary>
    Size3<double> Size { get; }

    /// <summary>
    /// Gets the block density
    /// </summary>
    double Den { get; }

    /// <summary>
    /// Gets the block variance
    /// </summary>
    double BlockVariance { get; }

    /// <summary>
    /// Gets the block kriging estimate
    /// </summary>
    double Estimate { get; }

    /// <summary>
    /// Gets the kriging variance
    /// </summary>
    double EstimateVariance { get; }

    /// <summary>
    /// Gets the number of informing samples
    /// </summary>
    int InformingSampleCount { get; }

    /// <summary>
    /// Gets the kriging slope
    /// </summary>
    double Slope { get; }

    /// <summary>
    /// Gets the kriging efficiency
    /// </summary>
    double KrigingEfficiency { get; }

    /// <summary>
    /// Gets the sum of negative weights
    /// </summary>
    double SumNegativeWeight { get; }

    /// <summary>
    /// Gests the search parameter set
    /// </summary>
    int SearchParmSet { get; }

    /// <summary>
    /// Gets the discretisation set
    /// </summary>
    int DiscretationSet { get; }

    /// <summary>
    /// Gets the keff accumulator
    /// </summary>
    double KeffAccum { get; }

    /// <summary>
    /// Gets the sum of regresion accumulator
    /// </summary>
    double SoRAccum { get; }

    /// <summary>
    /// Gets the improve negative weight accumulator
    /// </summary>
    double NegativeWeightImprovedAccum { get; }

    /// <summary>
    /// Gets the coefficient of variation
    /// </summary>
    double CV { get; }

    /// <summary>
    /// Gets the block top cut
    /// </summary>
    double? LocalMaxGrade { get; }
  }
