/*
 * Holds one point's Xc, Yc and Zc values, a Domain string and an Etype value; the constructor sets
 * all five, and every property stays settable afterwards.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class EtypeResult
    {
        public EtypeResult(double xc, double yc, double zc, string dom, double etype)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.Domain = dom;
            this.Etype = etype;
        }

        public double Xc { get; set; }
        public double Yc { get; set; }
        public double Zc { get; set; } 
        public string Domain { get; set; }
        public double Etype { get; set; }
    }
}
