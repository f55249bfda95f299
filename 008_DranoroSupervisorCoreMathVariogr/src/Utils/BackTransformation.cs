using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Utils
{
    /// <summary>
    /// Back-transforms Gaussian scores to raw values through a normal-score table (GSLIB backtr).
    /// No minimum or maximum grade is given, so the tails are flat at the table's ends; the tail
    /// arguments change nothing.
    /// </summary>
    public class BackTransformation
    {
        private readonly double[] _raw;
        private readonly double[] _gauss;

        public BackTransformation(double[] rawValues, double[] gaussianValues, int lowerTail, int upperTail, double lowerTailParameter, double upperTailParameter)
        {
            _raw = rawValues;
            _gauss = gaussianValues;
        }

        /// <summary>
        /// Interpolates linearly between the scores that bracket the value; at or beyond an end
        /// of the table it gives that end's raw value.
        /// </summary>
        public double Backtr(double gaussianValue)
        {
            var n = _gauss.Length;
            if (gaussianValue <= _gauss[0])
                return _raw[0];
            if (gaussianValue >= _gauss[n - 1])
                return _raw[n - 1];

            var j = System.Math.Max(System.Math.Min(GslibUtils.Locate(_gauss, n, 0, n - 1, gaussianValue), n - 2), 0);
            return GslibUtils.Powint(_gauss[j], _gauss[j + 1], _raw[j], _raw[j + 1], gaussianValue, 1.0);
        }
    }
}
