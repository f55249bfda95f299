using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation;

/// <summary>A class that holds colection of CrossValResult objects</summary>
public class CrossValResults
{
    private readonly List<CrossValResult> _crossValResults = new List<CrossValResult>();

    /// <summary>Bool, shows whether results has summary stats or not</summary>
    public bool HasSummaryStatistics => SummaryStats != null;

    /// <summary>IEnumerable of CrossValResult</summary>
    public IEnumerable<CrossValResult> Results => _crossValResults;

    /// <summary>CrossValSummaryStats object</summary>
    public CrossValSummaryStats SummaryStats { get; internal set; }

    /// <summary>Adds result to results collection</summary>
    /// <param name="result">CrossValResult to be added</param>
    public void AddResult(CrossValResult result)
    {
      _crossValResults.Add(result);
    }

    /// <summary>Creates CrossValResult</summary>
    /// <returns>CrossValResult object</returns>
    public CrossValResult CreateCrossValResult()
    {
      return new CrossValResult();
    }

    /// <summary>Tests objects for equality with tolerance</summary>
    /// <param name="obj">Object to compare with</param>
    /// <param name="withRealTolerance">Double tolerance</param>
    /// <returns>True if they are equal, else false</returns>
    public bool EqualsWithTolerance(object obj, double withRealTolerance = 0)
    {
      // Any argument that is null or not a CrossValResults compares unequal.
      var that = obj as CrossValResults;
      if(that == null)
        return false;

      // Rejects the case where only the other side carries summary stats. The reverse case is
      // caught by the null checks below.
      if(that.HasSummaryStatistics && !HasSummaryStatistics)
        return false;

      if((that.Results == null && Results != null) || (that.Results != null && Results == null))
        return false;
      if((that.SummaryStats == null && SummaryStats != null) || (that.SummaryStats != null && SummaryStats == null))
        return false;

      // The same tolerance is passed down, so summary stats and every result are held to one
      // bound.
      if(SummaryStats != null && !SummaryStats.EqualsWithTolerance(that.SummaryStats, withRealTolerance))
        return false;

      if(Results != null && that.Results != null)
      {
        // Results are compared by position, not by Number, so both sides must be in the same order
        // (see SortRecords) to compare equal.
        var thatResults = that.Results.GetEnumerator();

        foreach(var thisResult in Results)
        {
          // The other side ran out first, so it has fewer results.
          if(!thatResults.MoveNext())
            return false;
          if(!thisResult.EqualsWithTolerance(thatResults.Current, withRealTolerance))
            return false;
        }
        // Any result left over on the other side means the counts differ.
        if(thatResults.MoveNext())
          return false;
      }

      return true;
    }

    internal void SortRecords()
    {
      // Orders results by ascending Number. List.Sort is not stable, so results sharing a Number
      // may end up in any order.
      _crossValResults.Sort(new CrossValResultSortComparer());
    }

    private class CrossValResultSortComparer : IComparer<CrossValResult>
    {
      public int Compare(CrossValResult x, CrossValResult y)
      {
        // A null result sorts before any non-null one, and two nulls compare equal.
        if(x == null && y == null)
          return 0;
        if(x != null && y == null)
          return 1;
        if(x == null && y != null)
          return -1;

        return x.Number - y.Number;
      }
    }
  }
