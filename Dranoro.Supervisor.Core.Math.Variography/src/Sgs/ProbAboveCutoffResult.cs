/*
 * Holds a point's Xc, Yc and Zc values and Domain with ProbAbove, MeanAbove and MeanBelow; the
 * constructor takes these last three in the order prob, meanabove, meanbelow.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class ProbAboveCutoffResult
    {
        public ProbAboveCutoffResult(double xc, double yc, double zc, string dom, double prob, double meanabove, double meanbelow)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.Domain = dom;
            this.ProbAbove = prob;
            this.MeanAbove = meanabove;
            this.MeanBelow = meanbelow;
        }

        public double Xc { get; set; }
        public double Yc { get; set; }
        public double Zc { get; set; }
        public string Domain { get; set; }
        public double MeanAbove { get; set; }
        public double MeanBelow { get; set; }
        public double ProbAbove { get; set; }
    }
}
