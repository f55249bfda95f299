using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    /// <summary>
    /// Keyed by hole; each list is passed to IntermediateData.SeparateDataByHole.
    /// </summary>
    public class ContactPlotData
    {
        #region public propertys
        //the hole data that user imported
        public Dictionary<string, List<DrillHoleValue>> DrillHoleSortedValues { get; set; }
        #endregion public propertys
    }

}
