/*
 * Thrown when an op or datum's type does not match its collection's type.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public class DatumTypeNotSupportedException : Exception
    {
        public DatumTypeNotSupportedException() { }
        public DatumTypeNotSupportedException(string details) : base(details) { }
    }
}
