/*
 * Estimates every block of a regular grid by kriging and reports each estimated block with its
 * diagnostics. CalculateRegion turns the sample set into aligned coordinate and value arrays. It
 * prepares two searches over those arrays: one built from the block tolerance margin and one from
 * the caller's search parameters. It then partitions the block and computes its variance under a
 * variogram rescaled by the sample variance. Block indices are split into chunks that run in
 * parallel. Each chunk borrows a slot of per-thread buffers, finds close samples, solves kriging
 * weights, and appends its results to one shared list under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Utils;


namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    /// <summary>
    /// Both public entry points are static and build their helpers afresh on every call.
    /// </summary>
    public class KnaCalculator
    {
        private const double UnestimatedResultValue = 0;
        private const double BlockNotEstimated = -99;

        private List<Node> tmpModel = new List<Node>();

        private class Node
        {
            public Node(double xc, double yc, double zc)
            {
                Xc = xc; Yc = yc; Zc = zc;
            }
            
            public double Xc { get; set; }
            public double Yc { get; set; }
            public double Zc { get; set; }
        }
        /// <summary>
        /// Column view of the data set: index i in x, y, z, vr, dh and record always describes the
        /// same sample, so anything that reorders one array must reorder all of them.
        /// </summary>
        private class Data
        {
            public double[] x;
            public double[] y;
            public double[] z;
            public double[] vr;
            public double[] record;
            public string[] dh;

            public Data(KnaDataSet dataSet)
            {
                Initialise(dataSet);
            }

            private void Initialise(KnaDataSet dataSet)
            {
                // Each Select enumerates Values again, so the source must yield samples in the
                // same order every time or the columns will not line up.
                vr = dataSet.Values.Select(v => v.Value).ToArray();
                x = dataSet.Values.Select(v => v.X).ToArray();
                y = dataSet.Values.Select(v => v.Y).ToArray();
                z = dataSet.Values.Select(v => v.Z).ToArray();
                // A null drillhole id stays null; any other id has its surrounding whitespace
                // trimmed.
                dh = dataSet.Values.Select(v => v.DrillHoleId == null ? null : v.DrillHoleId.Trim()).ToArray();
                // Stores each sample's starting position as a double (0, 1, 2, ...), so the sample
                // can still be identified after the search routines rearrange or replace the
                // arrays.
                record = Enumerable.Range(0, this.vr.Length).Select(i => (double)i).ToArray(); // sequence = 0,1,...
            }
        }

        #region Public methods

        public static IEnumerable<IKnaResult> Calculate(KnaDataSet dataSet, KnaBlockParams blockParams, KnaSearchParams searchParams, GslibVariogram variogram)
        {    
            // Forwards unchanged to CalculateRegion.
            return CalculateRegion(dataSet, blockParams, searchParams, variogram); 
        }

        public static IEnumerable<IKnaResult> CalculateRegion(KnaDataSet dataSet, KnaBlockParams blockParams, KnaSearchParams searchParams, GslibVariogram variogram)
        {
            int seqnum = 0;
            Data data = new Data(dataSet);

            BlockHelper block = new BlockHelper(blockParams, true);
            SearchHelper search = new SearchHelper(searchParams, block);

            // Scale receives the data set's SampleVariance; only the scaled variogram is used from
            // here on, for both block variance and kriging.
            GslibVariogram scaledVariogram = variogram.Scale(dataSet.SampleVariance);

            // The extents of this search come from the block tolerance margin. It, not search,
            // finds the close samples for every block below, while search supplies ndmin and
            // ndmax.
            KnaSearchParams temp_restrict = new KnaSearchParams(1, 1, 999, blockParams.XYZTolerantDistance.X, blockParams.XYZTolerantDistance.Y, blockParams.XYZTolerantDistance.Z, 0, 0, 0);

            SearchHelper _search = new SearchHelper(temp_restrict, block);
            // The arrays go by ref, so each setup can leave different arrays in data. _search is
            // set up first, and search then receives whatever arrays _search left.
            _search.Setsupr(0, ref data.x, ref data.y, ref data.z, ref data.vr, ref data.record);
           
            _search.Picksup();
            search.Setsupr(seqnum, ref data.x, ref data.y, ref data.z, ref data.vr, ref data.record);
            search.Picksup();

            // Partition the block into subblocks (Kernals) with equal dimensions (nxdisc by nydisc by nzdisc) using discretised centroids 

            block.Block_Partition();

            // Computed once, before the loop, and reused for every block, because every block
            // shares one Discretisation and Size.
            double blockVariance = block.Bloc_Var(scaledVariogram);


            // One kriging helper is shared by all parallel iterations; per-block values travel
            // only through out parameters and the slot buffers.
            KrigingHelper krige = new KrigingHelper(block, search, scaledVariogram, blockVariance, dataSet.SampleVariance);


            List<IKnaResult> results = new List<IKnaResult>();

            // Arrange for the parallel runs - there are n_threads entries in the bag 

            int n_threads = System.Math.Max(Environment.ProcessorCount - 1, 1);
            // One core is left free, with a floor of one thread. Chunk size is at least 100 and
            // grows with the log of the block count. For example, nxyz 10000 gives ln ≈ 9.21 and
            // so 2763 blocks per chunk. floor(10000/2763)+1 = 4 chunks, and the last chunk covers
            // 8289..9999.
            int innerloop = (int)System.Math.Max(100, System.Math.Log(block.nxyz) * 300);
            // Holds one token per buffer slot; an iteration keeps its token until it finishes, so
            // no two running iterations ever write the same slot's buffers.
            ConcurrentBag<int> concurrentThreadBag = new ConcurrentBag<int>();

            for (int n = 0; n < n_threads; n++)
                concurrentThreadBag.Add(n);

            // Set up the arrays/vars that go with k_thread number of threads 

            double[][] thread_xa = new double[n_threads][];
            for (int j = 0; j < n_threads; j++) thread_xa[j] = new double[search.ndmax];
            double[][] thread_ya = new double[n_threads][];
            for (int j = 0; j < n_threads; j++) thread_ya[j] = new double[search.ndmax];
            double[][] thread_za = new double[n_threads][];
            for (int j = 0; j < n_threads; j++) thread_za[j] = new double[search.ndmax];
            double[][] thread_vra = new double[n_threads][];
            for (int j = 0; j < n_threads; j++) thread_vra[j] = new double[search.ndmax];

            KnaResult[][] thread_result = new KnaResult[n_threads][];
            // A chunk covers at most innerloop blocks, so count_thread can never run past the end
            // of this buffer.
            for (int j = 0; j < n_threads; j++) thread_result[j] = new KnaResult[innerloop];

            // These lists are reused from block to block; Srchsupr receives them again for every
            // block.
            List<int>[] thread_datclose = new List<int>[n_threads];
            for (int j = 0; j < n_threads; j++) thread_datclose[j] = new List<int>();
            List<double>[] thread_tmp = new List<double>[n_threads];
            for (int j = 0; j < n_threads; j++) thread_tmp[j] = new List<double>();


            // Chunk p covers block indices p*innerloop up to min(nxyz, (p+1)*innerloop) − 1. When
            // nxyz is an exact multiple of innerloop, the last chunk is empty.
            Parallel.For(0, (int)System.Math.Floor(block.nxyz / (double)innerloop) + 1, new ParallelOptions() { MaxDegreeOfParallelism = n_threads },
                         p =>
            {
                // MaxDegreeOfParallelism equals the token count, so a token is normally free. The
                // spin only covers the moment while another iteration returns its token.
                int k_thread;

                while (!concurrentThreadBag.TryTake(out k_thread)) Thread.Sleep(0);

                // count_thread restarts at zero for each chunk. Entries past it in the slot's
                // result buffer are stale values from earlier chunks.
                int j, count_thread = 0;
             
                for (int i = p * innerloop; i < System.Math.Min(block.nxyz, (p + 1) * innerloop); i++)
                {
                    double[] bcntd = new double[3];
                    block.Bloc_centre(i, out bcntd);

                    int na;

                    // The thread's private lists datclose, tmp do not concurrently interfere with the file-global ones. Also thread's private j, estv, count_thread. 

                    _search.Srchsupr(data.x, data.y, data.z, bcntd, thread_datclose[k_thread], thread_tmp[k_thread], out na, out j);

                    // The number of close samples is na
                    if (na >= 1)
                    {
                        // SetCloseData overwrites na with the count it actually loaded into the
                        // slot buffers, and that count is what gets compared with ndmin.
                        krige.SetCloseData(data.x, data.y, data.z, data.vr, bcntd, data.record, data.dh, thread_datclose[k_thread], thread_tmp[k_thread],
                                   out na, thread_xa[k_thread], thread_ya[k_thread], thread_za[k_thread], thread_vra[k_thread], null);
                        int nk = na;
                        if (nk >= search.ndmin)
                        {
                            double lagrange = krige.UNEST, est = krige.UNEST, estv = krige.UNEST, sum_negw = krige.UNEST, slope = krige.UNEST;
                            int negWeightCount = -99;
                            double keff = krige.UNEST;

                            double[] weights, dhwtpos;
                            int idum;
                            // A negative idum means the weights could not be solved, and the block
                            // then produces no result.
                            krige.Krig_Wt(nk, thread_xa[k_thread], thread_ya[k_thread], thread_za[k_thread], out idum, out weights, out dhwtpos);

                            if (idum >= 0)
                            {
                                krige.Compute_krigestimate(weights, dhwtpos, nk, thread_vra[k_thread], out est, out estv); 
                               
                              
                                // Derives the slope, efficiency, Lagrange multiplier and
                                // negative-weight statistics from the solved weights and the
                                // kriging variance.
                                krige.KNA(weights, estv, out lagrange, out slope, out sum_negw, out negWeightCount, out keff);

                                // Blocks whose estimate equals the not-estimated marker
                                // are omitted from the results rather than being reported.
                                if (est != BlockNotEstimated)
                                {
                                    // Package the results into the result array and increment the count 
                                    thread_result[k_thread][count_thread] = CreateResult(new Point3d(bcntd[0], bcntd[1], bcntd[2]), blockVariance, est, estv, krige, nk, slope, keff, lagrange, negWeightCount, sum_negw);
                                    count_thread++;
                                }
                            }
                        }
                    }
                }

                // Lock resources while we add our threads results to the end of the result array 

                lock (results) 
                { 
                    // Chunks finish in any order, so the returned list is not sorted by block
                    // index.
                    for (int count = 0; count < count_thread; count++) 
                        results.Add(thread_result[k_thread][count]);
                }

                // Add thread back into the bag 

                concurrentThreadBag.Add(k_thread);

            });  // Done all nxyz blocks 

            return results;
        }
       

        /// <summary>
        /// The integer negative-weight count arrives here as a double.
        /// </summary>
        private static KnaResult CreateResult(Point3d centroid, double blockVariance, double est, double estv, KrigingHelper krige, int na, double slope, double keff, double lagrange, double n_negw, double sum_negw)
        {
            return new KnaResult
            {
                Centroid = centroid,
                BlockVariance = blockVariance,

                Estimate = est,
                EstimateVariance = estv,
                InformingSampleCount = na,
                Slope = slope,
                KrigingEfficiency = keff,
                LagrangeMultiplier = lagrange,
                NegativeWeightCount = n_negw,
                NegativeWeightSum = sum_negw
            };
        }

        #endregion
    }
}
