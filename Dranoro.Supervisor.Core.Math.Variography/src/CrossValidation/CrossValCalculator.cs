/*
 * Kriges an estimate at every sample location from neighbouring samples and compares it with the
 * sample's own value. Calculate copies the data set into a CrossValIntermediateData, and its
 * parallel arrays are the shared state for the run. GenerateKrigeEstimates fills est, estv and
 * numpoints in place. GenerateResultsWithStatistics then optionally back-transforms those arrays,
 * turns each point whose value and estimate both lie strictly inside the trimming limits into a
 * CrossValResult, and derives summary statistics with the private error, regression and
 * correlation helpers. Progress is reported as a fraction from 0 to 1, split into preparation,
 * estimation and statistics bands.
 */
using System;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
    public class CrossValCalculator
    {
        /// <summary>
        /// percentComplete is a fraction from 0.0 to 1.0, not a percentage, as every call in this
        /// class passes it.
        /// </summary>
        public delegate void  ReportProgress(double percentComplete, string message);

        /// <summary>
        /// The callback is optional, and every report is guarded by a null check.
        /// CrossValIntermediateData throws ArgumentException when dataSet or its Values is null.
        /// </summary>
        public static CrossValResults Calculate(CrossValDataSet dataSet, CrossValParameters crossValParams, Gslib.GslibVariogram variogram, ReportProgress reportProgressDelegate = null)
        {
            // The three bands sum to 1: 0.05 for preparation, 0.93 for kriging and 0.02 for
            // statistics.
            const double GetEstimationDataProportion = 0.05;
            const double PostEstimateCalcProportion = 0.02;
            const double generateEstimatesProgressProportion = 1.0 - PostEstimateCalcProportion - GetEstimationDataProportion;

            if (reportProgressDelegate != null)
            {
                reportProgressDelegate(0.0, "Preparing data for cross validation calculation.");
            }
            var data = new CrossValIntermediateData(dataSet);

            // Maps kriging progress into its band, so inner progress 0.5 is reported as 0.05 + 0.5
            // * 0.93 = 0.515. Inner progress 1.0 ends at 0.98, where the statistics band starts.
            ReportProgress reportEstimateProgress = (percentComplete, message) => {
                if (reportProgressDelegate != null)
                {
                    reportProgressDelegate(GetEstimationDataProportion + (percentComplete * generateEstimatesProgressProportion), message);
                }
            };
            // Point estimation only, since isMultiblock is false. It fills data in place and
            // GenerateResultsWithStatistics reads it next, so these two calls must run in this
            // order.
            GenerateKrigeEstimates(false, data, crossValParams, variogram, reportEstimateProgress);

            if (reportProgressDelegate != null)
            {
                reportProgressDelegate(1.0 - PostEstimateCalcProportion, "Calculating statistics.");
            }
            var result = GenerateResultsWithStatistics(data, crossValParams);

            if (reportProgressDelegate != null)
            {
                reportProgressDelegate(1.0, "Completed cross validation calculation.");
            }
            return result;
        }

        /// <summary>
        /// Reads the arrays filled by GenerateKrigeEstimates. When enabled, back-transformation
        /// overwrites data.vr and data.est before anything is counted, so every statistic is in
        /// back-transformed units.
        /// </summary>
        private static CrossValResults GenerateResultsWithStatistics(CrossValIntermediateData data, CrossValParameters crossValParams)
        {
            var results = new CrossValResults();

            // Running totals: nn1 counts every sample, and number1, fylower and syv cover sample
            // values inside the limits. nxv, fylower1, syv1 and varkst cover the subset whose
            // estimate is also inside them.
            int nn1 = 0;
            int nxv = 0;
            int number1 = 0;
            double fylower = 0.0;
            double syv = 0.0;
            double fylower1 = 0.0;
            double syv1 = 0.0;
            double varkst = 0.0;

            // Needs both the flag and a table; with the flag set but no table, the values stay
            // untransformed.
            if (crossValParams.ApplyBackTransformation && crossValParams.BackTransformationTable != null)
            {
                ApplyBackTransformation(crossValParams.BackTransformationTable, data, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
            }

            for (int i = 0; i < data.vr.Length; i++)
            {
                // estv holds the estimate and varOfEst holds its kriging variance.
                var vrtr = data.vr[i];
                var estv = data.est[i];
                var varOfEst = data.estv[i];
                nn1++;

                // Keep track of the actual variance from the samples
                if (vrtr != -99.0 && vrtr > crossValParams.LowerTrimmingLimit && vrtr < crossValParams.UpperTrimmingLimit)
                {
                    // -99.0 marks a missing value, and the limits are strict, so a value equal to
                    // either limit is excluded.
                    number1++;
                    fylower += vrtr;
                    syv += vrtr * vrtr;

                    // Only points with both a usable sample value and a usable estimate become
                    // results, so every result already passes the filters that the helper
                    // statistics apply again.
                    if (estv != -99.0 && estv > crossValParams.LowerTrimmingLimit && estv < crossValParams.UpperTrimmingLimit)
                    {
                        nxv++;
                        fylower1 += estv;
                        syv1 += estv * estv;
                        varkst += data.estv[i];

                        var result = results.CreateCrossValResult();
                        // record holds each sample's original index as a double, so the cast gives
                        // the index into dh.
                        result.Number = (int)data.record[i];
                        result.NumUsed = data.numpoints[i];
                        result.Estimate = estv;
                        result.EstimateVariance = varOfEst;
                        result.TrueValue = vrtr;
                        result.X = data.x[i];
                        result.Y = data.y[i];
                        result.Z = data.z[i];
                        result.DrillHoleId = data.dh[(int)data.record[i]];
                        results.AddResult(result);
                    }
                }
            }

            // Sort the result records by record number
            results.SortRecords();

            // The counts are always filled. NumberOfUnestimatedPoints also includes samples
            // rejected by trimming, not only those that kriging left empty.
            results.SummaryStats = new CrossValSummaryStats();
            results.SummaryStats.Basic = new CrossValBasicStats();
            results.SummaryStats.Basic.NumberOfEstimatedPoints = nxv;
            results.SummaryStats.Basic.NumberOfSamples = data.vr.Length;
            results.SummaryStats.Basic.NumberOfUnestimatedPoints = results.SummaryStats.Basic.NumberOfSamples - nxv;
            // The comparison is strictly greater, so with the default minimum of 10, eleven
            // estimated points are needed before Extra is created; otherwise Extra stays null.
            if (nxv > crossValParams.MinimumEstimatedPointsForSummaryStats)
            {
                // estArr holds the true sample values and krigedArr the estimates; the helpers
                // below take true values as X and estimates as Y unless the call swaps them.
                var estArr = results.Results.Select(r => r.TrueValue).ToArray();
                var krigedArr = results.Results.Select(r => r.Estimate).ToArray();
                var varArr = results.Results.Select(r => r.EstimateVariance).ToArray();

                results.SummaryStats.Extra = new CrossValExtraStats();

                var Gauquantile = Gslib.GslibUtils.Gauinv(0.025);
                var Studentquantile = TwoTailStudent_quantile(0.06, nxv - 2, Gauquantile);
                results.SummaryStats.Extra.MeanOfTrueSamples = fylower / number1;
                results.SummaryStats.Extra.MeanOfEstimates = fylower1 / nxv;
                // Population variance, computed as the mean of squares minus the squared mean; for
                // example, estimates 1, 2 and 3 give 14/3 - 4 = 0.667.
                results.SummaryStats.Extra.VarianceOfEstimates = (syv1 / nxv) - (results.SummaryStats.Extra.MeanOfEstimates * results.SummaryStats.Extra.MeanOfEstimates);
                results.SummaryStats.Extra.VarianceOfTrueSamples = (syv / number1) - (results.SummaryStats.Extra.MeanOfTrueSamples * results.SummaryStats.Extra.MeanOfTrueSamples);
                results.SummaryStats.Extra.MeanSquaredError = Mean_SqError(estArr, krigedArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
                // Errors are taken as true value minus estimate, each divided by the square root
                // of its kriging variance.
                results.SummaryStats.Extra.MeanStandardError = Mean_StdError(estArr, krigedArr, varArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
                results.SummaryStats.Extra.SdStandardError = SD_StdError(estArr, krigedArr, varArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
                results.SummaryStats.Extra.MeanKrigedVariance = varkst / nxv;
                results.SummaryStats.Extra.MeanError = Mean_Error(estArr, krigedArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
                results.SummaryStats.Extra.MeanAbsoluteError = Mean_AbsError(estArr, krigedArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
                // EstimateToTrueRegression fits estimates against true values (X = true), and
                // TrueToEstimateRegression swaps the roles.
                results.SummaryStats.Extra.EstimateToTrueRegression = LinearRegression(estArr, krigedArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
                results.SummaryStats.Extra.TrueToEstimateRegression = LinearRegression(krigedArr, estArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);

                // Correl_XY is symmetric in its arguments, so both regressions receive the same
                // coefficient.
                results.SummaryStats.Extra.TrueToEstimateRegression.Correlation = Correl_XY(krigedArr, estArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
                results.SummaryStats.Extra.EstimateToTrueRegression.Correlation = Correl_XY(estArr, krigedArr, crossValParams.LowerTrimmingLimit, crossValParams.UpperTrimmingLimit);
            }
            return results;
        }

        /// <summary>
        /// Maps sample values from transformed to raw units by exact table lookup, and maps
        /// estimates through BackTransformation.Backtr.
        /// </summary>
        private static void ApplyBackTransformation(Utils.BackTransformationTable transformationTable, CrossValIntermediateData data, double lowerLimit, double upperLimit)
        {
            // Keys are transformed values and values are the matching raw values, paired by list
            // index. A repeated transformed value keeps the raw value from the later position.
            var backTransformDict = new System.Collections.Generic.Dictionary<double, double>();
            for (int i = 0; i < transformationTable.RawValues.Count; i++)
            {
                backTransformDict[transformationTable.TransformedValues[i].Value] = transformationTable.RawValues[i].Value;
            }
        
            double[] vr_var = transformationTable.RawValues.Select(d => d.Value).ToArray();
            double[] varg = transformationTable.TransformedValues.Select(d => d.Value).ToArray();
            var backtrip = new Utils.BackTransformation(vr_var, varg, 1, 1, 0, 0);

            for (int i = 0; i < data.vr.Length; i++)
            {
                double estTransformed;
                // Uses exact double equality, so only a sample value that equals a table entry
                // exactly is found.
                if (backTransformDict.TryGetValue(data.vr[i], out estTransformed))
                {
                    data.vr[i] = estTransformed;
                    // The trimming limits are tested here on the estimate while it is still in
                    // transformed units, and the statistics loop later applies the same limits to
                    // the back-transformed values. An estimate outside them, such as an
                    // unestimated marker, is left unchanged.
                    if (data.est[i] > lowerLimit && data.est[i] < upperLimit)
                    {
                        data.est[i] = backtrip.Backtr(data.est[i]);
                    }
                }
                else
                {
                    // A sample value missing from the table sets the point's estimate to -99.0,
                    // which removes the point from the results; data.vr keeps its transformed
                    // value.
                    data.est[i] = -99.0;
                }
            }
        }

        /// <summary>
        /// Kriges every sample in turn and writes the estimate, its variance and the neighbour
        /// count into data's arrays at the sample's index. Points that are not estimated keep UNEST
        /// in est and estv, and their numpoints is left untouched.
        /// </summary>
        private static void GenerateKrigeEstimates(bool isMultiblock, CrossValIntermediateData data, CrossValParameters crossValParams, Gslib.GslibVariogram variogram, ReportProgress reportProgressDelegate = null)
        {
            const int progressUpdateChunkSize = 100;

            double percentComplete = 0.0;
            var previousReportedSample = 0;

            // Calculate update chunk for progress reporting
            // Report progress about every 1% of the samples, if more than 100 samples
            var updateSampleChunk = 0;
            var numSamples = data.record.Length;
            // With more than 100 samples, a report fires once more than numSamples/100 samples
            // have passed since the last one. For example, 250 samples give a chunk of 2, so every
            // third sample reports. With 100 or fewer samples the chunk is 0, and every sample
            // after the first reports.
            if (numSamples > 100)
            {
                updateSampleChunk = numSamples / progressUpdateChunkSize;
            }

            // The block is then forced to a single node with a single discretisation point, so
            // each estimate is a point estimate at the sample location. The reset must happen
            // before the search helper is built and before Block_Partition runs.
            var block = new Kna.BlockHelper(crossValParams.BlockParams, isMultiblock);
            InitialiseBlockForCrossValidation(block);
            var search = new Kna.OneBlockSearchHelper(crossValParams.SearchParams, block);
            // The variogram is rescaled using the sample variance, and the total sill of that
            // scaled model is what the kriging helper receives.
            var gslibVariogram = variogram.Scale(data.SampleVariance);
            block.Block_Partition();
            // x, y, z, vr and record are passed by ref and may be replaced, but dh is not. That is
            // why drill-hole IDs are looked up through record rather than by position.
            search.Setsupr(0, ref data.x, ref data.y, ref data.z, ref data.vr, ref data.record);
            search.Picksup();
            var krigHelper = new Kna.KnaOneBlockKrigHelper(block, search, gslibVariogram, gslibVariogram.TotalSill, data.SampleVariance);
           
            if (reportProgressDelegate != null)
            {
                reportProgressDelegate(percentComplete, "Generating estimates");
            }
            // Loop over all the samples
            for (int i = 0; i < data.record.Length; i++)
            {
                var ierr = 0;
                double estimateValue = krigHelper.UNEST;
                double estimateVariance = krigHelper.UNEST;
                // IniOutPut supplies the starting outputs, which are the values left in place when
                // kriging reports an error.
                krigHelper.IniOutPut(out estimateValue, out estimateVariance);

                var sampleLocation = new double[]
                    {
                        data.x[i], // loc_var(1, i)
                        data.y[i], // loc_var(2, i)
                        data.z[i], // loc_var(3, i)
                    };

                string sampleDrillHoleId = null;
                if (crossValParams.SearchParams.ExcludePointsFromSameDrillhole)
                {
                    // string.Format turns a null ID into an empty string before trimming.
                    sampleDrillHoleId = string.Format("{0}", data.dh[(int)data.record[i]]).Trim();
                }

                // Fills krigHelper.vra with the neighbours found for sampleLocation; the next
                // checks and the kriging system both use it.
                krigHelper.SetCloseData(data.x, data.y, data.z, data.vr, sampleLocation, data.record, data.dh, sampleDrillHoleId);

                // Set the esimate to NA to start with
                data.est[i] = krigHelper.UNEST;
                data.estv[i] = krigHelper.UNEST;

                // Kriging runs only when the sample value is usable and strictly inside the
                // limits, and at least ndmin neighbours were found; otherwise the point stays
                // UNEST.
                if (data.vr[i] != krigHelper.UNEST && data.vr[i] > crossValParams.LowerTrimmingLimit && data.vr[i] < crossValParams.UpperTrimmingLimit && krigHelper.vra.Length >= search.ndmin)
                {
                    krigHelper.Krig_Wt(out ierr);

                    if (ierr >= 0)
                    {
                        // With one neighbour, the estimate is that neighbour's value and only the
                        // variance is computed.
                        if (krigHelper.vra.Length == 1)
                        {
                            estimateValue = krigHelper.vra[0];
                            krigHelper.KT3D1samp(out estimateVariance);
                        }
                        else
                        {
                            krigHelper.Compute_krigestimate(krigHelper.krig_wt, krigHelper.r_mat, out estimateValue, out estimateVariance);
                        }
                    }
                    // Also reached when Krig_Wt reported an error, in which case the IniOutPut
                    // values are tested. An estimate outside the limits is discarded, leaving
                    // UNEST.
                    if (estimateValue != krigHelper.UNEST && estimateValue > crossValParams.LowerTrimmingLimit && estimateValue < crossValParams.UpperTrimmingLimit)
                    {
                        data.est[i] = estimateValue;
                        data.estv[i] = estimateVariance;
                        data.numpoints[i] = krigHelper.vra.Length;
                    }
                }

                // report progress
                percentComplete = (i + 1d) / data.record.Length;
                // previousReportedSample starts at 0, so the first report needs i to exceed the
                // chunk.
                if (reportProgressDelegate != null && i - previousReportedSample > updateSampleChunk)
                {
                    previousReportedSample = i;
                    reportProgressDelegate(percentComplete, "Generating estimates: point " + (i + 1) + " of " + data.record.Length);
                }
            }
           
            // Set % progress to indicate program is  finishing off
            percentComplete = 1.0;
            if (reportProgressDelegate != null)
            {
                reportProgressDelegate(percentComplete, "Generating estimates");
            }
        }

        /// <summary>
        /// Overwrites the geometry taken from BlockParams with a unit 1x1x1 grid at the origin.
        /// </summary>
        private static void InitialiseBlockForCrossValidation(Kna.BlockHelper block)
        {
            block.xmn = 0.0;
            block.ymn = 0.0;
            block.zmn = 0.0;
            block.nx = 1;
            block.ny = 1;
            block.nz = 1;
            block.nxyz = 1;
            block.nxy = 1;
            block.xsiz = 1.0;
            block.ysiz = 1.0;
            block.zsiz = 1.0;
            block.nxdis = 1;
            block.nydis = 1;
            block.nzdis = 1;
            block.ndb = 1;
            block.MAXDIS = 1;
        }

        /// <summary>
        /// Halved Student's t distribution quantile.
        /// </summary>
        /// <param name="p">Cumulative probability to get the quantile.</param>
        /// <param name="ndf">Degrees of freedom</param>
        /// <param name="gausquantile"></param>
        /// <returns></returns>
        private static double TwoTailStudent_quantile(double p, double ndf, double gausquantile)
        {
            double q1;
            const double PI2 = System.Math.PI / 2.0;
            const double TOL_STUDENT = 1e-10;
            const double ONE = 1.0;

            // Returns -999.0 when ndf is below 1 or p is outside [0, 1]. An ndf within 1e-10 of 2
            // uses a closed form; for example, p = 0.5 gives sqrt(2/0.75 - 2) ≈ 0.816. An ndf just
            // at 1 uses the Cauchy cotangent, and every other ndf above 1 takes the series branch.
            if (ndf < 1.0 || p > 1.0 || p < 0.0)
                return -999.0;
            else if ( System.Math.Abs(ndf- 2.0) < TOL_STUDENT)
                q1 = System.Math.Sqrt( 2.0 / ( p * ( 2.0 - p )) - 2.0);
            else if ( ndf < ONE + TOL_STUDENT )
            {
//Single degree of freedom equals Cauchy quantile
                var arg = p * PI2;
                q1 = System.Math.Cos( arg ) / System.Math.Sin( arg );
            }
            else
            {
// Code for degrees of freedom >=3
                var a = 1.0 / ( ndf - 0.5);
                var c = 48.0 / System.Math.Pow(a,2.0);
                var d = (((20700.0 * a / c - 98.0) * a - 16.0) * a + 96.36);
                var b = ( ( 94.5 / (c + d) - 3.0 ) / c + ONE ) * System.Math.Sqrt(a * PI2) * ndf;
                var x = b * p;
                var e = 2.0 / ndf;
                var y = System.Math.Pow(x,e);

                // Here x = b * p and y = x^(2/ndf); this test chooses between the normal-quantile
                // expansion and the direct formula.
                if (y > 0.05 + a)
                {
                    // The caller supplies this quantile, and p is not used to derive it.
                    x = gausquantile; //Getting the standardized normal quantile
                    y = System.Math.Pow(x,2.0);
                    if ( ndf < 5.0 )
                        d += (0.3 * (ndf - 4.5) * (x + 0.6));

                    d = (((0.05 * b * x - 5.0) * x - 7.0) *x - 2.0) * x + c + d;
                    y = ((((((0.4 * y + 6.3) * y + 36.0) * y + 94.5) / d - y - 3.0) / c + ONE) * x);
                    y = a * System.Math.Pow(y,2.0);

                    // For small y, the two-term series replaces Exp(y) - 1 to avoid the precision
                    // lost by subtracting 1 from a value near 1.
                    if (y > 0.002)
                        y = System.Math.Exp(y) - ONE;
                    else
                    
    // Approximation of e^y - 1 by y + y^2 / 2
                        y = 0.5 * System.Math.Pow(y,2.0) + y;
                }
                else
                {
                    y = ((ONE / (((ndf + 6.0) / (ndf * y) - 0.089 * b - 0.822) * (ndf + 2.0) * 3.0) + 0.5 / (ndf + 4.0)) * y - ONE) * (ndf + ONE) / (ndf + 2.0) + ONE / y;
                }

                // Both branches leave y scaled so that the quantile is sqrt(ndf * y).
                q1 = System.Math.Sqrt(ndf * y);               
            }
            return q1 ;
        }

        /// <summary>
        /// get the sum (power(array, power)) for the pairs satisfying a criteria 
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        private static double Sum_ArrPower(double[] arr, double p, double low, double up)
        {
            // Each array is filtered on its own values only, whereas Sum_XYArr and the pair counts
            // need both values inside the limits. The callers pass result arrays in which both
            // values already are inside, so all the sums cover the same points.
            var sum = 0.0;
            var numpt = arr.Length;
            for (int i = 0; i < numpt; i++)
            {
                if (arr[i] > low && arr[i] < up)
                {
                    sum = sum + System.Math.Pow(arr[i], p);
                }
            }
            return sum;
        }

        private static double Sum_XYArr(double[] arr1, double[] arr2, double low, double up)
        {
            var sum = 0.0;
            var numpt = arr1.Length;
            for (int i = 0; i < numpt; i++)
            {
                if (arr1[i] > low && arr1[i] < up && arr2[i] > low && arr2[i] < up)
                {
                    sum = sum + (arr1[i] * arr2[i]);                    
                }
            }
            return sum;
        }

        /// <summary>
        /// calculate linear regression using Y = X * m + c 
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="low"></param>
        /// <param name="up"></param>
        private static LinearRegression LinearRegression(double[] X, double[] Y, double low, double up)
        {
            // Least-squares fit of Y on X. For example, X = 1, 2, 3 and Y = 2, 4, 6 give n = 3, Σx
            // = 6, Σy = 12, Σx² = 14 and Σxy = 28, so a = 12, b = 6, m = 2 and c = (168 - 168) / 6
            // = 0.
            var lr = new LinearRegression();
            var numpt = 0;
            for (int i = 0; i < X.Length; i++)
            {
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up)
                {
                    numpt++;
                }
            }       

            double ysum = Sum_ArrPower(Y, 1.0, low, up);
            double xsum = Sum_ArrPower(X, 1.0, low, up);
            double xxsum = Sum_ArrPower(X, 2.0, low, up);
            double x2sum = Sum_ArrPower(X, 2.0, low, up);
            double xysum = Sum_XYArr(X, Y, low, up);
            double a = ((numpt * xysum) - (ysum * xsum));
            // With constant X, or with no qualifying pairs, both a and b are zero, so m and c come
            // out as NaN rather than throwing.
            double b = ((numpt * x2sum) - (xsum * xsum));
            lr.RegressionCoeffientM = (a / b);
            a = ((ysum * x2sum) - (xsum * xysum));
            lr.RegressionConstantC = (a / b);

            return lr;
        }

        private static double Correl_XY(double[] X, double[] Y, double low, double up)
        {
            // Returns 1.0 when no pair lies inside the limits.
            var corr_coeff = 1.0;
            var numpt = 0;
            for (int i = 0; i < X.Length; i++)
            {
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up)
                {
                    numpt++;
                }
            }
                
            double ysum = Sum_ArrPower(Y, 1.0, low, up);
            double xsum = Sum_ArrPower(X, 1.0, low, up);
            double y2sum = Sum_ArrPower(Y, 2.0, low, up);
            double x2sum = Sum_ArrPower(X, 2.0, low, up);
            double xysum = Sum_XYArr(X, Y, low, up);

            if (numpt > 0)
            {
                double a = ((numpt * xysum) - (xsum * ysum));
                double b = (((numpt * x2sum) - (xsum * xsum)) * ((numpt * y2sum) - (ysum * ysum)));
                // Pearson coefficient; when X or Y is constant, numerator and denominator are both
                // zero and the result is NaN.
                corr_coeff = a / System.Math.Sqrt(b);
            }
            return corr_coeff;
        }

        private static double Mean_Error(double[] X, double[] Y, double low, double up, bool useAbsoluteDifference = false)
        {
            // Averages X - Y, or |X - Y| when requested, over pairs inside the limits, and returns
            // 0 when none qualify. For example, true values 3 and 5 with estimates 4 and 4 give a
            // mean error of 0 but a mean absolute error of 1.
            var meaner = 0.0;
            var numpt = X.Length;
            var counter = 0;
            for (int i = 0; i < numpt; i++)
            {
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up)
                {
                    meaner = useAbsoluteDifference ? meaner + System.Math.Abs(X[i] - Y[i]) : meaner + X[i] - Y[i];
                    ++counter;
                }
            }
            if ( counter > 0)
            {
                meaner = meaner / Convert.ToDouble(counter);
            }
            return meaner;
        }

        private static double Mean_AbsError(double[] X, double[] Y, double low, double up)
        {
            return Mean_Error(X, Y, low, up, useAbsoluteDifference: true);
        }

        private static double Mean_SqError(double[] X, double[] Y, double low, double up)
        {
            // Mean of (X - Y)² over pairs inside the limits, or 0 when none qualify.
            var meaner = 0.0;
            var numpt = X.Length;
            var counter = 0;
            for (int i = 0; i < numpt; i++)
            {
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up)
                {
                    meaner = meaner + System.Math.Pow(X[i] - Y[i], 2.0) ;
                    ++counter;
                }
            }
            if (counter > 0)
            {
                meaner = meaner / Convert.ToDouble(counter);
            }
            return meaner;
        }

        private static double Mean_StdError(double[] X, double[] Y, double[] var, double low, double up)
        {
            var meaner = 0.0;
            var numpt = X.Length;
            var counter = 0;
            for (int i = 0; i < numpt; i++)
            {
                // Points with zero kriging variance are skipped to avoid dividing by zero, so
                // counter can be smaller here than in Mean_Error.
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up && var[i] != 0.0)
                {
                    meaner = meaner + (X[i] - Y[i]) / System.Math.Sqrt(var[i]);
                    ++counter;                   
                }
            }
            if (counter > 0)
            {
                meaner = meaner / Convert.ToDouble(counter);
            }
            return meaner;
        }

        private static double SD_StdError(double[] X, double[] Y, double[] var, double low, double up)
        {
            // Gives the square root of the mean squared standardized error, not a deviation about
            // MeanStandardError; for example, standardized errors 1 and -1 give 1 although their
            // mean is 0.
            var sder = 0.0;
            var numpt = X.Length;
            var counter = 0;
            for (int i = 0; i < numpt; i++)
            {
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up && var[i] != 0.0)
                {
                    sder = sder + (System.Math.Pow(X[i] - Y[i], 2.0)) / var[i];
                    ++counter;
                }
            }
            if (counter > 0)
            {
                sder = sder / Convert.ToDouble(counter);
            }
            sder = System.Math.Sqrt(sder);
            return sder;
        }

        /// <summary>
        /// calculate confidence interval for linear regression
        /// </summary>
        /// <param name="arr1"></param>
        /// <param name="arr2"></param>
        /// <param name="m"></param>
        /// <param name="c"></param>
        /// <param name="t"></param>
        /// <param name="low"></param>
        /// <param name="up"></param>
        private static ConfidenceInterval Confidence_I(double[] arr1, double[] arr2, double m, double c, double t, double low, double up)
        {
            // Confidence interval for the slope m. The residual standard error about Y = m X + c
            // uses counter - 2 degrees of freedom, and the half-width is t * se / sqrt(Σ(x -
            // mean)²). Points are filtered only by arr1 > low. A counter of 2 makes the divisor
            // zero, giving infinity or NaN.
            var ci = new ConfidenceInterval();
            var std_err = 0.0;
            var numpt = arr1.Length;
            var counter = 0;
            for (int i = 0; i < numpt; i++)
            {
                if (arr1[i] > low)
                {
                    var trn = arr2[i] -(m * arr1[i] + c);
                    std_err = std_err + System.Math.Pow(trn, 2.0);
                    ++counter;
                }
            }

            std_err = std_err / (counter - 2);
            std_err = System.Math.Sqrt(std_err);

            var meaner = 0.0;
            for (int i = 0; i < numpt; i++)
            {
                if (arr1[i] > low)
                {
                    meaner = meaner + arr1[i];
                }
            }
            if (counter > 0)
            {
                meaner = meaner / counter;
            }
            var sd3 = 0.0;
            for (int i = 0; i < numpt; i++)
            {
                if (arr1[i] > low)
                {
                    sd3 = sd3 + System.Math.Pow(arr1[i] - meaner, 2.0);
                }
            }
            sd3 = System.Math.Sqrt(sd3);
            var xyp = t * std_err / sd3;
            ci.Lower = m - xyp;
            ci.Upper = m + xyp;     
            ci.StandardError = std_err;
            return ci;       
        }
    }
}
