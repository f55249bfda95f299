/*
 * Thrown when a requested op result is absent or asked for under a mismatched datum type.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public class DatumOpNotFoundException : Exception
    {
        public DatumOpNotFoundException() { }
        public DatumOpNotFoundException(string details) : base(details) { }
    }
}
