/*
 * Represents one sample as a drillhole identifier, X, Y and Z coordinates, and a measured value.
 * Every setter is private, so the constructor is the only place values are assigned and an
 * instance never changes afterwards.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class KnaData
    {
        public string DrillHoleId
        {
            get;
            private set;
        }

        public double X
        {
            get;
            private set;
        }

        public double Y
        {
            get;
            private set;
        }

        public double Z
        {
            get;
            private set;
        }

        public double Value
        {
            get;
            private set;
        }

        /// <summary>
        /// Instantiate KNA data.
        /// </summary>
        public KnaData(string dhid, double x, double y, double z, double value)
        {
            DrillHoleId = dhid; X = x; Y = y; Z = z; Value = value;
        }
    }
}
