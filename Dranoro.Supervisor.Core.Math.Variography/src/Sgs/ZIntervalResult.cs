/*
 * Holds a point's Xc, Yc and Zc values and Domain with a Zlower and Zupper pair; the constructor
 * takes zlower before zupper and does not check their order.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class ZIntervalResult
    {
        public ZIntervalResult(double xc, double yc, double zc, string dom, double zlower, double zupper)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.Domain = dom;
            this.Zlower = zlower;
            this.Zupper = zupper;
        }

        public double Xc { get; set; }
        public double Yc { get; set; }
        public double Zc { get; set; }
        public string Domain { get; set; }
        public double Zlower { get; set; }
        public double Zupper { get; set; }
    }
}
