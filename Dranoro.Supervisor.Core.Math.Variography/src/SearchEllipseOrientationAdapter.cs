// ReSharper disable CheckNamespace
using System;

using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography
// ReSharper restore CheckNamespace
{
    public static class SearchEllipseOrientationAdapter
    {
        /// <summary>
        /// Returns the ranges with the first two swapped, in Point3d constructor order (dir2, dir1,
        /// dir3); for example (10, 20, 5) gives (20, 10, 5).
        /// </summary>
        public static Point3d ToGSLIBOrientation(double dir1Range, double dir2Range, double dir3Range)
        {
            // Zero passes; only negative values throw, and the message lists all three values.
            if (dir1Range < 0 || dir2Range < 0 || dir3Range < 0)
            {
                throw new InvalidSearchRangeException(String.Format("Search range is invalid: ({0}, {1}, {2}) ", dir1Range,
                                                                    dir2Range,
                                                                    dir3Range));

            }
            return new Point3d(
                dir2Range,
                dir1Range,
                dir3Range);
        }
    }
}
