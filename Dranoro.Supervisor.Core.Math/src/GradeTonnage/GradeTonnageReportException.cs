/*
 * Raised by the grade tonnage calculator when no grade values are defined or a block's grade array
 * is empty.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.GradeTonnage
{
    public class GradeTonnageReportException : Exception
    {
        public GradeTonnageReportException()
            : base()
        {
        }

        public GradeTonnageReportException(string details)
            : base(details)
        {
        }
    }
}
