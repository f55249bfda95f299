/*
 * Runs one sequential Gaussian simulation realisation over the model's active nodes, whose grid
 * indices are listed in model.irockKJI. Sgsim seeds a generator and lets PathGeneration shuffle
 * the node order and write it out through the model. AssignDataToNode then places the conditioning
 * data on nodes. Sgsim reads the path back from a file and visits nodes in that order, kriging
 * each unsimulated node from nearby values and drawing a Gaussian value for it. The path file is
 * then deleted, data are written onto their nodes when sstrat is below 1, and the realisation is
 * passed to the model for storage.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using StorageFiles = Dranoro.Supervisor.Core.Math.Variography.Sgs.SgsStorageFoder;
using System.IO;


namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class MultivariateSgsCalculator
    {
        /// <summary>
        /// Marks a node that has not been simulated; the main loop only simulates nodes between
        /// -198 and -99 plus EPSILON, so the -990 data marker falls outside that band.
        /// </summary>
        private const double unEstimated = -99.0;
        /// <summary>
        /// Manhattan distance below which a datum counts as sitting on a node centre.
        /// </summary>
        private const double tiny = 0.0001;
        private const double EPSILON = 0.000001;
        private static double[] dum = new double[1];
        

        /// <summary>
        /// Sgsim
        /// </summary>
        public static void Sgsim( int isim, Data data, MultivariateSgsModelHelper model,
                                  MultivariateSgsSearchHelper search, MultivariateSgsKrigingHelper krige,
                                   string factorName, int seed)
        {

            double[] mat;
            int nclose, numest;
            int[] idij;
            double[] cdist, ddx, ddy, ddz, ddh;
            // The seed combines the per-realisation seed with the caller's seed, so the same pair
            // repeats the same path and the same drawn values.
            System.Random rnd = new System.Random(model.SimSeed[isim] + seed);
            var tmpsim = new double[model.irockKJI.Length];
            var random = 0.0;
            // Draws and discards the first 100 values before any of them are used.
            for (int rndPeriod = 0; rndPeriod < 100; rndPeriod++)
                random = rnd.NextDouble();
            PathGeneration(factorName,isim, ref tmpsim, model, search, ref rnd);
            AssignDataToNode(ref tmpsim, data.x, data.y, data.z, data.vr, model,search);
            mat = new double[2];
            int[] dataindex = new int[3];
            double[] Current_Node = new double[3];
            var simPath = model.BasePath + StorageFiles.TempSimFolderPath;
            var fileName = "PathDom" + factorName + "sim" + Convert.ToString(isim);
            var fullPath = Path.Combine(simPath, fileName);
            // Each path entry is one double holding a node position in tmpsim, rounded to the
            // nearest integer below.
            BinaryReader Decoder = new BinaryReader(File.Open(fullPath, FileMode.Open));
            for (var i = 0; i < tmpsim.Length; i++)
            {
                var ind = Convert.ToInt32(System.Math.Floor(Decoder.ReadDouble() + 0.5));
                var ind2 = ind;
                // Only nodes still near -99 are simulated; nodes holding values outside that band,
                // such as the -990 data marker, are skipped.
                if ((tmpsim[ind2] <= unEstimated + EPSILON) && (tmpsim[ind2] >= unEstimated - 99.0))
                {
                    dataindex = IxyzBlock(Convert.ToInt32(model.irockKJI[ind]), model);
                    Current_Node = new double[] { model.Xc[ind], model.Yc[ind], model.Zc[ind] };
                    tmpsim[ind2] = unEstimated;//Reset because of trans

                    krige.SetCloseData(dataindex, Current_Node, tmpsim, data.x, data.y, data.z, data.vr,
                                         out cdist, out nclose, out numest, out idij,
                                         out ddx, out ddy, out ddz, out ddh);
                    
                    // With sstrat above 0 every visited node is simulated; otherwise a node needs
                    // at least ndmin close values and minoctInform informed octants, and it stays
                    // at -99 if it lacks them.
                    if (search.sstrat > 0)
                    {
                        mat = krige.KrigeKSOLSIM(dataindex,data.x, data.y, data.z, data.vr, Current_Node, cdist, nclose, idij,
                                              ddx, ddy, ddz, ddh);

                        random = rnd.NextDouble();
                        // Inverse standard normal of a uniform draw, scaled by mat[1] and shifted
                        // by mat[0] from the kriging result.
                        tmpsim[ind2] = ((GslibUtils.Gauinv(random))*mat[1] + mat[0]);
                    }
                    else if ((nclose >= search.ndmin) && (numest >= search.minoctInform))
                    {
                        mat = krige.KrigeKSOLSIM(dataindex,data.x, data.y, data.z, data.vr, Current_Node, cdist, nclose, idij,
                                                 ddx, ddy, ddz, ddh);


                        random = rnd.NextDouble();

                        tmpsim[ind2] = ((GslibUtils.Gauinv(random))*mat[1] + mat[0]);
                    }
                }
            }
            //Assign data to supergrid sim
            Decoder.Close();
            // The path file is read once per realisation and is removed afterwards.
            File.Delete(fullPath);
            // With sstrat 0, data nodes were only marked -990 during simulation, and their data
            // values are written in here.
            if (search.sstrat < 1)
            {
                AssignDataToSim(ref tmpsim, data.x, data.y, data.z, data.vr, model);
            }
            model.BinaryStoreSim(isim, tmpsim, factorName);
        }


        /// <summary>
        /// AssignDataToNode
        /// </summary>
        private static void AssignDataToNode(ref double[] sim,
                double[] x, double[] y, double[] z,
                double[] vr,
                MultivariateSgsModelHelper model,MultivariateSgsSearchHelper search)
        {
            // Nodes are found by searching irockKJI for each datum's grid index, taken from column
            // 3 of dataIndex.
            var B = model.irockKJI.Length;
            for (var i = 0; i < vr.Length; i++)
            {
                var ind = model.dataIndex[i, 3];
                var searchnode = GslibUtils.Locate(model.irockKJI, B, 0, B - 1, ind);
                // Manhattan distance from the datum to the centre of that node.
                var dis0 = System.Math.Abs(model.Xc[searchnode] - x[i]) + System.Math.Abs(model.Yc[searchnode] - y[i]) +System.Math.Abs(model.Zc[searchnode] - z[i]);
                if (search.sstrat == 0)
                {
                    // When sstrat is 0, a datum on the node centre marks the node -990, so the
                    // main loop skips it and AssignDataToSim fills it in later.
                    if (dis0 < tiny)
                        sim[searchnode] = -990.0;
                }
                // When sstrat is above 0, the node temporarily holds the index of a datum, and the
                // datum no farther from the centre wins, ties going to the later one; for example
                // datum 3 at distance 0.4 followed by datum 7 at 0.2 leaves index 7.
                if (search.sstrat > 0)
                {
                    if (sim[searchnode] >= 0.0)
                    {
                        var ind2 = Convert.ToInt32(System.Math.Floor(sim[searchnode] + 0.5));
                        var dis = System.Math.Abs(model.Xc[searchnode] - x[ind2]) + System.Math.Abs(model.Yc[searchnode] - y[ind2]) +System.Math.Abs(model.Zc[searchnode] - z[ind2]);
                        if (dis0 <= dis)
                            sim[searchnode] = i;
                    }
                    else
                        sim[searchnode] = i;
                }
            }
            if (search.sstrat > 0)
            {
                //Back transform
                for (var i = 0; i < sim.Length; i++)
                {
                    // Replaces stored datum indices with data values; nodes at -99 round to -99
                    // and stay unsimulated.
                    var ind = Convert.ToInt32(System.Math.Floor(sim[i] + 0.5));
                    if (ind >= 0)
                    {
                        sim[i] = vr[ind];
                    }
                }
            }
        }

        private static void AssignDataToSim(ref double[] sim,
                double[] x, double[] y, double[] z,
                double[] vr,
                MultivariateSgsModelHelper model)
        {
            var B = sim.Length;
            for (var i = 0; i < x.Length; i++)
            {
                // Each datum is compared with row i of model.IJKCoor rather than with a located
                // node centre, and only data within tiny of that row are written.
                var dis0 = System.Math.Abs(model.IJKCoor[i, 0] - x[i]) + System.Math.Abs(model.IJKCoor[i, 1] - y[i]) +System.Math.Abs(model.IJKCoor[i, 2] - z[i]);
                var ind = GslibUtils.Locate(model.irockKJI,  B, 0, B - 1, model.dataIndex[i,3]);
                if (dis0 < tiny)
                {
                    sim[ind] = vr[i];
                }
            }
        } 


        /// <summary>
        /// PathGeneration
        /// </summary>
        private static void PathGeneration(string domain, int isim, 
                                           ref double[] sim,
                                           MultivariateSgsModelHelper model,
                                           MultivariateSgsSearchHelper search,
                                           ref System.Random rnd)
        {

            
            var dum = new double[1]; // Local array needed by dsortem
            var B = sim.Length;
            var x = new double[B];

            for (var i = 0; i < B; i++)
            {
                // The random keys are sorted together with the node positions, which leaves a
                // random permutation of 0 to B-1 in x.
                sim[i] = rnd.NextDouble();
                x[i] = i;
            }

            
            //Random path
            KnaGslibHelper.Dsortem(0, B - 1, ref sim, 1, ref x,
                     ref dum, ref dum, ref dum, ref dum, ref dum, ref dum);
            for (var i = 0; i < B; i++)
            {
                // sim served only as sort keys, so it is reset to unsimulated before any data are
                // placed.
                sim[i] = unEstimated;
            }
            model.BinaryStorePath(isim,  x,domain);
        }



        /// <summary>
        /// IJKfromIndxSample
        /// </summary>
        private static int[] IxyzSample(int id, double[] x, double[] y, double[] z, SgsModelHelper model)
        {
            // Grid cell indices of sample id on the SgsModelHelper grid.
            var ix = KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, x[id]);
            var iy = KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, y[id]);
            var iz = KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, z[id]);

            return new int[3] { ix, iy, iz };
        }

        /// <summary>
        /// IxyzBlock
        /// </summary>
        private static int[] IxyzBlock(int ibloc, MultivariateSgsModelHelper model)
        {
            // Splits a linear grid index with x fastest: nx=10, nxy=100 and ibloc=234 give iz=2,
            // iy=3, ix=4.
            var iz = Convert.ToInt32(ibloc / model.nxy);
            var iy = Convert.ToInt32((ibloc - iz * model.nxy) / model.nx);
            var ix = ibloc - iz * model.nxy - iy * model.nx;

            return new int[3] { ix, iy, iz };
        }




        /// <summary>
        /// XcYcZc
        /// </summary>
        private static double[] XcYcZc(int[] _Ixyz, SgsModelHelper model)
        {
            // Node coordinates are the origin plus index times cell size, so index 0 sits at xmn.
            var xc = model.xmn + Convert.ToDouble(_Ixyz[0]) * model.xsiz;
            var yc = model.ymn + Convert.ToDouble(_Ixyz[1]) * model.ysiz;
            var zc = model.zmn + Convert.ToDouble(_Ixyz[2]) * model.zsiz;

            return new double[3] { xc, yc, zc };
        }
    
    }
}
