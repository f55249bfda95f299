/*
 * Estimates one block at a time by trying each search parameter set in turn and keeping the
 * kriging result that is best by the chosen criterion. PostProcess then maps the results back onto
 * the blank model's cells. Calculate is called per block with a thread number, and every scratch
 * buffer and result slot it touches is indexed by that thread, so each concurrent caller owns its
 * own row. A block's result starts as a sentinel record from Initialise. The first set that
 * produces an estimate replaces it, and later sets replace it only when their criterion improves
 * by more than the tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOCalculatorModifiedForProgressReport
    {
        public LKNOCalculatorModifiedForProgressReport()
        {

        }

        /// <summary>
        /// Sentinel stored in the numeric fields of an unestimated record. Calculate tests
        /// KrigingEfficiency &lt; -98 to tell the initial record from a real estimate.
        /// </summary>
        public const double UnestimatedResultValue = -99;
        public const double BlockNotEstimated = -99;


        /// <summary>
        /// i selects the block in blankmodel's arrays, thread picks the row of each thread_ buffer
        /// and of thread_result, and res_counter picks the slot in that row. krige is indexed
        /// [parameter set, 0] and search by parameter set, so both need at least as many entries as
        /// searchParams.SearchParams.
        /// </summary>
        public static void Calculate(int i ,int thread, int res_counter,  Data data, LKNOBlankModHelper blankmodel, double blockVariance, LKNOSearchHelper[] search, LKNOSearchParmSet searchParams,
            LKNOTopcutHelper topcut, LKNOOptimalParms _optimalParms, LKNOLocalTopcutKrigingHelper[,] krige,
            double[][] thread_xa, double[][] thread_ya, double[][] thread_za, double[][] thread_vra,
            List<int>[] thread_datclose, List<double>[] thread_tmp,
            ref LKNOLocalTopcutResult[][] thread_result
            )
        {
            //Initialise I use a dummy block model to do estimation, but I still need all the parameters requirred for
            //determination of a good local estimate (the ones in the override, and the parameter statistics)

            //Get the unestimated block parameters, you need these later.

            Utils.Size3<double> size = new Utils.Size3<double>(blankmodel.xsiz, blankmodel.ysiz, blankmodel.zsiz);
            Utils.Point3d centroid = new Utils.Point3d(blankmodel.Xc[i], blankmodel.Yc[i], blankmodel.Zc[i]);

            double[] testPoint = new double[3] { blankmodel.Xc[i], blankmodel.Yc[i], blankmodel.Zc[i] };


            // Sentinel record whose KrigingEfficiency of -99 marks that no set has produced an
            // estimate yet.
            thread_result[thread][res_counter] = Initialise(centroid, size, blankmodel.Den[i], blankmodel.IJK[i]);

            int nsample = 1;
            double exit_KrigingEfficiency = thread_result[thread][res_counter].KrigingEfficiency;
            double exit_Slope = thread_result[thread][res_counter].Slope;

            int exit_parmset = 0;
            // Running totals of the gains that caused a replacement. They are locals, so they
            // restart for each block, and each new record stores the total reached so far.
            double keff_accum = 0;
            double sor_accum = 0;
            double sumNegWei_accum = 0;
            double? maxGrade;
            int k = 0;

            // Sets are tried in array order, so on equal criteria the earlier set wins: a later
            // set must beat the stored result by strictly more than the tolerance.
            for ( k = 0; k < searchParams.SearchParams.Length; k++)//parmsetIndex/ bincounter loop
            {      //Open parset loop

                               //SearchParms for this set.
                exit_parmset = searchParams.SearchParams[k].Parmset;

                //Search for close points that are in the range of the variagram.
                krige [k,0].SetCloseData(data.x, data.y, data.z, data.vr, testPoint, data.record, data.dh,
                    thread_datclose[thread], thread_tmp[thread], out nsample,
                    thread_xa[thread], thread_ya[thread], thread_za[thread], thread_vra[thread], null);

                //NSAMPLE is the number of samples retrieved for a given block K, also known as NClose
                int totsamp = nsample;
                // SetCloseData has filled this thread's xa, ya, za and vra buffers with the
                // nsample close samples that Krig_Wt and Compute_krigestimate read. The final_
                // values start at the helper's UNEST value and only reach a stored record through
                // CreateResult.
                double final_est = krige[0, 0].UNEST;
                double final_estv = krige[0, 0].UNEST;
                double final_cv = krige[0, 0].UNEST;
                int final_exit_code = 0;
                double final_keff = krige[0, 0].UNEST ;
                double final_slope = krige[0, 0].UNEST ;
                double final_sumNegWei = 0;
                int final_cutnum = 0;
                // If there are not enough samples stop here. Default values of -99 will be in the results.
                if (totsamp >= search[k].ndmin)
                //there are enough samples within the search radius
                {
                    // Reached only with at least ndmin samples; with fewer, nothing is stored for
                    // this set and the next set is still tried.
                    double[] wt;
                    double[] wtotot;

                    //Krigeing is done at this stage
                    krige[k,0].Krig_Wt(totsamp, thread_xa[thread], thread_ya[thread], thread_za[thread],
                        out final_exit_code, out wt, out wtotot);

                    // Only a non-negative exit code from Krig_Wt leads to an estimate for this
                    // set.
                    if (final_exit_code >= 0)
                    {

                        //Pass the results back to final_est, final_estv(ariance), and final_cv
                        krige[k,0].Compute_krigestimate(wt, wtotot, totsamp, thread_xa[thread], thread_ya[thread], thread_za[thread], thread_vra[thread],
                            out final_est, out final_estv, out final_cv, out maxGrade);

                        //Calculate Keff and SoR from final_estv (estimate variance)
                        krige[k,0].KNA(wt, final_estv, out final_slope, out final_keff, out final_sumNegWei, out final_cutnum);

                        // Still the sentinel from Initialise, so the first successful set is
                        // stored unconditionally with all accumulators at 0.
                        if (thread_result[thread][res_counter].KrigingEfficiency < -98)
                        {
                            // We Have an Estimate.
                            thread_result[thread][res_counter] = CreateResult(centroid, size,
                                blankmodel.Den[i], blankmodel.IJK[i],
                                blockVariance,
                                final_est, final_estv, final_cv, totsamp, final_keff, final_slope, final_sumNegWei,
                                0, 0, 0, exit_parmset, maxGrade );

                        }
                        else
                        {  //We Have an estimate, and the previous result had an estimate

                            // Each block below tests Option against one LKNOOption value. For
                            // Keff: a stored 0.40, a new 0.50 and a tolerance of 0.05 give a gain
                            // of 0.10, so the new set replaces the record and keff_accum grows by
                            // 0.10. A gain of exactly 0.05 keeps the old record.
                            if (_optimalParms.Option == LKNOOption.Keff)
                            {
                                var kn_kn = final_keff - thread_result[thread][res_counter].KrigingEfficiency ;
                                if (kn_kn > _optimalParms.KeffChangeTol)
                                {
                                    keff_accum += kn_kn;
                                    
                                    thread_result[thread][res_counter] = CreateResult(centroid, size,
                                        blankmodel.Den[i], blankmodel.IJK[i],
                                        blockVariance,
                                        final_est, final_estv, final_cv, totsamp, final_keff, final_slope, final_sumNegWei,
                                        keff_accum, 0, 0, exit_parmset, maxGrade );
                                    

                                }
                            }

                            // The slope of regression must rise by more than SlopeChangeTol. Only
                            // sor_accum is passed on, so the new record's KeffAccum is 0.
                            if (_optimalParms.Option == LKNOOption.SoR)
                            {
                               var  sor_sor = final_slope -thread_result[thread][res_counter].Slope ;
                                if (sor_sor > _optimalParms.SlopeChangeTol)
                                {
                                    sor_accum += sor_sor;
                                    thread_result[thread][res_counter] = CreateResult(centroid, size,
                                        blankmodel.Den[i], blankmodel.IJK[i],
                                        blockVariance,
                                        final_est, final_estv, final_cv, totsamp, final_keff, final_slope, final_sumNegWei,
                                        0, sor_accum, 0, exit_parmset, maxGrade );

                                }

                            }

                            // Both gains must exceed their tolerances. A large Keff gain with a
                            // slope gain at or below its tolerance keeps the stored record.
                            if (_optimalParms.Option == LKNOOption.KeffAndSoR)
                            {
                                var keff_diff = final_keff - thread_result[thread][res_counter].KrigingEfficiency ;
                                var sor_diff = final_slope - thread_result[thread][res_counter].Slope ;
                                if (keff_diff > _optimalParms.KeffChangeTol && sor_diff > _optimalParms.SlopeChangeTol)
                                {
                                    keff_accum += keff_diff;
                                    sor_accum += sor_diff;
                                    thread_result[thread][res_counter] = CreateResult(centroid, size,
                                        blankmodel.Den[i], blankmodel.IJK[i],
                                        blockVariance,
                                        final_est, final_estv, final_cv, totsamp, final_keff, final_slope, final_sumNegWei,
                                        keff_accum, sor_accum, 0, exit_parmset, maxGrade );

                                }
                            }

                            if (_optimalParms.Option == LKNOOption.SumNegativeWeights)
                            {
                                // The gain is the drop in magnitude of the summed negative
                                // weights: a stored -0.30 and a new -0.10 give 0.30 - 0.10 = 0.20.
                                var sn_work = System.Math.Abs(thread_result[thread][res_counter].SumNegativeWeight) - System.Math.Abs(final_sumNegWei) ;
                                if (sn_work > _optimalParms.SumNegativeWeightsChangeTol)
                                {
                                    sumNegWei_accum += sn_work;
                                    thread_result[thread][res_counter] = CreateResult(centroid, size,
                                        blankmodel.Den[i], blankmodel.IJK[i],
                                        blockVariance,
                                        final_est, final_estv, final_cv, totsamp, final_keff, final_slope, final_sumNegWei,
                                        0, 0, sumNegWei_accum, exit_parmset, maxGrade );

                                }
                            }

                            if (_optimalParms.Option == LKNOOption.SumNegAndSor)
                            {
                                // Needs both a drop in negative-weight magnitude and a slope gain
                                // beyond their tolerances. Only the SoR and negative-weight totals
                                // are stored.
                                var sn_work = System.Math.Abs(thread_result[thread][res_counter].SumNegativeWeight) - System.Math.Abs(final_sumNegWei) ;
                                var sor_sor = final_slope - thread_result[thread][res_counter].Slope ;
                                if (sn_work > _optimalParms.SumNegativeWeightsChangeTol && 
                                    sor_sor > _optimalParms.SlopeChangeTol)
                                {
                                    sor_accum += sor_sor;
                                    sumNegWei_accum += sn_work;
                                    thread_result[thread][res_counter] = CreateResult(centroid, size,
                                        blankmodel.Den[i], blankmodel.IJK[i],
                                        blockVariance,
                                        final_est, final_estv, final_cv, totsamp, final_keff, final_slope, final_sumNegWei,
                                        0, sor_accum, sumNegWei_accum, exit_parmset, maxGrade );

                                }
                            }
                            if (_optimalParms.Option == LKNOOption.SumNegAndKeff)
                            {
                                // Needs both a drop in negative-weight magnitude and a Keff gain
                                // beyond their tolerances. The stored SoRAccum is 0.
                                var sn_work = System.Math.Abs(thread_result[thread][res_counter].SumNegativeWeight) - System.Math.Abs(final_sumNegWei) ;
                                var keff_diff = final_keff - thread_result[thread][res_counter].KrigingEfficiency ;
                                if (sn_work > _optimalParms.SumNegativeWeightsChangeTol && 
                                    keff_diff > _optimalParms.KeffChangeTol)
                                {
                                    keff_accum += keff_diff;
                                    sumNegWei_accum += sn_work;
                                    thread_result[thread][res_counter] = CreateResult(centroid, size,
                                        blankmodel.Den[i], blankmodel.IJK[i],
                                        blockVariance,
                                        final_est, final_estv, final_cv, totsamp, final_keff, final_slope, final_sumNegWei,
                                        keff_accum, 0, sumNegWei_accum, exit_parmset, maxGrade );

                                }
                            }
                            if (_optimalParms.Option == LKNOOption.AllThreeOptions)
                            {
                                // All three gains must exceed their tolerances. Only the
                                // negative-weight total is accumulated and passed on, and the Keff
                                // and SoR accumulators are stored as 0.
                                var sn_work = System.Math.Abs(thread_result[thread][res_counter].SumNegativeWeight) - System.Math.Abs(final_sumNegWei);
                                var keff_diff = final_keff - thread_result[thread][res_counter].KrigingEfficiency;
                                var sor_sor = final_slope - thread_result[thread][res_counter].Slope;
                                if(sn_work> _optimalParms.SumNegativeWeightsChangeTol && 
                                    keff_diff > _optimalParms.KeffChangeTol &&
                                    sor_sor > _optimalParms.SlopeChangeTol)
                                {
                                    
                                    sumNegWei_accum += sn_work; //Always accumulate
                                    thread_result[thread][res_counter] = CreateResult(centroid, size,
                                       blankmodel.Den[i], blankmodel.IJK[i],
                                       blockVariance,
                                       final_est, final_estv, final_cv, totsamp, final_keff, final_slope,final_sumNegWei,
                                       0, 0, sumNegWei_accum, exit_parmset, maxGrade );

                                }
                            }

                        } //endelse of Optimal Keff and SoR code.

                    }
                    else
                    {
                        CreateUnestimatedResult(centroid, size, blankmodel.Den[i], blankmodel.IJK[i],
                            blockVariance, totsamp);
                    }
                }

            }  //closeparsetloop

        }


        /// <summary>
        /// Merge-joins the results, sorted by IJK, with BlankModel in its stored order, so pairing
        /// relies on that order also ascending by IJK. Each output record takes its geometry and
        /// density from the cell and every statistic from the result.
        /// </summary>
        public static List<ILKNOLocalTopcutResult> PostProcess(IEnumerable<ILKNOLocalTopcutResult> results, LKNOBlankModHelper _blankModel)
        {
            List<ILKNOLocalTopcutResult> processedResults = new List<ILKNOLocalTopcutResult>();

            LKNOLocalTopcutResult result;
            bool FindMatch = false;

            int counter = 0;
            int resultsCount = 0;


            resultsCount = _blankModel.BlankModel.Count();

            //Need to work off the blockmodel, because the createresultsarray does not return a file of 9261 rows, it returns.
            //a file of about 6400 rows, because I only estimate the blocks that are in the domain only.

            List<BlankCell> smallBlk = _blankModel.BlankModel.ToList < BlankCell >();

            // Example: results 3 and 7 against cells 1, 3, 5, 7. Cell 1 is dropped, 3 pairs, and 5
            // is above 3 so the scan stops. For result 7, cell 5 is dropped and 7 pairs. A second
            // result with the same IJK finds its cell already removed and is left out.
            foreach (ILKNOLocalTopcutResult r in results.OrderBy(v => v.IJK))
            {
                counter = r.IJK;

                FindMatch = true;
                while (FindMatch && smallBlk.Count > 0)
                {
                    FindMatch = false;
                    BlankCell gp = smallBlk.First();

                    // A match happens only when the front cell has this IJK. Results with no cell
                    // at the front are dropped, and a cell whose IJK is lower than the current
                    // result is discarded so that later cells can be checked.
                    if (gp.IJK == counter)
                    {
                        Utils.Point3d centroid = gp.Centroid;
                        Utils.Size3<double> size = gp.Size;


                        result = CreateResult(centroid,
                                size,
                                gp.Density,
                                gp.IJK,
                                r.BlockVariance,
                                r.Estimate, r.EstimateVariance, r.CV, r.InformingSampleCount, r.KrigingEfficiency, r.Slope ,r.SumNegativeWeight,
                                r.KeffAccum, r.SoRAccum, r.NegativeWeightImprovedAccum, r.SearchParmSet, r.LocalMaxGrade );
                        processedResults.Add(result);
                        FindMatch = true;
                        smallBlk.RemoveAt(0);

                    }
                    else if (gp.IJK < counter)
                    {
                        FindMatch = true;
                        smallBlk.RemoveAt(0);
                    }
                    // Ends the scan once every cell is used, so any remaining results produce no
                    // output.
                    if (smallBlk.Count < 1)
                    {
                        FindMatch = false;
                    }

                }
            }

            return processedResults;
        }


        

        /// <summary>
        /// Marks a block with sentinels but keeps the sample count found. The accumulators are 0
        /// and there is no local maximum grade.
        /// </summary>
        static LKNOLocalTopcutResult CreateUnestimatedResult(Utils.Point3d centroid, Utils.Size3<double> size, double den, int ijk, double blockVariance, int sampleCount)
        {
            return new LKNOLocalTopcutResult()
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
                SearchParmSet = (int)UnestimatedResultValue,
                SoRAccum = 0,
                KeffAccum = 0,
                NegativeWeightImprovedAccum = 0,
                CV = UnestimatedResultValue,
                DiscretationSet = (int)UnestimatedResultValue,
                LocalMaxGrade = null 
                           };
        }



        /// <summary>
        /// Full record for an estimated block. Callers pass the accumulator totals that triggered
        /// the replacement and 0 for the others.
        /// </summary>
        static LKNOLocalTopcutResult CreateResult(Utils.Point3d centroid, Utils.Size3<double> size, double den, int ijk, double blockVariance,
            double est, double estv, double cv, int nsample, double keff, double slope,double sumNegWei, 
            double keaccum, double soraccum, double negWeiAccum, int parmSet, double? localMaxGrade
            )
        {
            return new LKNOLocalTopcutResult()
            {
                IJK = ijk,
                Centroid = centroid,
                Size = size,
                Den = den,
                BlockVariance = blockVariance,
                Estimate =  est,
                EstimateVariance = estv,
                InformingSampleCount = nsample,
                Slope = slope,
                KrigingEfficiency = keff,
                SumNegativeWeight = sumNegWei,
                SearchParmSet = parmSet,
                KeffAccum = keaccum,
                SoRAccum = soraccum,
                NegativeWeightImprovedAccum = negWeiAccum,
                CV = cv,
                LocalMaxGrade =localMaxGrade 
            };
        }


        /// <summary>
        /// Differs from CreateUnestimatedResult in that the sample count and the Keff and SoR
        /// accumulators are also set to the sentinel.
        /// </summary>
        static LKNOLocalTopcutResult Initialise(Utils.Point3d centroid, Utils.Size3<double> size, double den, int ijk)
        {
            return new LKNOLocalTopcutResult()
            {
                IJK = ijk,
                Centroid = centroid,
                Size = size,
                Den = den,
                BlockVariance = UnestimatedResultValue,
                Estimate = UnestimatedResultValue,
                EstimateVariance = UnestimatedResultValue,
                InformingSampleCount = (int)UnestimatedResultValue,
                Slope = UnestimatedResultValue,
                KrigingEfficiency = UnestimatedResultValue,
                SearchParmSet = (int)UnestimatedResultValue,
                DiscretationSet = (int)UnestimatedResultValue,
                CV = UnestimatedResultValue,
                KeffAccum = UnestimatedResultValue,
                SoRAccum = UnestimatedResultValue,
                LocalMaxGrade =null 
            };
        }



    }
}
