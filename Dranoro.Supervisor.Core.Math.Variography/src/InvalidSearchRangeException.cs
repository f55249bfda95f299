/*
 * An ArgumentException subtype that SearchEllipseOrientationAdapter throws when a search range is
 * negative.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography
{
    public class InvalidSearchRangeException : ArgumentException
    {
        public InvalidSearchRangeException()
        {
        }
        public InvalidSearchRangeException(string msg)
            : base(msg)
        {
        }
    }
}
