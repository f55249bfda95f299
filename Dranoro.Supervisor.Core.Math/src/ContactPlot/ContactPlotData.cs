using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    /// <summary>
    /// Samples sorted by hole; the sorted list is passed to IntermediateData.SeparateDataByHole.
    /// </summary>
    public partial class ContactPlotData
    {
    }

}
