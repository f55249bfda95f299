namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    /// <summary>
    /// A sample of several variables. The values are copied, because callers fill one buffer
    /// for every row.
    /// </summary>
    public class MultivariateDatum
    {
        public string BHID { get; private set; }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        public double[] Value { get; private set; }

        public double Weight { get; private set; }

        public string Domain { get; private set; }

        public MultivariateDatum(string bhid, double x, double y, double z, double[] value, double weight, string domain)
        {
            BHID = bhid;
            X = x;
            Y = y;
            Z = z;
            Value = (double[])value.Clone();
            Weight = weight;
            Domain = domain;
        }

        /// <summary>
        /// Leaves BHID null, with weight 1.
        /// </summary>
        public MultivariateDatum(double x, double y, double z, string domain, double[] value)
            : this(null, x, y, z, value, 1.0, domain)
        {
        }
    }
}
