/*
 * Holds a point's Xco, Yco and Zco values, Domain and Prob, plus either Ave and Variance or a
 * copied array in AllSimReblockResult, depending on which constructor is used.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class ReblockResult
    {
        public ReblockResult(double xco, double yco, double zco, string dom, double ave, double variance, double prob)
        {
            this.Xco = xco;
            this.Yco = yco;
            this.Zco = zco;
            this.Ave = ave;
            this.Variance = variance;
            this.Prob = prob;
            this.Domain = dom;
        }

        public ReblockResult(double xco, double yco, double zco, string dom, double[] allsimReblock, double prob)
        {
            this.Xco = xco;
            this.Yco = yco;
            this.Zco = zco;
            this.Domain = dom;
            // The array is copied, so the caller may reuse its own; Ave and Variance stay 0 with
            // this constructor, and AllSimReblockResult stays null with the other.
            this.AllSimReblockResult = new double[allsimReblock.Length];
            for (int i = 0; i < allsimReblock.Length; i++)
            {
                this.AllSimReblockResult[i] = allsimReblock[i];
            }
            this.Prob = prob;
        }

        public double Xco { get; set; }

        public double Yco { get; set; }

        public double Zco { get; set; }

        public double Ave { get; set; }

        public double Variance { get; set; }

        public double[] AllSimReblockResult { get; set; }

        public double Prob { get; set; }

        public string Domain { get; set; }
    }
}
