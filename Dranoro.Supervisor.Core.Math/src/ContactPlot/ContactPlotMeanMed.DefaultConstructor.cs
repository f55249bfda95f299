/*
 * Adds a parameterless constructor to the partial ContactPlotMeanMed class.
 */
namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public partial class ContactPlotMeanMed
    {
        public ContactPlotMeanMed() { }
    }
}
