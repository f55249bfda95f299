/*
 * Summarises how sample values change across contacts between two categories in drill holes. For
 * each adjacent pair of samples in a hole that switches between the left and right categories, it
 * takes the 3-D distance from their midpoint to each sample of the two categories on its own side,
 * within MaxDistance. The pooled pairs are sorted by distance, binned for means and medians, and
 * fitted with a regression line and upper and lower envelopes, and the envelopes are compared to
 * label the boundary. Methods pass results through instance fields, so the order of calls in
 * ContactPlot matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public class ContactAnalyseHelper
    {
        #region Private members

        /// <summary>
        /// Fit range returned by LinearRegressionHelper.UpperLowerLimit and passed straight to
        /// LinearRegression; each intercept method reassigns it.
        /// </summary>
        private double[] limit = new double[2];
        private LinearRegression _linearRegression;
        private LinearRegressionLeft _linearRegLeft;
        private LinearRegressionRight _linearRegRight;
        private ContactResult _result;
        private ContactPlotMeanMed _leftMean, _rightMean, _leftMed, _rightMed;
        private List<ContactResult> _results = new List<ContactResult>();
        /// <summary>
        /// Per-bin sample counts for the left (i) and right (j) distances, filled by MaxInbin and
        /// read by Mean and Median, so MaxInbin must run first.
        /// </summary>
        private int[] NumberInBini, NumberInBinj;
        /// <summary>
        /// Accumulators for left-category distances and values (DI, ZI) and right-category ones
        /// (DJ, ZJ). Each Add to a distance list is paired with an Add to its value list, so
        /// indices stay aligned. A sample within MaxDistance of two contacts is added once per
        /// contact.
        /// </summary>
        private List<double> DI = new List<double>(),
                                  ZI = new List<double>(),
                                  DJ = new List<double>(),
                                  ZJ = new List<double>();
        private CloudArray _leftPoints, _rightPoints;
        private double[] bin = new double[1];
        /// <summary>
        /// Bin width, MaxDistance / NumberOfBin, set by ContactPlot and used by Mean and Median for
        /// bin centres.
        /// </summary>
        private double binsize;
        private String _catLeft = "", _catRight = "";
        private String _boundary;
        private int _numCatLeft, _numCatRight;
        private double loc = 0.0, intercept = 0.0, xloc = 0.0, yloc = 0.0;
        /// <summary>
        /// Midpoint of the contact being processed, set by the distance builders.
        /// </summary>
        private double xc = 0.0, yc = 0.0, zc = 0.0;
        /// <summary>
        /// di/zi and dj/zj are the arrays made from the accumulators; ContactPlot receives di and
        /// dj as arguments but reads zi and zj from these fields.
        /// </summary>
        private double[] xx, yy, di, dj, zi, zj;
        private int[,,] CatModel;
        private int ix, iy, iz;
        /// <summary>
        /// 1 makes FindIntercept find the upper envelope, and any other value the lower one.
        /// </summary>
        private int above = 1;
        private double zloc;
        /// <summary>
        /// Envelope values at the contact (distance 0) and at MaxDistance. 0 to 3 hold the left
        /// side (0 upper far, 1 upper contact, 2 lower far, 3 lower contact) and 4 to 7 the right
        /// side (4 upper contact, 5 upper far, 6 lower contact, 7 lower far). 8 and 9 are the left
        /// and right regression constants.
        /// </summary>
        private double[] bb = new double[10];
        private double[,] lu = new double[1, 4];
        public static List<ContactResult> Results = new List<ContactResult>();
        private int nxl = 1, nyl = 1, nzl = 1;
       

        #endregion private members

        #region Private methods
        /// <summary>
        /// Picks one of four labels from bb, so both intercept methods must have run. The outer
        /// test asks whether either side's regression value at the contact lies outside the other
        /// side's envelope there; e.g. a left envelope of 1.0 to 2.0 at the contact and a right
        /// constant of 2.5 make bb[1] &lt; bb[9] true. Inside each branch the label changes when,
        /// on either side, the envelope at MaxDistance lies wholly above or below the envelope at
        /// the contact.
        /// </summary>
        private string BoundaryType()
        {
            String boundary = "";
            if ((bb[4] < bb[8]) || (bb[1] < bb[9]) || (bb[9] < bb[3]) || (bb[8] < bb[6]))
            {
                boundary = "HS";
                if ((bb[7] > bb[4]) || (bb[5] < bb[6]))
                {
                    boundary = "HN";
                }
                if ((bb[0] < bb[3]) || (bb[2] > bb[1]))
                {
                    boundary = "HN";
                }
            }
            else
            {
                boundary = "N";
                if ((bb[7] > bb[4]) || (bb[5] < bb[6]))
                {
                    boundary = "S";
                }
                if ((bb[0] < bb[3]) || (bb[2] > bb[1]))
                {
                    boundary = "S";
                }
            }
            return boundary;
        }
        /// <summary>
        /// Needs at least one sample on each side; otherwise only binsize is set and the plot
        /// fields are cleared.
        /// </summary>
        private void ContactPlot(IntermediateData _intermediateDat, InputParms _inputParms, double[] di, double[] dj)
        {
            //output the grid distance plot
            int n1 = di.Length,
                n2 = dj.Length;
            // Bin width shared with Mean and Median; e.g. MaxDistance 50 with 10 bins gives 5, so
            // bin 0 is centred at 2.5.
            binsize = _inputParms.MaxDistance / _inputParms.NumberOfBin;

            // Clearing every plot field keeps GetResult from reporting values left from an earlier
            // run on this instance.
            if (n1 == 0 || n2 == 0)
            {
                _linearRegLeft = null;
                _linearRegRight = null;
                _leftPoints = null;
                _rightPoints = null;
                _leftMean = null;
                _rightMean = null;
                _leftMed = null;
                _rightMed = null;
                _boundary = null;
                return;
            }

            //sort (keyc zi) and (keyc zj). Note that zi isnt di it may be shifted 
            //differently so it cannot be included in the sorting routine

            Dsortem(0, di.Length - 1, ref di, 1, ref zi);
            // With iperm 1 each value moves with its distance. MaxInbin, Mean and Median rely on
            // this, since they treat each bin as a contiguous run of the sorted arrays.
            Dsortem(0, dj.Length - 1, ref dj, 1, ref zj);

            //count the no of data in bins and calc mean and approximate median

            int maxInBin = MaxInbin(_inputParms, di, dj);
            bin = new double[maxInBin];
            //and output results                       

            _linearRegLeft = LHSIntercept(_inputParms, di, zi);

            //want to shift the points rather than output -di

            double[] tempDI = new double[n1];
            // The left points are placed at negative distance so they sit left of the contact at
            // 0; the fit above used the positive distances.
            for (int i = 0; i < n1; i++)
            {
                tempDI[i] = -1 * di[i];
            }
            _leftPoints = Points(tempDI, zi);
            _leftMean = Mean(_inputParms, NumberInBini, zi);
            _leftMed = Median(_inputParms, NumberInBini, zi);

            _linearRegRight = RHSIntercept(_inputParms, dj, zj);
            _rightPoints = Points(dj, zj);
            _rightMean = Mean(_inputParms, NumberInBinj, zj);
            _rightMed = Median(_inputParms, NumberInBinj, zj);

            // Must come after LHSIntercept and RHSIntercept, which fill bb.
            _boundary = BoundaryType();
        }

        private double Distance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            return System.Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2) + (z1 - z2) * (z1 - z2));
        }

        /// <summary>
        /// Handles a contact where sample l-1 is left-category and sample l right-category in hole
        /// k. Walking backwards from l-1 to the first sample collects left-category samples, and
        /// walking forwards from l-1 to the hole's last sample collects right-category ones. The
        /// walks do not stop at other contacts; only category and the MaxDistance test filter
        /// samples.
        /// </summary>
        private void DistanceBuilderLeft(IntermediateData _intermediateDat, InputParms _inputParms, int k, int l)
        {
            double[] midPoint = MidPoint(_intermediateDat, l, k);
            xc = midPoint[0];
            yc = midPoint[1];
            zc = midPoint[2];

            double d;
            for (int i = l - 1; i >= 0; i--)
            {
                if (_intermediateDat.CategoryInEachHole[i,k] == _inputParms.LeftDomain)
                {
                    d = Distance(_intermediateDat.XInEachHole[i,k], _intermediateDat.YInEachHole[i,k], _intermediateDat.ZInEachHole[i,k], xc, yc, zc);

                    if (d <= _inputParms.MaxDistance)
                    {
                        DI.Add(d);
                        ZI.Add(_intermediateDat.ValueInEachHole[i,k]);
                    }
                }
            }
            for (int i = l - 1; i < _intermediateDat.NumberOfDataInEachHole[k]; i++)
            {
                if (_intermediateDat.CategoryInEachHole[i,k] == _inputParms.RightDomain)
                {
                    d = Distance(_intermediateDat.XInEachHole[i, k], _intermediateDat.YInEachHole[i, k], _intermediateDat.ZInEachHole[i, k], xc, yc, zc);

                    if (d <= _inputParms.MaxDistance)
                    {
                        DJ.Add(d);
                        ZJ.Add(_intermediateDat.ValueInEachHole[i,k]);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of DistanceBuilderLeft for a right-to-left contact: right-category samples before
        /// the contact go to DJ/ZJ and left-category samples after it go to DI/ZI. Left values
        /// therefore always land in DI, whichever way the hole crosses the contact.
        /// </summary>
        private void DistanceBuilderRight(IntermediateData _intermediateDat, InputParms _inputParms, int k, int l)
        {
            double[] midPoint = MidPoint(_intermediateDat, l, k);
            xc = midPoint[0];
            yc = midPoint[1];
            zc = midPoint[2];

            double d;

            for (int i = l - 1; i >= 0; i--)
            {
                if (_intermediateDat.CategoryInEachHole[i, k] == _inputParms.RightDomain)
                {
                    d = Distance(_intermediateDat.XInEachHole[i, k], _intermediateDat.YInEachHole[i, k], _intermediateDat.ZInEachHole[i, k], xc, yc, zc);

                    if (d <= _inputParms.MaxDistance)
                    {
                        DJ.Add(d);
                        ZJ.Add(_intermediateDat.ValueInEachHole[i, k]);
                    }
                }
            }
            for (int i = l - 1; i < _intermediateDat.NumberOfDataInEachHole[k]; i++)
            {
                if (_intermediateDat.CategoryInEachHole[i, k] == _inputParms.LeftDomain)
                {
                    d = Distance(_intermediateDat.XInEachHole[i, k], _intermediateDat.YInEachHole[i, k], _intermediateDat.ZInEachHole[i, k], xc, yc, zc);

                    if (d <= _inputParms.MaxDistance)
                    {
                        DI.Add(d);
                        ZI.Add(_intermediateDat.ValueInEachHole[i, k]);
                    }
                }
            }
        }

        private static void Dsortem(int ib, int ie, ref double[] a, int iperm, ref double[] b)
        // Double precision quicksort algorithm.
        //
        // a(source, input) -- array to be sorted of length n
        // 
        // b(input or output) -- array b is type double, is of length n
        //
        // iperm -- If iperm = 1 then permutations of array b are made identically
        //       to the permutations performed on array a.
        //
        // The sorted a(i) elements are a permutation of the input a(i) 
        // elements. The b(i) elements are permuted in the same fashion.
        // 
        // Richard C. Singleton, "Algorithm 347, An Efficient Algorithm
        // for Sorting with Minimal Storage", Communications of the ACM,
        // Vol.12, No.3, 1969, pp 185-187.      
        //

        {
            // Explicit stack of pending subranges. The smaller part is always sorted next and the
            // larger pushed, so depth stays below log2 of the length and 64 slots cover any int
            // range.
            int[] il = new int[64], iu = new int[64];

            int i, ij, m, k, lm1, l, j, iperm1;
            double aa = 0.0, tt = 0.0, t = 0.0, bb = 0.0;
            // C
            j = ie;
            k = 0;
            i = ib;
            // C     ARRAY INDEXING INCREMENTED BY 1 RELATIVE TO FORTRAN....
            iperm1 = iperm + 1;
            // C     MAKE THIS CONSISTENT WITH THE SORT ON INTEGER ARRAY
            if (iperm > 1)
            {
                // An iperm above 1 leaves b untouched, as iperm 0 does; iperm 1 makes iperm1 2,
                // which enables the b swaps.
                iperm1 = 1;
            }

            do
            {
                // Only ranges of two or more elements are partitioned; shorter ones fall through
                // to pop the next pending range.
                if ((j - i - 1) >= 0)
                {
                    // Exactly two elements need one compare-and-swap, after which the range is
                    // done.
                    if ((j - i - 1) == 0)
                    {
                        if (!(a[i] < a[j]))
                        {
                            t = a[i];
                            a[i] = a[j];
                            a[j] = t;
                            if (iperm1 != 1)
                            {
                                bb = b[i];
                                b[i] = b[j];
                                b[j] = bb;
                            }
                        }
                    }
                    else
                    {
                        // The middle element becomes pivot aa and slot i is copied into its place;
                        // slot i is overwritten once the pivot's final position is known.
                        ij = (j + i) / 2;
                        aa = a[ij];
                        a[ij] = a[i];
                        if (iperm1 != 1)
                        {
                            tt = b[ij];
                            b[ij] = b[i];
                        }
                        l = j;
                        m = i;

                        // m scans up for an element above the pivot and l scans down for one below
                        // it, and the two are swapped. Elements equal to the pivot stay in the
                        // lower part, and lm1 ends as that part's last slot.
                        while (true)
                        {
                            m = m + 1;

                            if (m > l)
                            {
                                lm1 = l;
                                break;
                            }
                            else if (!(a[m] <= aa))
                            {
                                bool crossed = false;
                                while (true)
                                {
                                    if (a[l] < aa) break;
                                    l = l - 1;
                                    if (l <= m)
                                    {
                                        crossed = true;
                                        break;
                                    }
                                }
                                if (crossed)
                                {
                                    lm1 = m - 1;
                                    break;
                                }
                                t = a[m];
                                a[m] = a[l];
                                a[l] = t;
                                if (iperm1 != 1)
                                {
                                    bb = b[m];
                                    b[m] = b[l];
                                    b[l] = bb;
                                }
                                l = l - 1;
                            }
                        }

                        // The pivot goes to lm1, its final sorted position, and the element there
                        // moves to slot i.
                        a[i] = a[lm1];
                        a[lm1] = aa;

                        if (iperm1 != 1)
                        {
                            b[i] = b[lm1];
                            b[lm1] = tt;
                        }

                        // Push the larger part and continue with the smaller; e.g. i=0, j=9, lm1=7
                        // pushes 0..6 and sorts 8..9 next.
                        if ((2 * lm1) >= (i + j))
                        {
                            il[k] = i;
                            iu[k] = lm1 - 1;
                            i = lm1 + 1;
                        }
                        else
                        {
                            il[k] = lm1 + 1;
                            iu[k] = j;
                            j = lm1 - 1;
                        }
                        k = k + 1;
                        continue;
                    }
                }
                // Pop the next pending range; an empty stack ends the sort.
                k = k - 1;
                if (k <= -1)
                    break;
                else
                {
                    i = il[k];
                    j = iu[k];
                }
            } while (true);
        }

        /// <summary>
        /// Moves intercept, passed in as the regression constant, to an envelope line of the given
        /// slope: above the data when above is 1, below otherwise. With one point the result is
        /// that point's value, because slope is zeroed before the target-0 branch recomputes it.
        /// With 2 to 199 points the line shifts by 1.645 times the root-mean-square residual. With
        /// more, bisection between the extreme offsets seeks a line with about 5% of the points
        /// strictly beyond it.
        /// </summary>
        private void FindIntercept(double[] d, double[] z, double slope, int above, ref double intercept)
        {
            int n = d.Length;

            //intercept is bracketed by the extreme offsets of the data from the line
            double top = z.Select((v, i) => v - slope * d[i]).Max();
            double bottom = z.Select((v, i) => v - slope * d[i]).Min();
            // E.g. 400 points give a target of 20. From 200 points the target is at least 10, so
            // the target-0 branch is reached only with one point.
            int target = System.Convert.ToInt32(0.05 * n);
            int test = 0;
            double stest = 0.0;
            double test1;

            if (n == 1)
            {
                intercept = z[0];
                slope = 0.0;
            }
            else if (n < 200)
            {
                stest = 0.0;
                // Mean squared residual about the line through the incoming intercept.
                for (int i = 0; i < n; i++)
                {
                    test1 = slope * d[i] + intercept;
                    stest = stest + (test1 - z[i]) * (test1 - z[i]);
                }
                stest = stest / System.Convert.ToDouble(n);
                if (above == 1)
                {
                    intercept = intercept + 1.645 * System.Math.Sqrt(stest);
                }
                if (above != 1)
                {
                    intercept = intercept - 1.645 * System.Math.Sqrt(stest);
                }
                return;
            }
            if (target == 0)
            {
                if (above == 1)
                {
                    test = MaxLoc(z);
                }
                if (above != 1)
                {
                    test = MinLoc(z);
                }
                intercept = z[test] - slope * d[test];
                return;
            }

            //restrict to 100 iterations
            for (int k = 0; k < 100; k++)
            {
                // Test the midpoint of the current bracket; counting is strict, so points exactly
                // on the line count neither way.
                stest = (top + bottom) / 2;
                test = 0;
                for (int i = 0; i < n; i++)
                {
                    test1 = slope * d[i] + stest;
                    if (above == 1 & z[i] > test1)
                    {
                        test++;
                    }
                    if ((above != 1) & z[i] < test1)
                    {
                        test++;
                    }
                }
                if (test == target)
                {
                    break;
                }
                // Too many points beyond an upper line raise its lower bound, and too few lower
                // its upper bound; the lower envelope uses the mirror rules.
                if ((above == 1) & test > target)
                {
                    bottom = stest;
                }
                if ((above == 1) & test < target)
                {
                    top = stest;
                }
                if ((above != 1) & test > target)
                {
                    top = stest;
                }
                if ((above != 1) & test < target)
                {
                    bottom = stest;
                }
            }
            // If 100 halvings never hit the target exactly, the last midpoint is kept.
            intercept = stest;
        }

        /// <summary>
        /// Copies the current plot fields into a new result, so it must follow ContactPlot; MinZ
        /// and MaxZ come from the hole data's grade range.
        /// </summary>
        private ContactResult GetResult(IntermediateData _intermediateDat)
        {
            ContactResult _result = new ContactResult
                {
                    MinZ = _intermediateDat.MinGrade,
                    MaxZ = _intermediateDat.MaxGrade,
                    CatLeft = _catLeft,
                    CatRight = _catRight,
                    NumCatLeft = _numCatLeft,
                    NumCatRight = _numCatRight,
                    LRLeft = _linearRegLeft,
                    LRRight = _linearRegRight,
                    Boundary = _boundary,
                    LPoint = _leftPoints,
                    RPoint = _rightPoints,
                    LMean = _leftMean,
                    RMean = _rightMean,
                    LMed = _leftMed,
                    RMed = _rightMed
                };
            return _result;
        }
        //max and min value(double[ ])
        private int MaxVal(int[] d)
        {
            int maxVal, i, j;

            j = d.Length;
            // Starts from d[0], so the array needs at least one element.
            maxVal = d[0];
            for (i = 1; i < j; i++)
            {
                if (maxVal < d[i])
                {
                    maxVal = d[i];
                }
            }
            return maxVal;
        }

        /// <summary>
        /// Index of the first largest value; the strict comparison keeps the earliest of ties.
        /// </summary>
        private int MaxLoc(double[] z)
        {
            int maxLoc = 0, i, j;
            double maxVal;

            j = z.Length;
            maxVal = z[0];
            for (i = 1; i < j; i++)
            {
                if (maxVal < z[i])
                {
                    maxLoc = i;
                    maxVal = z[i];
                }
            }
            return maxLoc;
        }

        /// <summary>
        /// Index of the first smallest value; the strict comparison keeps the earliest of ties.
        /// </summary>
        private int MinLoc(double[] z)
        {
            int minLoc = 0, i, j;
            double minVal;

            j = z.Length;
            minVal = z[0];
            for (i = 1; i < j; i++)
            {
                if (minVal > z[i])
                {
                    minLoc = i;
                    minVal = z[i];
                }
            }
            return minLoc;
        }

        /// <summary>
        /// Midpoint of samples l-1 and l of hole k, used as the contact position; l must be at
        /// least 1.
        /// </summary>
        private double[] MidPoint(IntermediateData _intermediateDat, int l, int k)
        {
            //consider 2 points to be spaced equally apart
            double[] midPoint = new double[3];

            midPoint[0] = (_intermediateDat.XInEachHole[l, k] + _intermediateDat.XInEachHole[l - 1,k]) * 0.5;
            midPoint[1] = (_intermediateDat.YInEachHole[l, k] + _intermediateDat.YInEachHole[l - 1,k]) * 0.5;
            midPoint[2] = (_intermediateDat.ZInEachHole[l, k] + _intermediateDat.ZInEachHole[l - 1,k]) * 0.5;

            return midPoint;
        }

        /// <summary>
        /// Fits the left distances and values and stores the regression constant in bb[8] and both
        /// envelopes in bb[0..3]. Returns three lines running from x = -MaxDistance to 0, matching
        /// the left points' negated distances. The above=1 envelope is passed as bottomLine and the
        /// other as topLine.
        /// </summary>
        private LinearRegressionLeft LHSIntercept(InputParms _inputParms, double[] d, double[] z)
        {
            limit = LinearRegressionHelper.UpperLowerLimit(d, z);
            _linearRegression = LinearRegressionHelper.LinearRegression(d, z, limit[0], limit[1]);
            // Fitted value at MaxDistance, the far end of the middle line.
            loc = _linearRegression.RegressionConstantC + _linearRegression.RegressionCoeffientM * _inputParms.MaxDistance;
            above = 1;
            intercept = _linearRegression.RegressionConstantC;
            this.bb[8] = _linearRegression.RegressionConstantC;
            FindIntercept(d, z, _linearRegression.RegressionCoeffientM, above, ref intercept);
            this.bb[1] = intercept;
            this.bb[0] = intercept + _linearRegression.RegressionCoeffientM * _inputParms.MaxDistance;

            above = 0;
            // Each envelope search starts again from the regression constant, because
            // FindIntercept updates intercept in place.
            intercept = _linearRegression.RegressionConstantC;
            FindIntercept(d, z, _linearRegression.RegressionCoeffientM, above, ref intercept);
            this.bb[3] = intercept;
            this.bb[2] = intercept + _linearRegression.RegressionCoeffientM * _inputParms.MaxDistance;

            Point2d yIPt = new Point2d(0, this.bb[1]);
            Point2d zIPt = new Point2d(0, this.bb[8]);
            Point2d tIPt = new Point2d(0, this.bb[3]);
            Point2d yPt = new Point2d(-1 * _inputParms.MaxDistance, this.bb[0]);
            Point2d zPt = new Point2d(-1 * _inputParms.MaxDistance, loc);
            Point2d tPt = new Point2d(-1 * _inputParms.MaxDistance, this.bb[2]);

            Point2d[] bottomLine = new Point2d[2] { yPt, yIPt };
            Point2d[] middleLine = new Point2d[2] { zPt, zIPt };
            Point2d[] topLine = new Point2d[2] { tPt, tIPt };

            LinearRegressionLeft linearRegLeft = new LinearRegressionLeft(bottomLine, middleLine, topLine);

            return linearRegLeft;
        }

        /// <summary>
        /// Same as LHSIntercept for the right side, filling bb[4..7] and bb[9]; its lines run from
        /// x = 0 to MaxDistance.
        /// </summary>
        private LinearRegressionRight RHSIntercept(InputParms _inputParms, double[] d, double[] z)
        {
            limit = LinearRegressionHelper.UpperLowerLimit(d, z);
            _linearRegression = LinearRegressionHelper.LinearRegression(d, z, limit[0], limit[1]);
            above = 1;
            intercept = _linearRegression.RegressionConstantC;
            this.bb[9] = _linearRegression.RegressionConstantC;
            FindIntercept(d, z, _linearRegression.RegressionCoeffientM, above, ref intercept);
            this.bb[4] = intercept;
            this.bb[5] = intercept + _linearRegression.RegressionCoeffientM * _inputParms.MaxDistance;

            above = 0;
            intercept = _linearRegression.RegressionConstantC;
            FindIntercept(d, z, _linearRegression.RegressionCoeffientM, above, ref intercept);
            this.bb[6] = intercept;
            this.bb[7] = intercept + _linearRegression.RegressionCoeffientM * _inputParms.MaxDistance;

            this.loc = _linearRegression.RegressionConstantC + _linearRegression.RegressionCoeffientM * _inputParms.MaxDistance;

            Point2d yIPt = new Point2d(0, this.bb[4]);
            Point2d zIPt = new Point2d(0, this.bb[9]);
            Point2d tIPt = new Point2d(0, this.bb[6]);
            Point2d yPt = new Point2d(_inputParms.MaxDistance, this.bb[5]);
            Point2d zPt = new Point2d(_inputParms.MaxDistance, loc);
            Point2d tPt = new Point2d(_inputParms.MaxDistance, this.bb[7]);


            Point2d[] bottomLine = new Point2d[2] { yIPt, yPt };
            Point2d[] middleLine = new Point2d[2] { zIPt, zPt };
            Point2d[] topLine = new Point2d[2] { tIPt, tPt };

            LinearRegressionRight linearRegRight = new LinearRegressionRight(bottomLine, middleLine, topLine);

            return linearRegRight;
        }

        /// <summary>
        /// Copies distances and values pair by pair into a new cloud; z must be at least as long as
        /// d.
        /// </summary>
        private CloudArray Points(double[] d, double[] z)
        {
            CloudArray points = new CloudArray(d.Length);

            for (int i = 0; i < d.Length; i++)
            {
                points.Distance[i] = d[i];
                points.Zvalues[i] = z[i];
            }

            return points;
        }

        /// <summary>
        /// Inclusive range sum; when e is below s the result is 0.
        /// </summary>
        private double SumDoubleArr(int s, int e, double[] Arr)
        {
            double sum = 0.0;

            for (int i = s; i <= e; i++)
            {
                sum += Arr[i];
            }

            return sum;
        }

        /// <summary>
        /// Inclusive range sum; Mean and Median call it with e = -1 for bin 0, which gives a start
        /// offset of 0.
        /// </summary>
        private int SumIntArray(int s, int e, int[] Arr)
        {
            int sum = 0;

            for (int i = s; i <= e; i++)
            {
                sum += Arr[i];
            }

            return sum;
        }

        /// <summary>
        /// Expects a sorted, non-empty array: odd lengths take the middle element, and even lengths
        /// average the two middle ones, e.g. indices 1 and 2 for length 4.
        /// </summary>
        private double CalMedian(double[] array)
        {
            int n = array.Length;
            double m;

            if ((n % 2) > 0)
            {
                m = array[((n + 1) / 2) - 1];
            }
            else
            {
                m = (array[(n / 2) - 1] + array[(n / 2)]) / 2;
            }

            return m;
        }

        /// <summary>
        /// Counts the sorted distances per bin into NumberInBini and NumberInBinj and returns the
        /// largest count; both arrays must be non-empty. It builds cumulative counts that stop one
        /// short of the last sample, differences them, then adds the last sample to the first bin
        /// whose upper edge reaches it. E.g. width 10, three bins and di = 2, 5, 15, 25 give
        /// cumulative counts 2, 3, 3 and differences 2, 1, 0; 25 then lands in bin 2, giving 2, 1,
        /// 1.
        /// </summary>
        private int MaxInbin(InputParms inputParms, double[] di, double[] dj)
        {
            double maxDist = inputParms.MaxDistance / inputParms.NumberOfBin;
            int n1 = di.Length;
            int n2 = dj.Length;
            NumberInBini = new int[inputParms.NumberOfBin];
            NumberInBinj = new int[inputParms.NumberOfBin];
            int k = 0, l = 0;

            for (int i = 1; i <= inputParms.NumberOfBin; i++)
            {
                // The k < n1 - 1 guard keeps di[k] in range, which is why the final sample is
                // counted separately below.
                while (di[k] <= maxDist * i & k < n1 - 1)
                {
                    k++;
                }
                while (dj[l] <= maxDist * i & l < n2 - 1)
                {
                    l++;

                }
                NumberInBini[i - 1] = k;
                NumberInBinj[i - 1] = l;
            }
            // Runs backwards so each cumulative count is differenced against its unchanged
            // predecessor.
            for (int i = inputParms.NumberOfBin - 1; i >= 1; i--)
            {
                NumberInBini[i] = NumberInBini[i] - NumberInBini[i - 1];
                NumberInBinj[i] = NumberInBinj[i] - NumberInBinj[i - 1];
            }
            // Adds one to the bin holding the last sample, or to the last bin when none is found.
            bool done = true;
            k = 0;
            while (done & k < inputParms.NumberOfBin)
            {
                if (di[n1 - 1] <= maxDist * (k + 1))
                {
                    NumberInBini[k]++;
                    done = false;
                }
                k++;
            }
            if (done)
            {
                NumberInBini[inputParms.NumberOfBin - 1]++;
            }
            l = 0;
            done = true;
            while (done & l < inputParms.NumberOfBin)
            {
                if (dj[n2 - 1] <= maxDist * (l + 1))
                {
                    NumberInBinj[l]++;
                    done = false;
                }
                l++;
            }
            if (done)
            {
                NumberInBinj[inputParms.NumberOfBin - 1]++;
            }

            return System.Math.Max(MaxVal(NumberInBini), MaxVal(NumberInBinj));

        }  
        
        /// <summary>
        /// For each bin, records the centre distance (i + 0.5) times binsize, the median of the
        /// bin's values and its count. A bin's values are the run of z that starts after all
        /// earlier bins' counts; they are copied and sorted before CalMedian. Empty bins report 0.
        /// </summary>
        private ContactPlotMeanMed Median(InputParms inputParms, int[] NumberInBin, double[] z)
        {
            ContactPlotMeanMed MedArray = new ContactPlotMeanMed(inputParms.NumberOfBin);

            for (int i = 0; i < inputParms.NumberOfBin; i++)
            {
                double temp1 = System.Convert.ToDouble(i + 1) * binsize - (binsize * 0.5);
                MedArray.Distance[i] = temp1;

                double medians = 0.0;
                if (NumberInBin[i] > 0)
                {
                    int start = SumIntArray(0, i - 1, NumberInBin);

                    double[] temp2 = new double[NumberInBin[i]];
                    for (int j = 0; j < NumberInBin[i]; j++)
                    {
                        temp2[j] = z[j + start];
                    }

                    Array.Sort(temp2);
                    medians = CalMedian(temp2);
                }

                MedArray.Centre[i] = medians;
                MedArray.InBin[i] = NumberInBin[i];
            }

            return MedArray;
        }               
        
        /// <summary>
        /// Same layout as Median, using the arithmetic mean of each bin's run of z; empty bins
        /// report 0.
        /// </summary>
        private ContactPlotMeanMed Mean(InputParms inputParms, int[] NumberInBin, double[] z)
        {
            ContactPlotMeanMed MedArray = new ContactPlotMeanMed(inputParms.NumberOfBin);

            for (int i = 0; i < inputParms.NumberOfBin; i++)
            {
                double temp1 = System.Convert.ToDouble(i + 1) * binsize - (binsize * 0.5);
                MedArray.Distance[i] = temp1;

                double means = 0.0;
                if (NumberInBin[i] > 0)
                {
                    int start = SumIntArray(0, i - 1, NumberInBin);
                    int endIndex = SumIntArray(0, i, NumberInBin) - 1;

                    means = SumDoubleArr(start, endIndex, z);
                    means /= System.Convert.ToDouble(System.Math.Max(NumberInBin[i], 1));
                }

                MedArray.Centre[i] = means;
                MedArray.InBin[i] = NumberInBin[i];
            }

            return MedArray;
        }     
        #endregion private methods

        #region Public methods
        /// <summary>
        /// Scans every hole for adjacent samples that switch between the two categories, pools the
        /// distances from all such contacts and runs one ContactPlot over them, so the list holds
        /// exactly one result. The accumulators are reset before and after, so a later call starts
        /// empty.
        /// </summary>
        private List<ContactResult> ContactAnalyseNoModel(IntermediateData _intermediateDat, InputParms _inputParms)
        {
            DI = new List<double>();
            ZI = new List<double>();
            DJ = new List<double>();
            ZJ = new List<double>();

            List<ContactResult> RE = new List<ContactResult>();

            for (int k = 0; k < _intermediateDat.NumberOfHoles; k++)
            {
                for (int l = 1; l < _intermediateDat.NumberOfDataInEachHole[k]; l++)
                {
                    // Left-then-right order along the hole; the next test catches right-then-left.
                    if (_intermediateDat.CategoryInEachHole[l, k] == _inputParms.RightDomain & _intermediateDat.CategoryInEachHole[l - 1, k] == _inputParms.LeftDomain)
                    {
                        DistanceBuilderLeft(_intermediateDat, _inputParms, k, l);
                    }
                    if (_intermediateDat.CategoryInEachHole[l, k] == _inputParms.LeftDomain & _intermediateDat.CategoryInEachHole[l - 1, k] == _inputParms.RightDomain)
                    {
                        DistanceBuilderRight(_intermediateDat, _inputParms, k, l);
                    }
                }
            }
            di = DI.ToArray();
            zi = ZI.ToArray();
            dj = DJ.ToArray();
            zj = ZJ.ToArray();

            _catLeft = _inputParms.LeftDomain;
            _catRight = _inputParms.RightDomain;
            _numCatLeft = di.Length;
            _numCatRight = dj.Length;


            ContactPlot(_intermediateDat, _inputParms, di, dj);
            _result = GetResult(_intermediateDat);
            RE.Add(_result);

            DI = new List<double>();
            DJ = new List<double>();
            ZI = new List<double>();
            ZJ = new List<double>();

            
            return RE;
        }
        #endregion public methods

        /// <summary>
        /// Splits the sorted samples by hole into fresh intermediate data and returns the
        /// single-result list from ContactAnalyseNoModel.
        /// </summary>
        public IEnumerable<ContactResult> Calculation(ContactPlotData _data, InputParms _inputParms)
        {
            List<ContactResult> Results = new List<ContactResult>();
            IntermediateData _intermediateDat = new IntermediateData();
            //_data - > IntermediateData
            _intermediateDat.SeparateDataByHole(_data.DrillHoleSortedValues);

            Results = ContactAnalyseNoModel(_intermediateDat, _inputParms);

            return Results;
        }
    }
}
