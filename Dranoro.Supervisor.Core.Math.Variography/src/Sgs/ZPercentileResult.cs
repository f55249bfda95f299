/*
 * Holds a point's Xc, Yc and Zc values, a Domain string and one Zvalue, all assigned by the
 * constructor and settable afterwards.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class ZPercentileResult
    {
        public ZPercentileResult(double xc, double yc, double zc, string dom, double zvalue)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.Domain = dom;
            this.Zvalue = zvalue;
        }

        public double Xc { get; set; }
        public double Yc { get; set; }
        public double Zc { get; set; }
        public string Domain { get; set; }
        public double Zvalue { get; set; }
    }
}
