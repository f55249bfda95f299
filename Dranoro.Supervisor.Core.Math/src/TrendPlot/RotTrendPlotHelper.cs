/*
 * Builds a trend-plot table along a chosen horizontal direction. Block-model and sample centroids
 * are turned about the Z axis so that cutting slabs along rotated X means cutting across that
 * direction. Each slab gets sample grade statistics, tonnage-weighted model grades and the trace
 * of its line in unrotated coordinates. Calculator picks the reference model and derives one slice
 * table from it through SliceInterval and GetStartC. It hands that same table to the sample, model
 * and coordinate calculators, so item k of every result describes the same slice, and the Get*
 * writers then fill fixed column ranges of one 24-column array. RotTrendPlotParams normalises and
 * checks the angle and derives the widths that both the rotated slabs and the unrotated lines step
 * by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    /// <summary>
    /// All members are static and keep no state between calls; the only data shared between them is
    /// the slice table that Calculator passes along.
    /// </summary>
    public class RotTrendPlotHelper
    {
        #region Main 
        /// <summary>
        /// Returns one row per slice with 24 columns: 0 slice number, 1 sample count, 2-5 naive,
        /// naive top-cut, declustered and declustered top-cut means. Columns 6-9, 10-13 and 14-17
        /// hold mean, block count, volume and tonnes for models 1, 2 and 3. Columns 18-19 hold X,Y
        /// of the first bottom point, 20-22 hold X,Y,Z of the second and 23 holds the top Z.
        /// Columns of an absent model stay 0 because a new array starts zeroed.
        /// </summary>
        public static double[,] Calculator(RotTrendPlotIntermediateDataSet _sample, RotTrendPlotIntermediateDataSet _model1, RotTrendPlotIntermediateDataSet _model2, RotTrendPlotIntermediateDataSet _model3, RotTrendPlotParams _rotParms)
        {
            RotTrendPlotIntermediateDataSet unRotatedModel = new RotTrendPlotIntermediateDataSet();

            //check if there is model for comparison, if true then use the first available model
            if (_model1 == null && _model2 == null && _model3 == null)
            {
                throw new ArgumentNullException("Error! No block data for comparison");
            }
            else if (_model1 != null)
            {
                unRotatedModel = _model1;
            }
            else if (_model2 != null)
            {
                unRotatedModel = _model2;
            }
            else
            {
                unRotatedModel = _model3;
            }

            // This rotated copy is used only to build the table; RotModelSliceCalculator rotates
            // each model again on its own.
            RotTrendPlotIntermediateDataSet RotatedModel = RotatedBlockmodel(unRotatedModel, _rotParms);
            // Each table row is [sliceMin, sliceMax, minY, maxY, minZ, maxZ, slice number, C], and
            // every calculator below reads it by these indexes.
            IEnumerable<double[]> sliceIntervalTable = SliceInterval(unRotatedModel, RotatedModel, _rotParms);

            // Each calculator yields exactly one item per table row, in table order, which is what
            // lets the writers fill rows by a running index.
            IEnumerable<RotTrendPlotSampleSlice> sampleSlice = RotSampleMeanCalculator(_sample, _rotParms, sliceIntervalTable);
            IEnumerable<Point3d[]> slicesCoordinates = CalculateSlicesCoordinates(sliceIntervalTable, unRotatedModel, _rotParms);
            IEnumerable<PreCalculatedSlice> mod1Slice = new List<PreCalculatedSlice>();
            IEnumerable<PreCalculatedSlice> mod2Slice = new List<PreCalculatedSlice>();
            IEnumerable<PreCalculatedSlice> mod3Slice = new List<PreCalculatedSlice>();
           
            if(_model1 != null)
            {
                 mod1Slice = RotModelSliceCalculator(_model1, _rotParms, sliceIntervalTable);
            }
            if(_model2 != null)
            {
                 mod2Slice = RotModelSliceCalculator(_model2, _rotParms, sliceIntervalTable);
            }
            if (_model3 != null)
            {
                 mod3Slice = RotModelSliceCalculator(_model3, _rotParms, sliceIntervalTable);
            }

            // The row count comes from the sample result, which has one item per table row, so
            // every writer below stays within the array.
            double[,] frame = new double[sampleSlice.Count(), 24];
            GetSampleSlice(ref frame, sampleSlice);
            GetSlicesCoordinates(ref frame, slicesCoordinates);
            if (_model1 != null)
            {
                GetMod1Slice(ref frame, mod1Slice);
            }
            if (_model2 != null)
            {
                GetMod2Slice(ref frame, mod2Slice);
            }
            if (_model3 != null)
            {
                GetMod3Slice(ref frame, mod3Slice);
            }

            return frame;
        }

        private static IEnumerable<Point3d[]> CalculateSlicesCoordinates(IEnumerable<double[]> _sliceIntervalTable,
                                                    RotTrendPlotIntermediateDataSet _BlockModel, RotTrendPlotParams _rotParms)
        {
            // The box is taken over unrotated centroids, so each slice line is clipped to the
            // model's extent in original coordinates, not to the rotated slab bounds.
            BoundingBox minmaxUnrot = GetBounding(_BlockModel);

            Point3d[] slice = new Point3d[4];
            List<Point3d[]> coordinatesList = new List<Point3d[]>();
            foreach (var s in _sliceIntervalTable)
            {
                // Index 7 is this slice's line intercept C; the rotated bounds in indexes 0-5 play
                // no part here.
                double startC = s[7];
                slice = SliceCoordinate(minmaxUnrot, _rotParms, startC);
                coordinatesList.Add(slice);
            }

            return coordinatesList;
        }

        /// <summary>
        /// Writes the e-th slice into row e, columns 0-5; the sequence must not have more items
        /// than the array has rows.
        /// </summary>
        private static void GetSampleSlice(ref double[,] _results, IEnumerable<RotTrendPlotSampleSlice> _sampleSlice)
        {
            int e = 0;
            foreach (var s in _sampleSlice)
            {
                _results[e, 0] = s.SliceNumber;
                _results[e, 1] = s.SamplesCount;
                _results[e, 2] = s.NaiveMean;
                _results[e, 3] = s.NaiveTopCut;
                _results[e, 4] = s.DeclusteredMean;
                _results[e, 5] = s.DeclusteredTopCut;

                e++;
            }
        }

        /// <summary>
        /// Same pattern as the sample writer, for the first model's columns 6-9.
        /// </summary>
        private static void GetMod1Slice(ref double[,] _results, IEnumerable<PreCalculatedSlice> _mod1Slice )
        {
            int e = 0;
            foreach (var s in _mod1Slice)
            {
                _results[e, 6] = s.Mean;
                _results[e, 7] = s.Count;
                _results[e, 8] = s.Volume;
                _results[e, 9] = s.Tonnes;

                e++;
            }
        }

        /// <summary>
        /// Columns 10-13, second model.
        /// </summary>
        private static void GetMod2Slice(ref double[,] _results, IEnumerable<PreCalculatedSlice> _mod2Slice)
        {
            int e = 0;
            foreach (var s in _mod2Slice)
            {
                _results[e, 10] = s.Mean;
                _results[e, 11] = s.Count;
                _results[e, 12] = s.Volume;
                _results[e, 13] = s.Tonnes;

                e++;
            }
        }

        /// <summary>
        /// Columns 14-17, third model.
        /// </summary>
        private static void GetMod3Slice(ref double[,] _results, IEnumerable<PreCalculatedSlice> _mod3Slice)
        {
            int e = 0;
            foreach (var s in _mod3Slice)
            {
                _results[e, 14] = s.Mean;
                _results[e, 15] = s.Count;
                _results[e, 16] = s.Volume;
                _results[e, 17] = s.Tonnes;

                e++;
            }
        }

        /// <summary>
        /// Takes X and Y of the first bottom point, X, Y and Z of the second bottom point, and only
        /// Z of the third point, which lies above the first at the box top; the fourth array
        /// element is not read.
        /// </summary>
        private static void GetSlicesCoordinates(ref double[,] _results, IEnumerable<Point3d[]> _slicesCoordinates)
        {
            int e = 0;
            foreach (Point3d[] s in _slicesCoordinates)
            {
                _results[e, 18] = s[0].X;
                _results[e, 19] = s[0].Y;
                _results[e, 20] = s[1].X;
                _results[e, 21] = s[1].Y;
                _results[e, 22] = s[1].Z;
                _results[e, 23] = s[2].Z;
                e++;
            }
        }

        /// <summary>
        /// Rotates the blocks with the same matrix the table was built with. Per slice it then sums
        /// volume (product of the three sizes), tonnes (density times volume) and grade times
        /// tonnes over the blocks whose rotated centroid the slab contains. Example: two 10x10x5
        /// blocks of density 2.5 with grades 1.0 and 3.0 give volume 1000, tonnes 2500 and mean
        /// (1250 + 3750) / 2500 = 2.0.
        /// </summary>
        private static IEnumerable<PreCalculatedSlice> RotModelSliceCalculator(
               RotTrendPlotIntermediateDataSet _blockMod, RotTrendPlotParams _rotParms, IEnumerable<double[]> _sliceIntervalTable)
        {
            List<PreCalculatedSlice> mod1SliceMean = new List<PreCalculatedSlice>();
            RotTrendPlotIntermediateDataSet RotatedBlockModel = RotatedBlockmodel(_blockMod, _rotParms);

            foreach (double[] slice in _sliceIntervalTable)
            {
                PreCalculatedSlice nextSlice = new PreCalculatedSlice();
                // Index 6 is the slice number; it ends up in Centroid.
                double s = slice[6];
                double GradeXVolume, GradeXTonnes;

                foreach (RotTrendPlotIntermediateData rotBlock in RotatedBlockModel.Data)
                {
                    // The slab is bounded by the slice borders in rotated X and by the reference
                    // model's full rotated Y and Z range.
                    BoundingBox bb = new BoundingBox(slice[0], slice[1], slice[2], slice[3], slice[4], slice[5]);
                    if (bb.Contains(rotBlock.Centroid.X, rotBlock.Centroid.Y, rotBlock.Centroid.Z) == true)
                    {
                        //calculate tonnage
                        GradeXVolume = rotBlock.Size.X * rotBlock.Size.Y * rotBlock.Size.Z;
                        GradeXTonnes = rotBlock.Density * GradeXVolume;

                        //calculate mod1mean within the isolated slice
                        nextSlice.Volume += GradeXVolume;
                        nextSlice.Tonnes += GradeXTonnes;
                        // Mean holds the running grade-times-tonnes sum until the division after
                        // the loop.
                        nextSlice.Mean += (rotBlock.Grade * GradeXTonnes);
                        ++nextSlice.Count;
                    }
                }

                // The result is sum(grade*tonnes)/sum(tonnes); a slice with no tonnes gets 0, never
                // NaN.
                nextSlice.Mean = nextSlice.Tonnes > 0 ? nextSlice.Mean / nextSlice.Tonnes : 0;
                nextSlice.Centroid = s;
                mod1SliceMean.Add(nextSlice);
            }

            return mod1SliceMean;
        }

        /// <summary>
        /// Samples are rotated by the same method as blocks, so they share the slabs' rotated
        /// frame; their sizes are ignored here. Per slice it always sums grade and count, and, as
        /// the flags allow, density-weighted sums and top-cut sums with each grade capped at
        /// TopcutValue. Example: grades 2 and 8, densities 1 and 3, top cut 5 give naive 5, naive
        /// top-cut 3.5, declustered 26 / 4 = 6.5 and declustered top-cut 17 / 4 = 4.25.
        /// </summary>
        private static IEnumerable<RotTrendPlotSampleSlice> RotSampleMeanCalculator(
              RotTrendPlotIntermediateDataSet _sample, RotTrendPlotParams _rotParms, IEnumerable<double[]> _sliceIntervalTable)
        {
            List<RotTrendPlotSampleSlice> calculatedSlice = new List<RotTrendPlotSampleSlice>();
            RotTrendPlotIntermediateDataSet RotatedSample = RotatedBlockmodel(_sample, _rotParms);

            foreach (double[] slices in _sliceIntervalTable)
            {
                RotTrendPlotSampleSlice nextSlice = new RotTrendPlotSampleSlice();
                // The slice number is a whole count stored as a double, so the conversion is
                // exact.
                int s = Convert.ToInt32(slices[6]);

                // Two weight sums are kept because the declustered top-cut sum grows only when
                // both flags are set, while the declustered mean needs IsWeighted alone.
                double cumDensity1 = 0; //for declustered mean
                double cumDensity2 = 0; //for declustered topcut
                foreach (RotTrendPlotIntermediateData rotSample in RotatedSample.Data)
                {
                    BoundingBox bb = new BoundingBox(slices[0], slices[1], slices[2], slices[3], slices[4], slices[5]);
                    if (bb.Contains(rotSample.Centroid.X, rotSample.Centroid.Y, rotSample.Centroid.Z) == true)
                    {
                        //calculate naive mean within the isolated slice
                        nextSlice.NaiveMean += rotSample.Grade;
                        ++nextSlice.SamplesCount;

                        //calculate the weighted mean, if applicable
                        if (_rotParms.IsWeighted)
                        {
                            // Density is the weight here: the value carried over from the input
                            // item, which for a Datum-built sample is its weight or 1.0.
                            cumDensity1 += rotSample.Density;
                            nextSlice.DeclusteredMean += (rotSample.Grade * rotSample.Density);
                        }

                        //calculated the naive topcut mean, if applicable
                        if (_rotParms.IsTopcut)
                        {
                            // With IsTopcut off, both top-cut columns stay 0.
                            nextSlice.NaiveTopCut += System.Math.Min(rotSample.Grade, _rotParms.TopcutValue);
                        }

                        //calculate the weighted + TOP cut, if both are applicable
                        if (_rotParms.IsTopcut && _rotParms.IsWeighted)
                        {
                            nextSlice.DeclusteredTopCut += System.Math.Min(rotSample.Grade, _rotParms.TopcutValue) * rotSample.Density;
                            cumDensity2 += rotSample.Density;
                        }
                    }
                }

                // A divisor of at least 1 turns empty slices into 0.
                nextSlice.NaiveMean = nextSlice.NaiveMean / System.Math.Max(1, nextSlice.SamplesCount);
                nextSlice.NaiveTopCut = nextSlice.NaiveTopCut / System.Math.Max(1, nextSlice.SamplesCount);
                // The declustered divisors are the summed weights; a slice with none gets 0.
                nextSlice.DeclusteredMean = cumDensity1 > 0 ? nextSlice.DeclusteredMean / cumDensity1 : 0;
                nextSlice.DeclusteredTopCut = cumDensity2 > 0 ? nextSlice.DeclusteredTopCut / cumDensity2 : 0;
                nextSlice.SliceNumber = s;
                calculatedSlice.Add(nextSlice);
            }

            return calculatedSlice;
        }

        //rotate the X,Y values for blockmodel centroid(XYZ)
        private static RotTrendPlotIntermediateDataSet RotatedBlockmodel(RotTrendPlotIntermediateDataSet _BlockModel, RotTrendPlotParams _rotParms)
        {
            // Points are multiplied by the transpose of Rz(180 - Angle), giving rotX =
            // sin(Angle)*y - cos(Angle)*x and rotY = -sin(Angle)*x - cos(Angle)*y, with Z
            // unchanged. Rotated X is thus sin(Angle) times the intercept y - x*tan(90 - Angle),
            // so a rotated-X width w matches an intercept band of w / sin(Angle). Example: Angle
            // 30 maps (10, 0) to (-8.66, -5).
            double[,] Rot = new double[3, 3];

            //Rotate clockwise
            Rot = Rz(180 - _rotParms.Angle);

            //New block model coordinates
            List<RotTrendPlotIntermediateData> RotatedBlockmodel = new List<RotTrendPlotIntermediateData>();
            foreach (RotTrendPlotIntermediateData data in _BlockModel.Data)
            {
                double dX = data.Centroid.X;
                double dY = data.Centroid.Y;
                double dZ = data.Centroid.Z;

                //Perform Rotation calculation
                double rotX = Rot[0, 0] * dX + Rot[1, 0] * dY + Rot[2, 0] * dZ;
                double rotY = Rot[0, 1] * dX + Rot[1, 1] * dY + Rot[2, 1] * dZ;
                double rotZ = Rot[0, 2] * dX + Rot[1, 2] * dY + Rot[2, 2] * dZ;
                Point3d rotCentroid = new Point3d(rotX, rotY, rotZ);

                //Copy the sizes of block
                Point3d rotSize = new Point3d(data.Size.X, data.Size.Y, data.Size.Z);

                //Passback the new centroids and the same sizes for each block
                RotTrendPlotIntermediateData block = new RotTrendPlotIntermediateData(rotCentroid, rotSize, data.Grade, data.Density);
                // Each item is rebuilt through the four-argument constructor, so it keeps size,
                // grade and density and always has IsWeighted true.
                RotatedBlockmodel.Add(block);
            }

            // The set constructor reads the first item, so an empty input throws here.
            return new RotTrendPlotIntermediateDataSet(RotatedBlockmodel);
        }
        //rotate the X,Y values for sample data centroid(XYZ)
        private static RotTrendPlotIntermediateDataSet RotatedSample(RotTrendPlotIntermediateDataSet _sample, RotTrendPlotParams _rotParms)
        {
            double[,] Rot = new double[3, 3];

            //Rotate clockwise
            Rot = Rz(180 - _rotParms.Angle);

            //New block model coordinates
            List<RotTrendPlotIntermediateData> RotatedSample = new List<RotTrendPlotIntermediateData>();
            foreach (RotTrendPlotIntermediateData samp in _sample.Data)
            {
                double dX = samp.Centroid.X;
                double dY = samp.Centroid.Y;
                double dZ = samp.Centroid.Z;

                //Perform Rotation calculation
                double rotX = Rot[0, 0] * dX + Rot[1, 0] * dY + Rot[2, 0] * dZ;
                double rotY = Rot[0, 1] * dX + Rot[1, 1] * dY + Rot[2, 1] * dZ;
                double rotZ = Rot[0, 2] * dX + Rot[1, 2] * dY + Rot[2, 2] * dZ;
                Point3d rotCentroid = new Point3d(rotX, rotY, rotZ);

                //Passback the new centroids and the same sizes for each block
                Datum samp_datum = new Datum(samp.Grade, samp.Density);
                RotTrendPlotIntermediateData block = new RotTrendPlotIntermediateData(rotCentroid, samp_datum);
                RotatedSample.Add(block);
            }

            return new RotTrendPlotIntermediateDataSet(RotatedSample);
        }

        /// <summary>
        /// Slabs are cut from high rotated X downward, each XRotatedWidth wide. They start OffSet
        /// above the largest centroid and go on while the top border is still above the smallest
        /// centroid minus OffSet, so the last slab may reach past that limit. Example: rotated X 0
        /// to 100, OffSet 5, width 25 give five slabs from [80, 105] down to [-20, 5]. A zero or
        /// negative XRotatedWidth never lowers sliceMax, so the loop then ends only if it never
        /// starts.
        /// </summary>
        private static IEnumerable<double[]> SliceInterval(RotTrendPlotIntermediateDataSet _BlockModel,
                                                      RotTrendPlotIntermediateDataSet _RotModel, RotTrendPlotParams _rotParms)
        {
            //start C = y-intercept, it is to determine the starting slice borders(eg. sliceMax & sliceMin)
            //this C is unrotated space or block block data.
            double startC = GetStartC(_RotModel, _BlockModel, _rotParms);

            //min max of block model - to calculate distance of traverse
            BoundingBox minmax = GetBounding(_RotModel);

            List<double[]> sliceInterval = new List<double[]>();
            double sliceMax = minmax.MaxX + _rotParms.OffSet;
            double sliceMin;
            int numslice = 0;
            while (sliceMax > minmax.MinX - _rotParms.OffSet)
            {
                sliceMin = sliceMax - _rotParms.XRotatedWidth;
                numslice++;
                // Slice numbers start at 1 and grow as rotated X falls.
                double[] sliceBorder = new double[8] { sliceMin, sliceMax, minmax.MinY, minmax.MaxY, minmax.MinZ, minmax.MaxZ, numslice, startC };
                sliceInterval.Add(sliceBorder);
                sliceMax = sliceMin;
                // C drops by SliceWidth, the intercept step matching one XRotatedWidth in rotated
                // X, so each row's unrotated line follows its slab downward.
                startC -= _rotParms.SliceWidth;
            }

            return sliceInterval;
        }
        /// <summary>
        /// Clips the line y = tan(90 - Angle) * (x - Xmin) + C to the box of unrotated centroids
        /// and returns [first point at Zmin, second point at Zmin, first point at Zmax, fourth
        /// element]. Points are clamped into the box, so a line that misses it collapses onto the
        /// box boundary. Example: box 0-100 in X and Y, Angle 45, C -20 give (20, 0) and (100, 80).
        /// </summary>
        private static Point3d[] SliceCoordinate(BoundingBox _minmaxUnrot, RotTrendPlotParams _pararms, double C)
        {
            double Radian = (System.Math.PI / 180);

            //(90Angle) is in radian, as Y = X*(m) + C, where C = Y_Intercept
            double tanX = System.Math.Tan((90 - _pararms.Angle) * Radian);

            //unrotated boundaries of block model dimensions (unrot_X dimensions correspond to rot_Y section)
            double unrot_Xmin = _minmaxUnrot.MinX;
            double unrot_Xmax = _minmaxUnrot.MaxX;
            double unrot_Ymin = _minmaxUnrot.MinY;
            double unrot_Ymax = _minmaxUnrot.MaxY;
            double unrot_Zmin = _minmaxUnrot.MinZ;
            double unrot_Zmax = _minmaxUnrot.MaxZ;

            //initialize for slicer XY values
            double min1stX, min2ndX, max1stY, max2ndY;
            Point3d min1stXY = new Point3d(0, 0, 0);
            Point3d min2ndXY = new Point3d(0, 0, 0);
            Point3d max1stXY = new Point3d(0, 0, 0);
            Point3d max2ndXY = new Point3d(0, 0, 0);

            // For angles the argument constructors accept, tanX is never 0, since 85-95 is
            // rejected; at exactly 0 neither branch would run and all points would stay at the
            // origin.
            if (tanX > 0)
            {
                // Rising line: the first point lies on the left or bottom edge, the second on the
                // top or right edge.
                max1stY = C;
                if (max1stY > unrot_Ymax) { max1stY = unrot_Ymax; }
                if (max1stY < unrot_Ymin) { max1stY = unrot_Ymin; }

                max2ndY = (tanX * (unrot_Xmax - unrot_Xmin)) + C;
                if (max2ndY > unrot_Ymax) { max2ndY = unrot_Ymax; }
                if (max2ndY < unrot_Ymin) { max2ndY = unrot_Ymin; }

                double Xmin51X = ((unrot_Ymin - C) / tanX);   //intersection to ymin in 51X = x-intercept
                if (Xmin51X < 0) { Xmin51X = 0; }
                double Xmin52X = ((unrot_Ymax - C) / tanX);  //intersection to ymax in 52X
                if (Xmin52X > (unrot_Xmax - unrot_Xmin)) { Xmin52X = (unrot_Xmax - unrot_Xmin); }

                // Clamping to [Xmin, Xmax] keeps each point on the box even when the line meets
                // Ymin or Ymax outside it.
                min1stX = (Xmin51X) + unrot_Xmin;
                if (min1stX < unrot_Xmin) { min1stX = unrot_Xmin; }
                if (min1stX > unrot_Xmax) { min1stX = unrot_Xmax; }
                min2ndX = (Xmin52X) + unrot_Xmin;
                if (min2ndX > unrot_Xmax) { min2ndX = unrot_Xmax; }
                if (min2ndX < unrot_Xmin) { min2ndX = unrot_Xmin; }

                // Z comes from the box, so every slice trace spans the full centroid height.
                min1stXY = new Point3d(min1stX, max1stY, unrot_Zmin);
                min2ndXY = new Point3d(min2ndX, max2ndY, unrot_Zmin);
                max1stXY = new Point3d(min1stX, max1stY, unrot_Zmax);
                max1stXY = new Point3d(min1stX, max1stY, unrot_Zmax);
            }

            // Falling line: moving toward larger X it meets Ymax first and Ymin second, so the
            // first point lies on the left or top edge and the second on the bottom or right edge.
            if (tanX < 0)
            {
                max1stY = C;
                if (max1stY > unrot_Ymax) { max1stY = unrot_Ymax; }
                if (max1stY < unrot_Ymin) { max1stY = unrot_Ymin; }

                max2ndY = (tanX * (unrot_Xmax - unrot_Xmin)) + C;
                if (max2ndY > unrot_Ymax) { max2ndY = unrot_Ymax; }
                if (max2ndY < unrot_Ymin) { max2ndY = unrot_Ymin; }

                double Xmin51X = (unrot_Ymax - C) / tanX;   //intersection to ymax in 51X = x-intercept
                if (Xmin51X < 0) { Xmin51X = 0; }
                double Xmin52X = (unrot_Ymin - C) / tanX;  //intersection to ymin in 52X
                if (Xmin52X > (unrot_Xmax - unrot_Xmin)) { Xmin52X = (unrot_Xmax - unrot_Xmin); }

                min1stX = (Xmin51X) + unrot_Xmin;
                if (min1stX < unrot_Xmin) { min1stX = unrot_Xmin; }
                if (min1stX > unrot_Xmax) { min1stX = unrot_Xmax; }
                min2ndX = (Xmin52X) + unrot_Xmin;
                if (min2ndX > unrot_Xmax) { min2ndX = unrot_Xmax; }
                if (min2ndX < unrot_Xmin) { min2ndX = unrot_Xmin; }

                min1stXY = new Point3d(min1stX, max1stY, unrot_Zmin);
                min2ndXY = new Point3d(min2ndX, max2ndY, unrot_Zmin);
                max1stXY = new Point3d(min1stX, max1stY, unrot_Zmax);
                max1stXY = new Point3d(min1stX, max1stY, unrot_Zmax);
            }

            Point3d[] coordinate = new Point3d[4] { min1stXY, min2ndXY, max1stXY, max2ndXY };
            return coordinate;
        }

        #endregion
        #region Helper

        //get bounding box of Rotated Model
        private static BoundingBox GetBounding(RotTrendPlotIntermediateDataSet _RotModel)
        {
            // Bounds come from centroids only, not block extents. First() throws on an empty Data
            // sequence. It is used both on rotated data for slab borders and on unrotated data for
            // line clipping.
            BoundingBox minmax = new BoundingBox();
            double minX = _RotModel.Data.First().Centroid.X;
            double minY = _RotModel.Data.First().Centroid.Y;
            double minZ = _RotModel.Data.First().Centroid.Z;
            double maxX = _RotModel.Data.First().Centroid.X;
            double maxY = _RotModel.Data.First().Centroid.Y;
            double maxZ = _RotModel.Data.First().Centroid.Z;

            foreach (RotTrendPlotIntermediateData block in _RotModel.Data)
            {
                double bCheckBounds = block.Centroid.X;
                if (bCheckBounds <= minX) { minX = bCheckBounds; }
                if (bCheckBounds >= maxX) { maxX = bCheckBounds; }

                bCheckBounds = block.Centroid.Y;
                if (bCheckBounds <= minY) { minY = bCheckBounds; }
                if (bCheckBounds >= maxY) { maxY = bCheckBounds; }

                bCheckBounds = block.Centroid.Z;
                if (bCheckBounds <= minZ) { minZ = bCheckBounds; }
                if (bCheckBounds >= maxZ) { maxZ = bCheckBounds; }
            }

            minmax = new BoundingBox(minX, maxX, minY, maxY, minZ, maxZ);

            return minmax;
        }

        //get Y intercept for Calculator, this function gets the slices start location from X axis i.e C in Y = X*m + C;
        private static double GetStartC(RotTrendPlotIntermediateDataSet _rotModel,
                                       RotTrendPlotIntermediateDataSet _unrotModel, RotTrendPlotParams _pararms)
        {
            // Finds the centroid with the largest rotated X, which also has the largest intercept
            // since rotated X is sin(Angle) times it. Returns that centroid's intercept measured
            // at the smallest unrotated X, lowered by half a SliceWidth. Example: Angle 45 and
            // input width 25 give tanX 1 and SliceWidth 35.36; a top point at (60, 80) with
            // smallest X 0 gives 80 - 60 - 17.68 = 2.32.
            double[] trivialArray = new double[2];
            double Radian = (System.Math.PI / 180);

            //Get Start C
            //angle needs to be converted to radian
            double tanX = System.Math.Tan((90 - _pararms.Angle) * Radian);

            double[] rot_westEast = _rotModel.Data.Select(v => v.Centroid.X).ToArray();
            double[] unrot_northSouth = _unrotModel.Data.Select(v => v.Centroid.Y).ToArray();
            double[] unrot_westEast = _unrotModel.Data.Select(v => v.Centroid.X).ToArray();
            //sort the unrot_X dimensions,  although it is the unrot X direction...
            //it is the one that will determine the way to QSlice in rot Y axis.
            Dsortem(ref unrot_westEast, 2, ref unrot_northSouth, ref rot_westEast, ref trivialArray, ref trivialArray, ref trivialArray, ref trivialArray, ref trivialArray);
            // With iperm 2 only unrot_northSouth and rot_westEast move along, so the shared
            // trivialArray in the later slots is never touched; after this sort the first entry is
            // the smallest unrotated X.
            double unrot_XminS = unrot_westEast[0];

            //sort rot_X dimensions, to obtain MinY, and MaxY for the start of Qslider, fro the function SliceCoordinate.
            Dsortem(ref rot_westEast, 2, ref unrot_westEast, ref unrot_northSouth, ref trivialArray, ref trivialArray, ref trivialArray, ref trivialArray, ref trivialArray);
            // The second sort orders by rotated X and carries both unrotated arrays, so their last
            // entries belong to the same centroid, the one with the largest rotated X; among ties
            // the sort decides which one is last.
            double startC = unrot_northSouth[unrot_northSouth.Length - 1] - (tanX * (unrot_westEast[unrot_westEast.Length - 1] - unrot_XminS)) - (0.5 * _pararms.SliceWidth);
            return startC;
        }

        // produces the rotation matrix
        private static double[,] Rz(double angle)
        {
            // Builds the counterclockwise rotation about Z for an angle in degrees;
            // RotatedBlockmodel applies it transposed, which turns points the opposite way.
            double[,] rotmat = new double[3, 3];
            //convert angle from degree to radian
            double Radian = (System.Math.PI / 180);
            angle = angle * Radian;
            //(it's 180-angle) instead of just angle because it's a negative rotation about the Z-axis.

            rotmat[0, 0] = System.Math.Cos(angle);
            rotmat[0, 1] = -1.0 * System.Math.Sin(angle);
            rotmat[0, 2] = 0.0;

            rotmat[1, 0] = System.Math.Sin(angle);
            rotmat[1, 1] = System.Math.Cos(angle);
            rotmat[1, 2] = 0.0;

            rotmat[2, 0] = 0.0;
            rotmat[2, 1] = 0.0;
            rotmat[2, 2] = 1.0;

            return rotmat;
        }

        //sorts a in ascending order and applies the same reordering to the first iperm companion arrays (b..h);
        //iperm above 7 sorts a only, a negative iperm carries all seven companions
        private static void Dsortem(ref double[] a, int iperm, ref double[] b, ref double[] c, ref double[] d, ref double[] e, ref double[] f, ref double[] g, ref double[] h)
        {
            // Iterative quicksort: the middle value is the pivot, values are swapped in pairs from
            // both ends toward the middle, and pending ranges wait on an explicit stack. Every
            // carried array must be at least as long as a, or an index goes out of range.
            double[][] companions = new double[][] { b, c, d, e, f, g, h };
            int companionCount = iperm > 7 ? 0 : (iperm < 0 ? 7 : iperm);
            double[] pivotCompanions = new double[7];
            // 64 slots suffice because the larger part is pushed and the smaller one processed
            // next, so at most about log2 of the length ranges are ever pending.
            int[] lowStack = new int[64];
            int[] highStack = new int[64];
            int top = 0;
            int low = 0;
            // An empty array gives high -1, so nothing is sorted and the first pop ends the loop.
            int high = a.Length - 1;

            while (true)
            {
                if (high - low >= 2)
                {
                    //take the middle value as pivot and move the first value into its place
                    int mid = (high + low) / 2;
                    double pivot = a[mid];
                    // Copying a[low] into the middle frees slot low for the final pivot exchange;
                    // the stale copy left there is overwritten then.
                    a[mid] = a[low];
                    for (int k = companionCount - 1; k >= 0; k--)
                    {
                        pivotCompanions[k] = companions[k][mid];
                        companions[k][mid] = companions[k][low];
                    }

                    int i = low;
                    int j = high;
                    while (true)
                    {
                        // i skips values not above the pivot; j then walks down past values not
                        // below it, and if j reaches i the scans have met, and j is set to the
                        // last slot of the low part.
                        i++;
                        if (i > j) break;
                        if (a[i] <= pivot) continue;

                        bool met = false;
                        while (!(a[j] < pivot))
                        {
                            j--;
                            if (j <= i)
                            {
                                met = true;
                                break;
                            }
                        }
                        if (met)
                        {
                            j = i - 1;
                            break;
                        }

                        // Exchanges a value above the pivot at i with one below it at j, then both
                        // scans go on.
                        SwapEntries(a, companions, companionCount, i, j);
                        j--;
                    }

                    //put the pivot in its final place
                    a[low] = a[j];
                    a[j] = pivot;
                    for (int k = companionCount - 1; k >= 0; k--)
                    {
                        companions[k][low] = companions[k][j];
                        companions[k][j] = pivotCompanions[k];
                    }

                    //keep the larger part for later and go on with the smaller one
                    if (2 * j >= low + high)
                    {
                        lowStack[top] = low;
                        highStack[top] = j - 1;
                        low = j + 1;
                    }
                    else
                    {
                        lowStack[top] = j + 1;
                        highStack[top] = high;
                        high = j - 1;
                    }
                    top++;
                    continue;
                }

                // A range of two is ordered with one compare, ranges of one or none need nothing,
                // and the next pending range is popped.
                if (high - low == 1 && !(a[low] < a[high]))
                {
                    SwapEntries(a, companions, companionCount, low, high);
                }

                top--;
                if (top < 0) break;
                low = lowStack[top];
                high = highStack[top];
            }
        }

        /// <summary>
        /// Swaps positions i and j in a and in the first companionCount carried arrays, so each row
        /// of values stays together.
        /// </summary>
        private static void SwapEntries(double[] a, double[][] companions, int companionCount, int i, int j)
        {
            double t = a[i];
            a[i] = a[j];
            a[j] = t;
            for (int k = companionCount - 1; k >= 0; k--)
            {
                t = companions[k][i];
                companions[k][i] = companions[k][j];
                companions[k][j] = t;
            }
        }
        #endregion 
    }

    #region Rot TrendPlot Data Structure

    /// <summary>
    /// One sample or block: centroid, size, grade and density, where density is the weight in
    /// sample means and the tonnage factor for blocks.
    /// </summary>
    public class RotTrendPlotIntermediateData
    {
        /// <summary>
        /// Unit size given to items built without a size.
        /// </summary>
        private Point3d _size = new Point3d(1.0, 1.0, 1.0);
        public Point3d Centroid { get; set; }
        public Point3d Size { get; set; }
        public double Grade { get; set; }
        public double Density { get; set; }
        public bool IsWeighted { get; set; }

        /// <summary>
        /// Always sets IsWeighted to true, whatever the values.
        /// </summary>
        public RotTrendPlotIntermediateData(Point3d _centroid, Point3d _size, double _grade, double _density)
        {
            Centroid = _centroid;
            Size = _size;
            Grade = _grade;
            Density = _density;
            this.IsWeighted = true;
        }

        /// <summary>
        /// Density is the datum weight only when the datum is weighted, else 1.0, so unweighted
        /// samples count equally in declustered means.
        /// </summary>
        public RotTrendPlotIntermediateData(Point3d _centroid, Datum _datum)
        {
            Centroid = _centroid;
            Size = _size;
            Grade = _datum.Value;
            IsWeighted = _datum.IsWeighted;
            this.Density = IsWeighted == true ? _datum.Weight : 1.0;
        }

        /// <summary>
        /// Leaves IsWeighted false and sets density to 1.0.
        /// </summary>
        public RotTrendPlotIntermediateData(Point3d _centroid, double _grade)
        {
            Centroid = _centroid;
            Size = _size;
            Grade = _grade;
            Density = 1.0;
        }

        public RotTrendPlotIntermediateData()
        {
        }
    }

    public class RotTrendPlotIntermediateDataSet
    {
        public IEnumerable<RotTrendPlotIntermediateData> Data { get; set; }

        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
        public double MinZ { get; set; }
        public double MaxZ { get; set; }
        public bool IsWeighted { get; set; }

        /// <summary>
        /// Copies IsWeighted from the first item, so an empty sequence throws
        /// InvalidOperationException here.
        /// </summary>
        public RotTrendPlotIntermediateDataSet(IEnumerable<RotTrendPlotIntermediateData> data)
        {
            this.Data = data;
            var _data = this.Data.First();
            IsWeighted = _data.IsWeighted;
        }

        /// <summary>
        /// Leaves Data null; Calculator creates one only as a placeholder that is replaced before
        /// use or followed by an exception.
        /// </summary>
        public RotTrendPlotIntermediateDataSet()
        {
        }
    }

    /// <summary>
    /// Fields sharing names with constructor parameters are hidden by them inside those
    /// constructors; the second constructor reads the fields _isTopcut (false) and _topcutValue
    /// (1000000000).
    /// </summary>
    public class RotTrendPlotParams
    {
        private double _angle;
        private double _sliceWidth = 25.0;
        private double _topcutValue = 1000000000.0;
        private bool _isTopcut;
        private bool _isWeighted;

        public double Angle { get; set; }

        public double SliceWidth { get; set; }

        public double XRotatedWidth { get; set; }

        public int Numslice { get; set; }

        public double OffSet { get; set; }

        public double TopcutValue { get; set; }

        public bool IsTopcut { get; set; }

        public bool IsWeighted { get; set; }

        public Point3d SubBlock { get; set; }

        /// <summary>
        /// The angle is normalised into [0, 180), because a direction and its opposite give the
        /// same slices. Angles below 5, above 175 and between 85 and 95 exclusive are rejected.
        /// </summary>
        public RotTrendPlotParams(double _angle, double _sliceWidth, Point3d _subBlock, double _topcutValue, bool _isWeighted)
        {
            // Example: -30 stays -30 after %, becomes 330 after the add and 150 after the fold;
            // 200 folds to 20, and 270 folds to 90 and is rejected.
            _angle %= 360.0;
            if (_angle < 0.0)
            {
                _angle += 360.0;
            }
            if (_angle >= 180.0)
            {
                _angle -= 180.0;
            }
            if (_angle < 5.0 || _angle > 175.0)
            {
                throw new ArgumentException("Angle too close to North-South direction! X trend plot should be used");
            }
            if (_angle > 85.0 && _angle < 95.0)
            {
                throw new ArgumentException("Angle too close to West-East direction! Y trend plot should be used");
            }

            Angle = _angle;
            // Converts the perpendicular width into the intercept step used by GetStartC and
            // SliceInterval; 25 at 30 degrees gives 50, and at 5 degrees about 287.
            SliceWidth = _sliceWidth / System.Math.Abs(System.Math.Sin(_angle * System.Math.PI / 180.0)); // Equivalent slice width along
                                                                                     // chosen direction 
            SubBlock = _subBlock;
            // This constructor always enables the top cut.
            IsTopcut = true;
            TopcutValue = _topcutValue;
            IsWeighted = _isWeighted;
            // The unconverted width is the slab width in rotated X, where distances stay true
            // because rotation keeps lengths.
            XRotatedWidth = _sliceWidth;
            // Pads both ends of the rotated X range in SliceInterval; SubBlock.Y 10 at 30 degrees
            // gives 2.5.
            OffSet = 0.5 * SubBlock.Y * System.Math.Abs(System.Math.Sin(Angle * System.Math.PI / 180.0));
        }

        public RotTrendPlotParams(double _angle, double _sliceWidth, Point3d _subBlock, bool _isWeighted)
        {
            _angle %= 360.0;
            if (_angle < 0.0)
            {
                _angle += 360.0;
            }
            if (_angle >= 180.0)
            {
                _angle -= 180.0;
            }
            if (_angle < 5.0 || _angle > 175.0)
            {
                throw new ArgumentException("Angle too close to North-South direction! X trend plot should be used");
            }
            if (_angle > 85.0 && _angle < 95.0)
            {
                throw new ArgumentException("Angle too close to West-East direction! Y trend plot should be used");
            }

            Angle = _angle;
            SliceWidth = _sliceWidth / System.Math.Abs(System.Math.Sin(_angle * System.Math.PI / 180.0));
            SubBlock = _subBlock;
            // These take the field defaults, so top-cut is off with TopcutValue 1000000000 and
            // both top-cut columns stay 0.
            IsTopcut = _isTopcut;
            TopcutValue = _topcutValue;
            IsWeighted = _isWeighted;
            XRotatedWidth = _sliceWidth;
            OffSet = 0.5 * SubBlock.Y * System.Math.Abs(System.Math.Sin(Angle * System.Math.PI / 180.0));
        }

        /// <summary>
        /// Skips the angle checks and leaves every value at its default, so Angle, the widths and
        /// OffSet must be set before use; with XRotatedWidth 0, SliceInterval's loop never ends
        /// once it starts.
        /// </summary>
        public RotTrendPlotParams()
        {
        }
    }
    #endregion
}
