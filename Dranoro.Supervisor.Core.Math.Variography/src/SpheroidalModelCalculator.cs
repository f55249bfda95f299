/*
 * Computes a spheroidal variogram value at a distance from Nugget, Sill, Range and Alpha, all set
 * through properties before CalcGamma is called. The Alpha choice picks both a shape exponent and
 * a factor that scales Range, and the basis function gives a correlation that starts at 1 and
 * falls as distance grows.
 */
namespace Dranoro.Supervisor.Core.Math.Variography
{
    using System;

    public sealed class SpheroidalModelCalculator
    {
        private const double Alpha3Value = 3.0;
        private const double Alpha5Value = 5.0;
        private const double Alpha7Value = 7.0;
        private const double Alpha9Value = 9.0;
        private const double Alpha3SpheroidalOrder = 0.374;
        private const double Alpha5SpheroidalOrder = 0.640;
        private const double Alpha7SpheroidalOrder = 0.835;
        private const double Alpha9SpheroidalOrder = 1.000;

        public double Nugget { get; set; }
        public double Sill { get; set; }
        public double Range { get; set; }
        public SpheroidalAlpha Alpha { get; set; }

        public double CalcGamma(double distance)
        {
            double alphaValue = this.GetAlphaValue(this.Alpha);
            double spheroidalOrder = this.GetSpheroidalOrder();
            // Range is multiplied by the order for the chosen Alpha, so Alpha9 uses Range
            // unchanged while Alpha3 uses 0.374 of it.
            double theoreticalValue = this.SpheroidalBasisFunction(spheroidalOrder*this.Range, alphaValue, distance);
            // Converts correlation to gamma: at distance zero the basis is 1, giving Nugget, and
            // as the basis falls toward 0 gamma approaches Sill.
            return (this.Sill - this.Nugget)*(1.0 - theoreticalValue) + this.Nugget;
        }

        private double GetAlphaValue(SpheroidalAlpha alpha)
        {
            switch (alpha)
            {
                case SpheroidalAlpha.Alpha3:
                    return Alpha3Value;
                case SpheroidalAlpha.Alpha5:
                    return Alpha5Value;
                case SpheroidalAlpha.Alpha7:
                    return Alpha7Value;
                case SpheroidalAlpha.Alpha9:
                    return Alpha9Value;
                default:
                    return 0;
            }
        }

        private double GetSpheroidalOrder()
        {
            switch (this.Alpha)
            {
                case SpheroidalAlpha.Alpha3:
                    return Alpha3SpheroidalOrder;
                case SpheroidalAlpha.Alpha5:
                    return Alpha5SpheroidalOrder;
                case SpheroidalAlpha.Alpha7:
                    return Alpha7SpheroidalOrder;
                case SpheroidalAlpha.Alpha9:
                    return Alpha9SpheroidalOrder;
                default:
                    return 0;
            }
        }

        private double SpheroidalBasisFunction(double scaledRange, double alpha, double distance)
        {
            double theoreticalValue = 0;
            // Below scaledRange/sqrt(alpha+1) the curve is linear in distance; for alpha 3 the
            // cutoff is scaledRange/2 and the slope is 0.75/scaledRange.
            if (distance < (scaledRange/Math.Sqrt(alpha + 1)))
            {
                theoreticalValue = 1 - (distance/scaledRange)*(alpha/ (2*Math.Sqrt(alpha + 1)));
            }
            else
            {
                // Beyond the cutoff a power-law tail in (1 + (distance/scaledRange)^2) takes over,
                // scaled by a constant that depends only on alpha.
                theoreticalValue = 0.5*Math.Pow((alpha+1)/(alpha+2), -1 - alpha/2);
                theoreticalValue *= Math.Pow(1 + Math.Pow(distance/scaledRange, 2), -alpha/2);
            }
            return theoreticalValue;
        }
    }
}
