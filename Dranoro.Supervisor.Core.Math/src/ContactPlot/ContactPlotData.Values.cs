/*
 * Holds contact plot samples. The list constructor stores them ordered by drill hole id in
 * DrillHoleSortedValues and leaves Values unset.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public partial class ContactPlotData
    {
        public List<ContactPlotDatum> Values { get; set; }
        public List<ContactPlotDatum> DrillHoleSortedValues { get; set; }

        public ContactPlotData() { }
        public ContactPlotData(IEnumerable<ContactPlotDatum> _values)
        {
            DrillHoleSortedValues = _values.OrderBy(o => o.Dh).ToList();
        }
    }
}
