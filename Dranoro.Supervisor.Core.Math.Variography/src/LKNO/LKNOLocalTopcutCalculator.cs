/*
 * Estimates each block of a blank model by kriging with every configured search parameter set in
 * turn, keeping per block the result chosen by the LKNOOptimalParms option. Calculate first builds
 * shared state: sample arrays in Data, one search and one kriging helper per search set, a
 * variogram scaled by the sample variance and its block variance. Blocks are cut into chunks run
 * in parallel; each chunk borrows a thread token whose scratch buffers no other running chunk
 * uses, then appends its results to one list under a lock. Sub-blocked models are expanded by
 * PostProcess, and non-user models are sorted by IJK.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

#endregion


namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    /// <summary>
    ///     LKNO local topcut calculator class, handles the running of the solver over the blank model
    ///     using the constraining <see cref="KnaDataSet" />.
    /// </summary>
    public class LKNOLocalTopcutCalculator
    {
        private const double BlockNotEstimated = -99.0;
        /// <summary>
        /// Sentinel written into the numeric fields of a block with no estimate; the
        /// KrigingEfficiency &lt; -98 check in Calculate depends on it staying below -98.
        /// </summary>
        private const double UnestimatedResultValue = -99.0;

        private static double[] blockVariance;
        /// <summary>
        /// Each Calculate call sets this to the number of search parameter sets, and the parallel
        /// block loop reads it, so it is shared by all calls in the process.
        /// </summary>
        private static int numparms;
        /// <summary>
        /// Nothing in this class assigns nsec, so Setsupr receives its default of 0.
        /// </summary>
        private static int nsec;

        /// <summary>
        ///     Static method that calculates the results based on the given KNA data.
        /// </summary>
        /// <param name="dataSet">KNA data that constrains the model with values and coordinates.</param>
        /// <param name="_blankModelParms"> Container for the user defined model, or container containing parameters used to construct a block model.</param>
        /// <param name="blockParams">Container class encapsulating block info e.g. centroid, size, etc.</param>
        /// <param name="searchParams">Container class encapsulating search info e.g. search radii, max and min in each octant, etc.</param>
        /// <param name="topcutParams">Container class encapsulating the sequence of topcuts.</param>
        /// <param name="_optimalParms">Container class encapsulating parameters used to define the optimal parameters.</param>
        /// <param name="variogram">Variogram that describes the spatial continuity of the underlying variable in <paramref name="dataSet" /></param>
        /// <param name="domain">Domain number for which data is being flagged, set to -1 if only one domain exists.</param>
        /// <returns>AN enumerable collection of <see cref="ILKNOLocalTopcutResult" /> </returns>
        public static IEnumerable<ILKNOLocalTopcutResult> Calculate(
            KnaDataSet dataSet, 
            LKNOModelDefinition _blankModelParms, 
            LKNOBlockParams blockParams, 
            LKNOSearchParmSet searchParams, 
            LKNOTopcutParams topcutParams, 
            LKNOOptimalParms _optimalParms, 
            GslibVariogram variogram, 
            string domain)
        {
            // Data flattens the samples into parallel arrays indexed by sample position; every
            // search set and every block reads these arrays.
            Data data = new Data(dataSet);
            LKNOBlockHelper block = new LKNOBlockHelper(blockParams);
            var topcuts = new LKNOTopcutHelper(topcutParams);
            // The variogram is rescaled by the sample variance before any kriging; the block
            // variance and every kriging helper use this scaled copy.
            var variogramScaled = variogram.Scale(dataSet.SampleVariance);
            // This local blockVariance, not the static field of the same name, is what goes into
            // the kriging helpers and into every result.
            var blockVariance = block.BlocVar(variogramScaled);
            // Sets the length of each token's scratch arrays, so each holds MaxNumDat entries.
            var maxSearchPoints = searchParams.MaxNumDat;
            var blankmodel = new LKNOBlankModHelper(_blankModelParms, domain);

            // Every result is stamped with the blank model's cell size, not the block parameters'
            // size; PostProcess later swaps in each sub-block's own size.
            var size = new Size3<double>(blankmodel.xsiz, blankmodel.ysiz, blankmodel.zsiz);

            numparms = searchParams.SearchParams.Length;

            var search = new LKNOSearchHelper[numparms];

            var krige = new LKNOLocalTopcutKrigingHelper[numparms, 1];

            // Search helpers are built one after another on the same Data; because the arrays are
            // passed by ref, whatever arrays Setsupr leaves in data are the ones later sets and
            // the block loop read. Picksup runs after Setsupr and before the kriging helper that
            // uses this search is created.
            for (int i = 0; i < numparms; i++)
            {
                search[i] = new LKNOSearchHelper(searchParams.SearchParams[i], block);
                search[i].Setsupr(nsec, ref data.x, ref data.y, ref data.z, ref data.vr, ref data.record);
                search[i].Picksup();
                krige[i, 0] = new LKNOLocalTopcutKrigingHelper(block, search[i], topcuts, variogramScaled, blockVariance, dataSet.SampleVariance);
            }

            var results = new List<ILKNOLocalTopcutResult>();

            // One core is left free; on a single-core machine the count is still 1.
            int numThreads = System.Math.Max(Environment.ProcessorCount - 1, 1);

            // Chunk size grows with the log of the block count and never drops below 100: 10,000
            // blocks give ln(10000)*300 ≈ 2763 blocks per chunk, while 1 block gives 0 and falls
            // back to 100.
            int innerloop = (int)System.Math.Max(100, System.Math.Log(blankmodel.Xc.Length) *300);

            // Bag of thread tokens 0..numThreads-1; a chunk holds one token while it runs, and the
            // token indexes the scratch buffers below.
            ConcurrentBag<int> concurrentThreadBag = new ConcurrentBag<int>();
            for (int tid = 0; tid < numThreads; tid++)
            {

                concurrentThreadBag.Add(tid);
            }
            // Per-token scratch buffers are allocated once and reused by every chunk that later
            // holds the same token, so nothing is allocated per block.
            double[][] thread_xa = new double[numThreads][];
            for (int i = 0; i < numThreads; i++)
            {
                thread_xa[i] = new double[maxSearchPoints];
            }
            double[][] thread_ya = new double[numThreads][];
            for (int i = 0; i < numThreads; i++)
            {
                thread_ya[i] = new double[maxSearchPoints];
            }
            double[][] thread_za = new double[numThreads][];
            for (int i = 0; i < numThreads; i++)
            {
                thread_za[i] = new double[maxSearchPoints];
            }
            double[][] thread_vra = new double[numThreads][];
            for (int i = 0; i < numThreads; i++)
            {
                thread_vra[i] = new double[maxSearchPoints];
            }
            // A chunk covers at most innerloop blocks, so innerloop slots per token hold every
            // result of one chunk.
            LKNOLocalTopcutResult[][] thread_result = new LKNOLocalTopcutResult[numThreads][];
            for (int i = 0; i < numThreads; i++)
            {
                thread_result[i] = new LKNOLocalTopcutResult[innerloop];
            }
            List<int>[] thread_datclose = new List<int>[numThreads];
            for (int i = 0; i < numThreads; i++)
            {
                thread_datclose[i] = new List <int>();
            }
            List<double>[] thread_tmp = new List<double>[numThreads];
            for (int i = 0; i < numThreads; i++)
            {
                thread_tmp[i] = new List<double>();
            }
            // Chunk count is floor(N/innerloop)+1: 10,000 blocks at 2763 per chunk give 4 chunks,
            // the last covering blocks 8289 to 9999; when N divides exactly, the extra chunk is
            // empty and adds nothing. MaxDegreeOfParallelism equals the token count, so a waiting
            // chunk only spins until another chunk returns its token.
            Parallel.For(0, (int)System.Math.Floor((double)blankmodel.Xc.Length / (double)innerloop) + 1, new ParallelOptions { MaxDegreeOfParallelism = numThreads }, (int pp) =>
            {
                int tid;
                while (!concurrentThreadBag.TryTake(out tid))
                {
                    // Sleep(0) gives up the time slice while all tokens are in use.
                    Thread.Sleep(0);
                };
                int tresultCount = 0;
                // Min clamps the last chunk to the end of the block arrays.
                for (int b = pp * innerloop; b < System.Math.Min(blankmodel.Xc.Length, (pp + 1) * innerloop); b++)
                {
                    Point3d centroid = new Point3d(blankmodel.Xc[b], blankmodel.Yc[b], blankmodel.Zc[b]);
                    double[] locopt = { blankmodel.Xc[b], blankmodel.Yc[b], blankmodel.Zc[b] };
                    // Each block starts from the -99 placeholder, whose KrigingEfficiency below
                    // -98 means no search set has produced an estimate yet; if no set succeeds,
                    // the placeholder is what gets returned.
                    thread_result[tid][tresultCount] = Initialise(centroid, size, blankmodel.Den[b], blankmodel.IJK[b]);
                    // cv (lower case) receives the close-sample count from SetCloseData and
                    // becomes the result's InformingSampleCount; CV (upper case) is the value
                    // returned by Compute_krigestimate.
                    int cv = 1;
                    var parmset = 0;
                    // Accumulators restart for each block, so they sum only the improvements later
                    // search sets make over earlier ones within this block.
                    double keaccum = 0.0;
                    double seraccum = 0.0;
                    double negaccum = 0.0;
                    double? newAux1;
                    // Search sets are tried in their given order; a later set replaces the kept
                    // result only when it beats that result by more than the chosen tolerance.
                    for (int j = 0; j < numparms; j++)
                    {

                        parmset = searchParams.SearchParams[j].Parmset;
                        // The token's lists and arrays go to SetCloseData and then to Krig_Wt and
                        // Compute_krigestimate, which is why they must belong to this chunk alone.
                        krige[j, 0].SetCloseData(data.x, data.y, data.z, data.vr, locopt, data.record, data.dh, thread_datclose[tid], thread_tmp[tid], out cv, thread_xa[tid], thread_ya[tid], thread_za[tid], thread_vra[tid], null);
                        // Defaults come from the first set's helper; each is overwritten by
                        // Compute_krigestimate or KNA before any result is built from it.
                        double estValue = krige[0, 0].UNEST;
                        double estVariance = krige[0, 0].UNEST;
                        double CV = krige[0, 0].UNEST;
                        double rhs = krige[0, 0].UNEST;
                        double kvar = krige[0, 0].UNEST;
                        double sumNegWei = 0;
                        int numNeg = 0;
                        int p = -9;
                        double[] weight;
                        double[] tempweight;

                        // A set that finds fewer than its ndmin samples leaves the kept result
                        // untouched.
                        if (cv >= search[j].ndmin)
                        {
                            krige[j, 0].Krig_Wt(cv, thread_xa[tid], thread_ya[tid], thread_za[tid], out p, out weight, out tempweight);
                            // A negative p from Krig_Wt means no weights were obtained, so no
                            // estimate is built for this set.
                            if (p >= 0)
                            {
                                krige[j, 0].Compute_krigestimate(weight, tempweight, cv, thread_xa[tid], thread_ya[tid], thread_za[tid], thread_vra[tid], out estValue, out estVariance, out CV, out newAux1);

                                // KNA yields rhs, which is stored as the slope, kvar, which is
                                // stored as the kriging efficiency, and the sum of negative
                                // weights; the option branches below compare these values.
                                krige[j, 0].KNA(weight, estVariance, out rhs, out kvar, out sumNegWei, out numNeg);

                                // The first set that succeeds for this block is taken outright,
                                // with all accumulations 0, whatever the option.
                                if (thread_result[tid][tresultCount].KrigingEfficiency < -98.0)
                                {
                                    thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, 0, 0, 0, parmset, newAux1);
                                }
                                else
                                {
                                    if (_optimalParms.Option == LKNOOption.Keff)
                                    {
                                        // Example: kept efficiency 0.40, new 0.55 and tolerance
                                        // 0.10 give keffpd 0.15, so the new set is kept and
                                        // keaccum becomes 0.15.
                                        double keffpd = kvar - thread_result[tid][tresultCount].KrigingEfficiency;

                                        if (keffpd > _optimalParms.KeffChangeTol)
                                        {
                                            keaccum += keffpd;
                                            thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, keaccum, 0, 0, parmset, newAux1);
                                        }
                                    }
                                    if (_optimalParms.Option == LKNOOption.SoR)
                                    {
                                        // The slope is compared the same way: only a rise larger
                                        // than SlopeChangeTol replaces the kept result.
                                        var soraccumpd = rhs - thread_result[tid][tresultCount].Slope;

                                        if (soraccumpd > _optimalParms.SlopeChangeTol)
                                        {
                                            seraccum += soraccumpd;
                                            thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, 0, seraccum, 0, parmset, newAux1);
                                        }
                                    }
                                    if (_optimalParms.Option == LKNOOption.KeffAndSoR)
                                    {
                                        var keffpd = kvar - thread_result[tid][tresultCount].KrigingEfficiency;
                                        var soraccumpd = rhs - thread_result[tid][tresultCount].Slope;
                                        // Both gains must exceed their tolerances together; a gain
                                        // in only one leaves the kept result.
                                        if (keffpd > _optimalParms.KeffChangeTol && soraccumpd > _optimalParms.SlopeChangeTol)
                                        {
                                            keaccum += keffpd;
                                            seraccum += soraccumpd;
                                            thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, keaccum, seraccum, 0, parmset, newAux1);
                                        }
                                    }

                                    if (_optimalParms.Option == LKNOOption.SumNegativeWeights)
                                    {

                                        // Here the gain is a drop in magnitude: a kept sum of
                                        // -0.30 and a new sum of -0.10 give negpd 0.20, so the set
                                        // with smaller negative weights wins if 0.20 exceeds the
                                        // tolerance.
                                        var negpd = System.Math.Abs(thread_result[tid][tresultCount].SumNegativeWeight) - System.Math.Abs(sumNegWei);
                                        if (negpd > _optimalParms.SumNegativeWeightsChangeTol)
                                        {
                                            negaccum += negpd;
                                            thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, 0, 0, negaccum, parmset, newAux1);
                                        }
                                    }

                                    if (_optimalParms.Option == LKNOOption.SumNegAndSor)
                                    {

                                        var negpd = System.Math.Abs(thread_result[tid][tresultCount].SumNegativeWeight) - System.Math.Abs(sumNegWei);
                                        var soraccumpd = rhs - thread_result[tid][tresultCount].Slope;
                                        if (negpd > _optimalParms.SumNegativeWeightsChangeTol && soraccumpd > _optimalParms.SlopeChangeTol)
                                        {
                                            seraccum += soraccumpd;
                                            negaccum += negpd;
                                            thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, 0, seraccum, negaccum, parmset, newAux1);
                                        }
                                    }

                                    if (_optimalParms.Option == LKNOOption.SumNegAndKeff)
                                    {

                                        var negpd = System.Math.Abs(thread_result[tid][tresultCount].SumNegativeWeight) - System.Math.Abs(sumNegWei);
                                        var keffpd = kvar - thread_result[tid][tresultCount].KrigingEfficiency;
                                        if (negpd > _optimalParms.SumNegativeWeightsChangeTol && keffpd > _optimalParms.KeffChangeTol)
                                        {
                                            keaccum += keffpd;
                                            negaccum += negpd;
                                            thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, keaccum, 0, negaccum, parmset, newAux1);
                                        }
                                    }

                                    if (_optimalParms.Option == LKNOOption.AllThreeOptions)
                                    {
                                        var negpd = System.Math.Abs(thread_result[tid][tresultCount].SumNegativeWeight) - System.Math.Abs(sumNegWei);
                                        var keffpd = kvar - thread_result[tid][tresultCount].KrigingEfficiency;
                                        var soraccumpd = rhs - thread_result[tid][tresultCount].Slope;
                                        // All three gains must pass their tolerances; only
                                        // negaccum is carried into the result, and the other two
                                        // accumulations are written as 0.
                                        if (negpd > _optimalParms.SumNegativeWeightsChangeTol && keffpd > _optimalParms.KeffChangeTol && soraccumpd > _optimalParms.SlopeChangeTol)
                                        {
                                            negaccum += negpd;
                                            thread_result[tid][tresultCount] = CreateResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, estValue, estVariance, CV, cv, kvar, rhs, sumNegWei, 0, 0, negaccum, parmset, newAux1);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                CreateUnestimatedResult(centroid, size, blankmodel.Den[b], blankmodel.IJK[b], blockVariance, cv);
                            }
                        }

                    }
                    // tresultCount advances once per block whatever the outcome, so slot order
                    // within a chunk follows block order.
                    tresultCount++;
                }

                // The lock serialises appends to the shared list; chunks finish in any order, so
                // the list is not in block order.
                lock (results)
                {
                    for (int jj = 0; jj < tresultCount; jj++)
                    {
                        results.Add(thread_result[tid][jj]);

                    }
                }
                // Returning the token lets the next waiting chunk reuse these scratch buffers.
                concurrentThreadBag.Add(tid);

            });

            if (blankmodel.IsSubBlock)
            {
                results = PostProcess(results, blankmodel);
            }

            // User models keep the order in which chunks finished; other models are sorted by IJK.
            if (blankmodel.IsUserModel)
                 return results;

            return results.OrderBy(t => t.IJK);
        }

        /// <summary>
        /// Unlike Initialise, this keeps the block variance and the sample count, and sets the
        /// three accumulations to 0 instead of -99.
        /// </summary>
        private static LKNOLocalTopcutResult CreateUnestimatedResult(Point3d centroid, Size3<double> size, double den, int ijk, double blockVariance, int sampleCount)
        {
            return new LKNOLocalTopcutResult
            {
                IJK = ijk,
                Centroid = centroid,
                Size = size,
                Den = den,
                BlockVariance = blockVariance,
                Estimate = UnestimatedResultValue,
                EstimateVariance = UnestimatedResultValue,
                InformingSampleCount = sampleCount,
                Slope = UnestimatedResultValue,
                KrigingEfficiency = UnestimatedResultValue,
                SearchParmSet = -99,
                SoRAccum = 0.0,
                KeffAccum = 0.0,
                NegativeWeightImprovedAccum = 0.0,
                CV = -99.0,
                DiscretationSet = -99
            };
        }

        /// <summary>
        /// Parameter order matters: Calculate passes kvar as keff and rhs as slope, and PostProcess
        /// passes a stored result's fields in the same positions; localMaxGrade may be null.
        /// </summary>
        private static LKNOLocalTopcutResult CreateResult(Point3d centroid, Size3<double> size, double den, int ijk, double blockVariance, double est, double estv, double cv, int nsample, double keff, double slope, double sumNegWei, double keaccum, double soraccum, double negWeiAccum, int parmSet, double? localMaxGrade)
        {
            return new LKNOLocalTopcutResult
            {
                IJK = ijk,
                Centroid = centroid,
                Size = size,
                Den = den,
                BlockVariance = blockVariance,
                Estimate = est,
                EstimateVariance = estv,
                InformingSampleCount = nsample,
                Slope = slope,
                KrigingEfficiency = keff,
                SumNegativeWeight = sumNegWei,
                SearchParmSet =  parmSet,
                KeffAccum = keaccum,
                SoRAccum = soraccum,
                NegativeWeightImprovedAccum = negWeiAccum,
                CV = cv,
                LocalMaxGrade = localMaxGrade
            };
        }

        /// <summary>
        /// Only IJK, centroid, size and density are real; the estimate fields are all -99, and
        /// Calculate detects this through KrigingEfficiency.
        /// </summary>
        private static LKNOLocalTopcutResult Initialise(Point3d centroid, Size3<double> size, double den, int ijk)
        {
            return new LKNOLocalTopcutResult
            {
                IJK = ijk,
                Centroid = centroid,
                Size = size,
                Den = den,
                BlockVariance = UnestimatedResultValue,
                Estimate = UnestimatedResultValue,
                EstimateVariance = UnestimatedResultValue,
                InformingSampleCount = -99,
                Slope = UnestimatedResultValue,
                KrigingEfficiency = UnestimatedResultValue,
                SearchParmSet = -99,
                DiscretationSet = -99,
                CV = UnestimatedResultValue,
                KeffAccum = UnestimatedResultValue,
                SoRAccum = UnestimatedResultValue,
              
            };
        }

        /// <summary>
        /// Creates returns a dataset with the necessary blocks removed as defined by the user.
        /// </summary>
        /// <param name="results">dataset to be pruned.</param>
        /// <param name="_blankModel">helper class defining the user adjusted blank model</param>
        /// <returns>List of <see cref="ILKNOLocalTopcutResult"/> with blocks removed per the users advise.</returns>
        private static List<ILKNOLocalTopcutResult> PostProcess(IEnumerable<ILKNOLocalTopcutResult> results, LKNOBlankModHelper _blankModel)
        {
            // Rebuilds the results onto the blank model's cells. For each result in IJK order,
            // every consecutive blank at the head of the list with the same IJK gets a copy of
            // that result's estimates, with the blank's own centroid, size and density. For
            // example, blanks with IJK 5, 5, 7 and results with IJK 5, 7 give three rows. Results
            // with no matching blank are dropped, and matching relies on the blanks being in
            // ascending IJK order, since only the first remaining blank is ever examined.
            List<ILKNOLocalTopcutResult> nresults = new List<ILKNOLocalTopcutResult>();
            LKNOLocalTopcutResult result;

            bool condition = false;
            int resultIJK = 0;
            // ToList makes a copy, so blanks can be taken from the front with RemoveAt(0).
            var blankmodel = _blankModel.BlankModel.ToList();
            foreach (var res in results.OrderBy(v => v.IJK))
            {
                resultIJK = res.IJK;
                condition = true;
                while (condition && blankmodel.Count > 0)
                {
                    condition = false;
                    var blank = blankmodel.First();
                    if (blank.IJK == resultIJK)
                    {
                        result = CreateResult(blank.Centroid, blank.Size, blank.Density,blank.IJK , res.BlockVariance, res.Estimate, res.EstimateVariance, res.CV, res.InformingSampleCount, res.KrigingEfficiency, res.Slope, res.SumNegativeWeight,res.KeffAccum, res.SoRAccum,res.NegativeWeightImprovedAccum, res.SearchParmSet, res.LocalMaxGrade);
                        nresults.Add(result);
                        condition = true;
                        blankmodel.RemoveAt(0);
                    }
                    // Ends the loop once every blank is used; any later results then add nothing.
                    if (blankmodel.Count < 1)
                        condition = false;

                }
            }

            return nresults;
        }


        #region Helper Classes
        /// <summary>
        /// Parallel arrays built from dataSet.Values in its enumeration order, so index i in x, y,
        /// z, vr, dh and record refers to the same sample.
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
                vr = dataSet.Values.Select(v => v.Value).ToArray();
                x = dataSet.Values.Select(v => v.X).ToArray();
                y = dataSet.Values.Select(v => v.Y).ToArray();
                z = dataSet.Values.Select(v => v.Z).ToArray();
                // Drill-hole ids are trimmed, and missing ids stay null rather than becoming
                // empty.
                dh = dataSet.Values.Select(v => v.DrillHoleId == null ? null : v.DrillHoleId.Trim()).ToArray();
                // record stores each sample's original position as a double (0, 1, 2, ...), so
                // that position travels with the sample through the arrays handed to the search
                // helpers.
                record = Enumerable.Range(0, vr.Length).Select(i => (double)i).ToArray();
            }
        }
        #endregion
    }
}
