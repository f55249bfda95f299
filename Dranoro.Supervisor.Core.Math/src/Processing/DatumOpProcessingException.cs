/*
 * Thrown for a null datum, mixed rolling support, or an op that cannot roll.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public class DatumOpProcessingException : Exception
    {
        public DatumOpProcessingException() { }
        public DatumOpProcessingException(string details) : base(details) { }
    }
}
