/*
 * One sample: drill hole id Dh, X, Y and Z coordinates, a numeric Value and a category Cat. The
 * empty constructor leaves the strings null and the numbers zero.
 */
namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public class ContactPlotDatum
    {
        public ContactPlotDatum() { }
        public ContactPlotDatum(string dh, double x, double y, double z, double value, string cat)
        {
            Dh = dh;
            X = x;
            Y = y;
            Z = z;
            Value = value;
            Cat = cat;
        }
        
        public string Dh { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Value { get; set; }
        public string Cat { get; set; }
    }
}
