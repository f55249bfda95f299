using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;

namespace Dranoro.Supervisor.Core.Math.Utils
{
    /// <summary>
    /// Back-transforms Gaussian scores to raw values through a normal-score table (GSLIB backtr).
    /// No minimum or maximum grade is given, so the table's ends stand for them and the linear
    /// tails are flat there.
    /// </summary>
    public class BackTransformation
    {
        private readonly double[] _raw;
        private readonly double[] _gauss;
        private readonly int _lowerTail;
        private readonly int _upperTail;
        private readonly double _lowerTailParameter;
        private readonly double _upperTailParameter;

        public BackTransformation(double[] rawValues, double[] gaussianValues, int lowerTail, int upperTail, double lowerTailParameter, double upperTailParameter)
        {
            _raw = rawValues;
            _gauss = gaussianValues;
            _lowerTail = lowerTail;
            _upperTail = upperTail;
            _lowerTailParameter = lowerTailParameter;
            _upperTailParameter = upperTailParameter;
        }

        public double Backtr(double gaussianValue)
        {
            return PpmtUtils.Backtr(gaussianValue, _raw, _gauss, _raw[0], _raw[_raw.Length - 1],
                _lowerTail, _lowerTailParameter, _upperTail, _upperTailParameter);
        }
    }
}
