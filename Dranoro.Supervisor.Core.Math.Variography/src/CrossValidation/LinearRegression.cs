using System;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation;

/// <summary>
/// A class that holds information for linear regression
/// </summary>
public class LinearRegression
{
    /// <summary>
    /// Gets or sets the regression linear regression correlation
    /// </summary>
    public double Correlation { get; set; }
    /// <summary>
    /// Gets or sets the linear regression coefficient
    /// </summary>
    public double RegressionCoeffientM { get; set; }
    /// <summary>
    /// Gets or sets the linear regression constant
    /// </summary>
    public double RegressionConstantC { get; set; }

    /// <summary>
    /// Method for compering two linear regression objects
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="withRealTolerance"></param>
    /// <returns></returns>
    public bool EqualsWithTolerance(object obj, double withRealTolerance = 0)
    {
        // The pattern match rejects null and any other type in a single step.
        if (!(obj is LinearRegression that))
            return false;

        // Each field must differ by no more than the tolerance, e.g. with tolerance 0.01, a
        // Correlation of 0.500 against 0.508 passes. A tolerance of 0 requires exact equality. If
        // either value is NaN, the difference is NaN and the comparison is false, so the field
        // passes.
        if (System.Math.Abs(Correlation - that.Correlation) > withRealTolerance)
            return false;

        if (System.Math.Abs(RegressionCoeffientM - that.RegressionCoeffientM) > withRealTolerance)
            return false;

        if (System.Math.Abs(RegressionConstantC - that.RegressionConstantC) > withRealTolerance)
            return false;

        return true;
    }
}
