/*
 * Holds eight public static double arrays of one element each. They are created once and shared by
 * every caller. The class has no instance state, and its constructor does nothing.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class Dummy // just to produce initializations. Should never be called.
    {
        public Dummy() { }

        public static double[] dum_a = new double[1];
        public static double[] dum_b = new double[1];
        public static double[] dum_c = new double[1];
        public static double[] dum_d = new double[1];
        public static double[] dum_e = new double[1];
        public static double[] dum_f = new double[1];
        public static double[] dum_g = new double[1];
        public static double[] dum_h = new double[1];
    }
}
