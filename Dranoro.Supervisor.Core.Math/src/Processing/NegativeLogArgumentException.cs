/*
 * Exception type with a default and a message constructor and no extra data.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public class NegativeLogArgumentException : Exception
    {
      public NegativeLogArgumentException() { }
      public NegativeLogArgumentException(string msg) : base(msg) { }
    }
}
