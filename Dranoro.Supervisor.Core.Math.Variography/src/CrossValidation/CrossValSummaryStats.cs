namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation;

/// <summary>A class for cross validation summary statistica.</summary>
public class CrossValSummaryStats
{
    /// <summary>Gets or sets the basic stats for cross validation.</summary>
    public CrossValBasicStats Basic { get; set; }

    /// <summary>Gets or sets the extra stats for cross validation.</summary>
    public CrossValExtraStats Extra { get; set; }

    /// <summary>True if the object has extra stats, false if not.</summary>
    public bool HasExtraStats => Extra!=null;

    /// <summary>Method for tolerant comparison.</summary>
    public bool EqualsWithTolerance(object obj, double withRealTolerance = 0)
    {
      var that = obj as CrossValSummaryStats;
      if(that == null)
        return false;

      // Null Basic on exactly one side means the objects differ. When both are null they count as
      // equal.
      if((Basic == null && that.Basic != null) || (Basic != null && that.Basic == null))
        return false;
      if((Extra == null && that.Extra != null) || (Extra != null && that.Extra == null))
        return false;

      // The Extra null check above already decides this result. The flag is compared for
      // consistency with HasExtraStats.
      if(HasExtraStats != that.HasExtraStats)
        return false;

      // Basic and Extra are compared with the caller's tolerance. An object where both are null
      // equals another where both are null.
      if(Basic != null && !Basic.EqualsWithTolerance(that.Basic, withRealTolerance))
        return false;

      if(Extra != null && !Extra.EqualsWithTolerance(that.Extra, withRealTolerance))
            return false;

        return true;
    }
  }
