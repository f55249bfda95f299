/*
 * An exception type that can carry an optional message describing the failure.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Gslib
{
    public class GslibException : Exception
    {
        
        public GslibException() { }
        
        public GslibException(String details) : base(details) { }
    }
}
