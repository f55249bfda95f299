/*
 * Holds a standard error with lower and upper bounds, and compares two instances field by field
 * within one shared tolerance.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
	using System;

	[Obsolete("This class is not currently used by Cross Validation")]
	public class ConfidenceInterval 
	{
		public double StandardError
		{
			get;
			set;
		}

		public double Lower
		{
			get;
			set;
		}

		public double Upper
		{
			get;
			set;
		}

	    /// <summary>
	    /// Returns false for null or another type. Each field may differ by at most
	    /// withRealTolerance, inclusive, so the default 0.0 demands exact equality.
	    /// </summary>
	    public bool EqualsWithTolerance(object obj, double withRealTolerance = 0.0)
	    {
		    var compare = obj as ConfidenceInterval;
		    if (compare == null) { return false; }
		    if (Math.Abs(StandardError - compare.StandardError) > withRealTolerance) { return false; }
		    if (Math.Abs(Lower - compare.Lower) > withRealTolerance) { return false; }
		    if (Math.Abs(Upper - compare.Upper) > withRealTolerance) { return false; }
		    return true;
	    }
	}
}
