using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Utils
{
    /// <summary>
    /// A normal-score table: raw grade i pairs with Gaussian score i. Both lists have the same
    /// length and ascend.
    /// </summary>
    public class BackTransformationTable
    {
        public IList<Datum> RawValues { get; set; }
        public IList<Datum> TransformedValues { get; set; }
    }
}
