using System;
using System.IO;
using System.Collections.Concurrent;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using Dranoro.Supervisor.Core.Math.Variography.Gslib;
    using Dranoro.Supervisor.Core.Math.Variography.Kna;

    /// <summary>
    /// This class handle entire simulation process.
    /// However, it is not portal class.
    /// </summary>
    public class SisCalculator
    {
        /// <summary>
        /// A one-element placeholder passed for unused sort arrays.
        /// </summary>
        static double[] dum = new double[1]; //Fortran dummy variable
        /// <summary>
        /// Marks a node that is not yet simulated. It is also written back when a node cannot be
        /// estimated.
        /// </summary>
        private const double unEstimated=-99.0;
        private const double tiny = 0.0001;
        private const double EPSILON = 1.0e-06;

        /// <summary>
        /// Simulates one realisation for one domain and stores it. sim holds one value per entry of
        /// model.irockKJI, in the same sorted order.
        /// </summary>
        static Random rnd;

        /// <summary>
        /// Destructive
        /// The real calculator box
        /// </summary>
        /// <param name="n">The number of simulation (0 indexed)</param>
        /// <param name="data"></param>
        /// <param name="model"></param>
        /// <param name="search"></param>
        /// <param name="krige"></param>
        /// <param name="_vario"></param>
        /// <param name="sisparm"></param>
        /// <param name="domain"></param>
        public static void Sisim(
            int n,
            Data data,
            SisModelHelper model,
            SisSearchHelper search,
            SisKrigingHelper krige,
            GslibVariogram[] _vario, //Keep
            SisparmHelper sisparm,
            string domain)
        {

            double[] sim = new double[model.irockKJI.Length];
            double[] _coord;
            double randd;
            int _empty, _maxdt, _ndt;

            int[] ix;
            double[] xs, ys, zs;
            double[] vrs;
            int nclose;

            // The seed comes from the realisation number, so the same n always gives the same path
            // and draws. The ten warm-up draws shift the stream, and changing that count changes
            // every realisation.
            System.Random randomSIS = new System.Random(model.SimSeed[n]);


            //Warm up to Stream
            for (int i = 0; i < 10; i++)
            {
                randd = randomSIS.NextDouble();
            }
            // PathGeneration writes the visit order to a file and resets every node to -99.
            // AssignDataToNode then places data on nodes. The path must exist before the data go
            // in, because the reset would erase them.
            PathGeneration(domain, n, ref sim, model, search, ref randomSIS); 
            AssignDataToNode(ref sim, data.x, data.y, data.z, data.vr, model, search);
            int[] _Ixyz = new int[3];
            double[] _XcYcZc = new double[3];
            //This is to work out the shared memory
            var sgsMemory = new ConcurrentBag<double[]>(); //double[] is a thread


            //Start here
            string _path = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.TempSimFolderPath :
                model.BasePath + SisStorageFoder.TempSimFolderPath;
            string getstring = "PathDom" + domain + "sim" + Convert.ToString(n);
            string getpath = Path.Combine(_path, getstring);
            BinaryReader instream = new BinaryReader(File.Open(getpath, FileMode.Open));

            double[] vhat = new double[sisparm.NumThreshold];
            double[] ccdfo = new double[sisparm.NumThreshold];

            for (int ii = 0; ii < model.irockKJI.Length; ii++)
            {
                // One draw is taken per path step even when the node is skipped. This keeps each
                // node's random number tied to its place in the path.
                randd = randomSIS.NextDouble();
                double gettg=instream.ReadDouble();
                // The path is stored as doubles, so each entry is rounded to the nearest index.
                // For example, 41.9999 becomes 42.
                int ind = Convert.ToInt32(System.Math.Floor(gettg + 0.5));
                int idx = ind;


                //DataIndex is 0 indexed, position as 3, as irock is sorted
                if (sim[idx] > unEstimated + EPSILON || sim[idx] < unEstimated - 99.0) { continue; }//We assign value to the block
                else
                {        //Consider this is the unSimulated block
                    //Convert Point Pn index to Cx Cy Cz World
                    _Ixyz = IxyzBlock(Convert.ToInt32(model.irockKJI[ind]), model);
                    _XcYcZc = new double[3] { model.Xc[ind], model.Yc[ind], model.Zc[ind] };
                    //Do a moving window search for closes even with convergence faction
                    //Look for close data
                        
                    //Updated to read local information for CCO and LC
                    krige.SetCloseData(_Ixyz, _XcYcZc, sim, data.x, data.y, data.z, data.vr, 
                        out _coord, out nclose, out _empty, out ix, out xs, out ys, out zs, out vrs, out _ndt, out _maxdt);


                    // When data sit on nodes, the node count _maxdt must reach ndmin. Otherwise
                    // the node stays unestimated.
                    if (search.sstrat > 0)//If it is honoring, there will be no dut empty
                    {
                        if (_maxdt >= search.ndmin)
                        {
                            for (int iiii = 0; iiii < sisparm.NumThreshold; iiii++)
                            {
                                vhat[iiii]=  krige.KrigeKSOLSIM(iiii, _Ixyz,data.x, data.y, data.z, data.vr, _XcYcZc, _coord, nclose, ix, xs, ys, zs, vrs);
                            }
                            // The kriged probabilities are put in order first so that Beyond draws
                            // from a valid non-decreasing distribution.
                            ordrel(vhat, out ccdfo);
                            sisparm.Beyond(ccdfo, ref sim[idx],ref randd);
                        }//If max is less than ndmin, decline, reject this point
                        else { sim[idx] = unEstimated; }

                    }
                    else//If we allow, we can at least propagate those points esimated by "_empty" points
                    {
                        // Without node assignment, the original data plus the simulated nodes must
                        // reach ndmin, and enough search sectors must hold data.
                        if (nclose + _ndt >= search.ndmin && _empty >= search.minoctInform)
                        {
                            for (int iiii = 0; iiii < sisparm.NumThreshold; iiii++)
                            {
                                vhat[iiii]=  krige.KrigeKSOLSIM(iiii, _Ixyz,data.x, data.y, data.z, data.vr, _XcYcZc, _coord, nclose, ix, xs, ys, zs, vrs);
                            }
                            ordrel(vhat, out ccdfo);
                            sisparm.Beyond(ccdfo, ref sim[idx],ref randd);
                        }
                        else { sim[idx] = unEstimated; }
                    }
                }
            }
            instream.Close();
            // The path file is used by one realisation only and is removed afterwards.
            File.Delete(getpath);
            //Clean up here
            if (search.sstrat == 0)
            {
                // In this mode data nodes were only flagged with -990, so their actual values are
                // written back before storing.
                AssignDataToSim(ref sim, data.x, data.y, data.z, data.vr, model);
            }
            model.BinaryStoreSim(n, sim, domain); //Only store sim
        }

        /// <summary>
        /// This is to check the data value survives. If they are replaced, we need to know.
        /// </summary>
        /// <param name="sim"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="vr"></param>
        /// <param name="model"></param>
        /// <param name="search"></param>
        public static void AssignDataToNode(ref double[] sim, double[] x, double[] y, double[] z, 
            double[] vr, SisModelHelper model, SisSearchHelper search)
        {

            int _length = model.irockKJI.Length;
            for (int ii = 0; ii < vr.Length; ii++)
            {
                int iblockyag = model.dataIndex[ii, 3];
                int lochere = GslibUtils.Locate(model.irockKJI, _length, 0, _length - 1, iblockyag);
                double getdif = System.Math.Abs(model.Xc[lochere] - x[ii]) + System.Math.Abs(model.Yc[lochere] - y[ii]) + System.Math.Abs(model.Zc[lochere] - z[ii]);
                if (search.sstrat == 0 && getdif < tiny)
                {
                    sim[lochere] = -990;
                }
                //We respect the smallest index as we go up
                //Digit stores actual index
                if (search.sstrat > 0)
                {
                    if (sim[lochere] >= 0.0)
                    {
                        //Check with all other ii
                        int early = Convert.ToInt32(System.Math.Floor(sim[lochere] + 0.5));
                        double _dist = System.Math.Abs(model.Xc[lochere] - x[early]) +
                                System.Math.Abs(model.Yc[lochere] - y[early]) + System.Math.Abs(model.Zc[lochere] - z[early]);
                        if (getdif <= _dist) { sim[lochere] = ii; }
                    }
                    else
                    {
                        sim[lochere] = ii;
                    }
                }
            }

            // we need to change digit back to its value
            if (search.sstrat > 0)
            {
                for (int iii = 0; iii < sim.Length; iii++)
                {
                    // Unused nodes at -99 round to a negative index and keep their value.
                    int tryindex = Convert.ToInt32(System.Math.Floor(sim[iii] + 0.5));
                    if (tryindex >= 0) { sim[iii] = vr[tryindex]; }
                }
            }
        }

        /// <summary>
        /// This respects closest reference (IJK coordinate). If we use cooordinate check this
        /// will make mistake!
        /// </summary>
        private static void AssignDataToSim(ref double[] sim, double[] x, double[] y, double[] z, double[] vr,
                                            SisModelHelper model)
        {
            int _length = sim.Length;
            //Loop point
            for (int ii = 0; ii < x.Length; ii++)
            {
                double getdif = System.Math.Abs(model.IJKCoor[ii, 0] - x[ii]) + System.Math.Abs(model.IJKCoor[ii, 1] - y[ii]) + System.Math.Abs(model.IJKCoor[ii, 2] - z[ii]);
                int _lochere = GslibUtils.Locate(model.irockKJI, _length, 0, _length - 1, model.dataIndex[ii, 3]);
                if (getdif < tiny)
                {
                    sim[_lochere] = vr[ii];
                }
            }
        }
        /// <summary>
        /// Path generation, without conditional value (fill as 99.0 if not exist). Go
        /// through all point index, instead of xl,yl,zl.. No need to use xl,yl,zl to
        /// speed up the search to that point because it is already contain known data
        /// when search in a predefined close region.  Digit+ for multi grid
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="isim"></param>
        /// <param name="sim"></param>
        /// <param name="model"></param>
        /// <param name="search"></param>
        /// <param name="rnd"></param>
        private static void PathGeneration(string domain, int isim, ref double[] sim, SisModelHelper model,
            SisSearchHelper search, ref Random rnd)
        {
            double[] dum = new double[1];
            int _length = sim.Length;
            double[] item = new double[_length];
            {
                int iiix, iiiy, iiiz;
                for (int iii = 0; iii < _length; iii++)
                {
                    //Point position is just iii!
                    sim[iii] = rnd.NextDouble();
                    item[iii] = (double)iii;
                }
                // The coarse-grid offsets go on once every node has its random key.
                {
                    if (search.isMulti == true)
                    {
                        for (int im = 0; im < search.nmult; im++)
                        {
                            // Coarse grid count per axis is n / (4 * (im + 1)), at least 1. With
                            // nz 40 and im 0 that gives 10.
                            int nnzg = System.Math.Max(1, model.nz / (4 * (im + 1)));
                            int nnyg = System.Math.Max(1, model.ny / (4 * (im + 1)));
                            int nnxg = System.Math.Max(1, model.nx / (4 * (im + 1)));
                            iiiz = 0; iiiy = 0; iiix = 0;
                            for (int izg = 0; izg < nnzg; izg++)
                            {
                                if (nnzg > 0) { iiiz = izg * im * 4; }
                                for (int iyg = 0; iyg < nnyg; iyg++)
                                {
                                    if (nnyg > 0) { iiiy = iyg * im * 4; }
                                    for (int ixg = 0; ixg < nnxg; ixg++)
                                    {
                                        if (nnxg > 0) { iiix = ixg * im * 4; }
                                        int _pig = iiix + iiiy * model.nx + iiiz * model.nxy;
                                        int _locg = GslibUtils.Locate(model.irockKJI, _length, 0, _length - 1, _pig);
                                        sim[_locg] = sim[_locg] + (double)im;
                                    }
                                }
                            }


                        }
                    }
                }
            }
            KnaGslibHelper.Dsortem(0, _length - 1, ref sim, 1, ref item, ref dum, ref dum, ref dum, ref dum, ref dum, ref dum);
            //Reset
            for (int iii = 0; iii < _length; iii++)
            {
                // The keys are no longer needed, so every node goes back to unestimated before
                // data are assigned.
                sim[iii] = unEstimated;
            }
            model.BinaryStorePath(isim, item, domain);
            item = null;
        }
        /// <summary>
        /// This is to find IJK index
        /// </summary>
        /// <param name="id"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        static int[] IxyzSample(int id, double[] x, double[] y, double[] z, SisModelHelper model)
        {
            return new int[] { KnaGslibHelper.Getindx(model.nx, model.xmn,
                       model.xsiz, x[id]), KnaGslibHelper.Getindx(model.ny, model.ymn,
                       model.ysiz, y[id]), KnaGslibHelper.Getindx(model.nz, model.zmn,
                       model.zsiz, z[id]) };
        }
        /// <summary>
        /// Find point coordinates
        /// </summary>
        /// <param name="ibloc">Point position index</param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static int[] IxyzBlock(int ibloc, SisModelHelper model)
        {
            int iyz = Convert.ToInt32(ibloc / (model.nxy));
            int ixx = Convert.ToInt32((ibloc - iyz * (model.nxy)) / (model.nx));
            int izz = (ibloc - iyz * (model.nxy)) - ixx * (model.nx);
            return new int[] { izz, ixx, iyz };
        }
        private static double[] XcYcZc(int[] _Ixyz, SisModelHelper model)
        {
           // The grid origin plus index times block size. With xmn 5, xsiz 10 and index 3, the
           // result is 35.
           return new double[] { model.xmn + Convert.ToDouble(_Ixyz[0])*model.xsiz, model.ymn + Convert.ToDouble(_Ixyz[1])*model.ysiz,
                   model.zmn + Convert.ToDouble(_Ixyz[2] )*model.zsiz};
        }
        private static void XcYcZc(int[] _Ixyz, SisModelHelper model, out double xc, out double yc, out double zc)
        {
            xc = model.xmn + Convert.ToDouble(_Ixyz[0]) * model.xsiz;
            yc = model.ymn + Convert.ToDouble(_Ixyz[1]) * model.ysiz;
            zc = model.zmn + Convert.ToDouble(_Ixyz[2]) * model.zsiz;
        }
        /// <summary>
        /// Clips each probability to [0,1]. It then builds a running maximum from the left and a
        /// running minimum from the right, and averages the two. For example, [0.5, 0.4, 0.8] gives
        /// lower [0.5, 0.5, 0.8], upper [0.4, 0.4, 0.8] and a result of [0.45, 0.45, 0.8].
        /// </summary>
        static void ordrel(double[] ccdf, out double[] ccdfo)
        {
            double[] ccdfl = new double[ccdf.Length];
            double[] ccdfu = new double[ccdf.Length];
            ccdfo = new double[ccdf.Length];
            //Make sure do not overflow
            for (int jj = 0; jj < ccdf.Length; jj++)
            {
                if (ccdf[jj] < 0.0)
                {
                    ccdfl[jj] = 0.0; ccdfu[jj] = 0.0;
                }
                else if (ccdf[jj] > 1.0)
                {
                    ccdfl[jj] = 1.0; ccdfu[jj] = 1.0;
                }
                else
                {
                    ccdfl[jj] = ccdf[jj]; ccdfu[jj] = ccdf[jj];
                }
            }
            for (int jj = 1; jj < ccdf.Length; jj++)
            {
                if (ccdfl[jj] < ccdfl[jj - 1]) { ccdfl[jj] = ccdfl[jj - 1]; }
            }
            for (int ii = ccdf.Length - 2; ii >= 0; ii--)
            {
                if (ccdfu[ii] > ccdfu[ii + 1]) { ccdfu[ii] = ccdfu[ii + 1]; }
            }
            for (int jj = 0; jj < ccdf.Length; jj++)
            {
                ccdfo[jj] = 0.5 * (ccdfl[jj] + ccdfu[jj]);
            }
        }
    }
}
