/*
 * Holds a point's Xc, Yc and Zc values with either a single value in OneSimGrade or a copy of an
 * array in AllSimGrade, optionally with a Domain string. The scalar constructors leave AllSimGrade
 * null, the array ones leave OneSimGrade at 0, and those without a domain leave Domain null.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class PostSimResult
    {
        public PostSimResult(double xc, double yc, double zc, double _input)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.OneSimGrade = _input;
        }

        public PostSimResult(double xc, double yc, double zc, double[] _input)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            // Copied element by element, so later changes to the caller's array do not reach this
            // object; a null _input throws when Length is read.
            this.AllSimGrade = new double[_input.Length];
            for (int i = 0; i < _input.Length; i++)
            {
                this.AllSimGrade[i] = _input[i];
            }
        }

        public PostSimResult(double xc, double yc, double zc, string domain, double _input)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.OneSimGrade = _input;
            Domain = domain;
        }

        public PostSimResult(double xc, double yc, double zc, string domain, double[] _input)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.Domain = domain;
            this.AllSimGrade = new double[_input.Length];
            for (int i = 0; i < _input.Length; i++)
            {
                this.AllSimGrade[i] = _input[i];
            }
        }

        public double Xc { get; set; }
        public double Yc { get; set; }
        public double Zc { get; set; }
        public double OneSimGrade { get; set; }
        public double[] AllSimGrade { get; set; }
        public string Domain { get; set; }
    }
}
