/*
 * Turns per-point simulation realisations into block-level results and dig-line tables, passing
 * every step through binary and text files on disk. PreCalculation reads point coordinates, IJK
 * and domains, groups points into blocks, and writes a block count, block coordinate and IJK
 * files, one reblocked file per realisation, and the conditional-variance and etype files. The
 * output and post-processing methods read those files back by position, so record n in every block
 * file must describe the same block. The dig-line methods read stored files under an explicit base
 * path, sort units by IJK, cut them at a bench elevation and apply a risk-weighted probability
 * threshold to each unit. Static fields carry the grid geometry, the model and reblock helpers and
 * the point-to-block grouping from one call to the next, so calls depend on which ran before them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Utils;
using System.IO;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    /// <summary>
    /// All state is held in static fields that are shared between calls. PreCalculation or the
    /// dig-line helpers must set the grid, model and reblock fields before any method that reads
    /// them.
    /// </summary>
    public class SgsPostSimCalculator
    {
        /// <summary>
        /// Marker for a block with no informed value. Block statistics store it in every field, and
        /// readers compare values against it, or against -98, to skip such blocks.
        /// </summary>
        private static double unest = -99;
        /// <summary>
        /// Set by PreCalculation. Many path choices below dereference model.BasePath, so the output
        /// and post-processing methods need PreCalculation to have run first in this process.
        /// </summary>
        private static SgsModelHelper model = null;
        /// <summary>
        /// Block-grid helper. PreCalculation and several output methods rebuild it from the reblock
        /// parameters they receive, so its sizes follow the most recent such call.
        /// </summary>
        private static SgsReblockHelper reblock = null;
        /// <summary>
        /// A FirstBenchRL at or above this value means no bench limit in the dig-line methods.
        /// </summary>
        private static double DBL_MAX = 1.0E+20;
        /// <summary>
        /// Tolerance added to zEnd in the layer-prefix tests, so a layer centre that falls on zEnd
        /// up to rounding still counts. BlockDigLineHelper declares its own smaller local eps
        /// instead of using this one.
        /// </summary>
        private static double eps = 0.001;

        /// <summary>
        /// Column keys of the dig-line result dictionaries. Writers index this array by position,
        /// so this order fixes which value lands in which column, and reordering it moves values
        /// between columns.
        /// </summary>
        public static string[] DigLineColumnNames = 
        { "Layer", "Row", "Column", "Xc", "Yc", "Zc", "Dom", 
          "Mean", "AboveMean", "BelowMean", "AboveMeanProb", "ThresholdProb", 
          "RelativeDensity", "InDigLine" };

        #region PreCalculation function
        /// <summary>
        /// Builds all block-level files for one reblock size: block count, block coordinates and
        /// IJK, per-realisation reblock files, conditional variance and etype.
        /// </summary>
        public static void PreCalculation(ModelParams modelParams, SimReblockParams reBlockparm)
        {
            // Both helpers are rebuilt from the parameters on every call. The reblock helper
            // supplies the block sizes, the point-to-block IJK mapping and the full-block point
            // count that the steps below use.
            model = new SgsModelHelper(modelParams);
            reblock = new SgsReblockHelper(modelParams, reBlockparm);

            // Every file name for this reblock size is derived from "Reblock_XxYxZ".
            ReblockFileName = "Reblock_"
                      + System.Convert.ToString(reblock.xsizo) + "x" + System.Convert.ToString(reblock.ysizo) + "x" + System.Convert.ToString(reblock.zsizo);

            // Numsim and NumPoint are static fields that the reblocking, variance and etype steps
            // below read.
            Numsim = model.Numsim;
            // The count comes from the first line of the Numpoint file. An unparsable line gives 0
            // points, which leaves every later array empty.
            NumPoint = GetNumPoint();

            // Loads point IJK values into KJI. This needs NumPoint from the line above.
            // CalBlockIJKo later allocates KJI again with block IJK values.
            GetPointIJK();
            // Domain follows point-file order and is read during grouping to choose each block's
            // majority domain.
            GetPointDomain();

            // An empty model base path falls back to the default storage base path.
            string ReblockPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            // Only the reblock folder is created here. The coordinates folder must already hold
            // the point files, and it also receives the block files written below.
            if (!Directory.Exists(ReblockPath)) { Directory.CreateDirectory(ReblockPath); }

            // Calculate all blocks, order of blocks, domain of each block
            CalBlockIJKo();
            // Groups points by block. This reorders KJI and sets KJIo, NumBlock and Domaino, all
            // of which are used below.
            CalNumPointsInBlock();

            // Writes the block count that GetNumBlock and GetNumBlockDigLine read later.
            AscciStoreNumblock();
            // Writes block centres and IJK in KJIo order, which is also the record order of every
            // reblock file written next.
            CalBlockXcYcZco();

            // This must follow the grouping step, since it walks KJI and NumPointsInEachBlock.
            ReblockAllSimAndStore(reBlockparm);

            // Reads the reblock files just written, so it must come after ReblockAllSimAndStore.
            StoreConditionalVarianceNoCoordinates();
            // Reads the reblock files back to average block values across realisations, writing
            // one double per block in block-file order.
            StoreEtypeNoCoordinates();
        }
        #endregion
        #region DigLine function
        /// <summary>
        /// Builds dig-line columns either from reblocked files or from point realisations,
        /// depending on bUseReblock.
        /// </summary>
        public static Dictionary<string, string[]> OptimumDigLine(int index, string basePath, Point3d centroid,
            Size3<double> pointSize, Size3<int> nXYZ, int numsim, bool bUseReblock, string strReblockName,
            double FirstBenchRL, double Cutoff, double RiskAversionFactor,
            double ResourcePreservationFactor)
        {
            // Uses the common - point and block - parameters
            PointDigLineHelper(centroid, pointSize, new Size3<double>(xsiz, ysiz, zsiz), nXYZ, numsim);
            // PointDigLineHelper above has already set the point grid and Numsim. The block branch
            // derives its block geometry from those values, so that call must stay first.
            if (bUseReblock)
            {
                // The reblock name has the form "AxBxC", split on either case of x. A part that
                // does not parse leaves a size of 0.
                string[] xyz = strReblockName.Split(new char[] { 'x', 'X' }, StringSplitOptions.RemoveEmptyEntries);
                // A name with fewer than three parts makes this indexing throw
                // IndexOutOfRangeException.
                double iX; double.TryParse(xyz[0], out iX);
                double iY; double.TryParse(xyz[1], out iY);
                double iZ; double.TryParse(xyz[2], out iZ);

                // A size that parses as 0 rounds to zero sub-blocks, and the integer division by
                // that count throws DivideByZeroException. The name must therefore carry three
                // sizes of at least half a point each.
                BlockDigLineHelper(centroid, pointSize, new Size3<double>(iX, iY, iZ), nXYZ, numsim);
                // The files read here are named with strReblockName as given, while the geometry
                // comes from the sizes parsed above. Both must describe the same reblock.
                return BlockDigLine(index, basePath, strReblockName, FirstBenchRL, Cutoff, RiskAversionFactor,
                               ResourcePreservationFactor);
            }
            // Without reblocking, the point grid alone is used, and point realisations stand in
            // for blocks.
            return PointDigLine(index, basePath, FirstBenchRL, Cutoff, RiskAversionFactor,
                                         ResourcePreservationFactor, numsim);
        }

        /// <summary>
        /// Sets the point grid for the dig-line path: sizes, counts, origin and realisation count.
        /// blockSize is not read. Counts below 1 are raised to 1, so nxy and nxyz are never 0.
        /// </summary>
        private static void PointDigLineHelper(Point3d centroid, Size3<double> pointSize, Size3<double> blockSize,
            Size3<int> nXYZ, int numsim)
        {
            xsiz = pointSize.InX; ysiz = pointSize.InY; zsiz = pointSize.InZ;

            nx = System.Math.Max(nXYZ.InX, 1);
            ny = System.Math.Max(nXYZ.InY, 1);
            nz = System.Math.Max(nXYZ.InZ, 1);

            // nxy is the number of points per layer and decodes flat point indices in IxyzPoint
            // and GetNumLayerPointDigLine.
            nxy = nx * ny;
            nxyz = nxy * nz;

            // all the informations of the point model
            xmn = centroid.X;
            ymn = centroid.Y;
            zmn = centroid.Z;

            // Overwrites the static Numsim. The dig-line readers loop over this many realisation
            // files, and each one must exist.
            Numsim = numsim;
        }

        /// <summary>
        /// Derives the block grid from the point grid. PointDigLineHelper must run first, because
        /// this reads xsiz, ysiz, zsiz, nx, ny, nz, xmn, ymn and zmn.
        /// </summary>
        private static void BlockDigLineHelper(Point3d centroid, Size3<double> pointSize, Size3<double> blockSize,
            Size3<int> nXYZ, int numsim)
        {
            // Calculates all block specific parameters
            int nxsub = Convert.ToInt32(blockSize.InX / xsiz);
            // Each sub-block count is the block size over the point size, rounded to the nearest
            // integer with ties to even. Block 10 over point 2.5 gives 4, and block 5 over point 2
            // gives 2.5, which becomes 2.
            int nysub = Convert.ToInt32(blockSize.InY / ysiz);
            int nzsub = Convert.ToInt32(blockSize.InZ / zsiz);

            // The unrounded block counts are kept in floating point only so that a partial last
            // block can be detected below.
            double nxOutput = Convert.ToDouble(nx) / nxsub;
            double nyOutput = Convert.ToDouble(ny) / nysub;
            double nzOutput = Convert.ToDouble(nz) / nzsub;

            // Integer division truncates to whole blocks, and Max keeps at least one block per
            // axis.
            nxo = System.Math.Max(nx / nxsub, 1);
            nyo = System.Math.Max(ny / nysub, 1);
            nzo = System.Math.Max(nz / nzsub, 1);

            double eps = 0.00001;

            // A partial block at the far edge still counts as a block. eps keeps an exact division
            // from being bumped up by floating-point noise. For example, nx 25 with nxsub 2 gives
            // 12.5, so nxo goes from 12 to 13. With nxsub 5 it gives 5.0, so nxo stays 5.
            if (nxOutput - eps > nxo) nxo++;
            if (nyOutput - eps > nyo) nyo++;
            if (nzOutput - eps > nzo) nzo++;

            // now want most probable block dimensions
            xsizo = blockSize.InX;
            ysizo = blockSize.InY;
            zsizo = blockSize.InZ;

            // The first block centre sits in the middle of its first nxsub points. For example,
            // nxsub 4 and xsiz 2.5 put it at xmn + (2 − 0.5) × 2.5 = xmn + 3.75.
            xmno = xmn + (Convert.ToDouble(nxsub) / 2d - 0.5) * xsiz;
            ymno = ymn + (Convert.ToDouble(nysub) / 2d - 0.5) * ysiz;
            zmno = zmn + (Convert.ToDouble(nzsub) / 2d - 0.5) * zsiz;

            // nxyo is the number of blocks per layer. IxyzBlock and GetNumLayerBlockDigLine use it
            // to turn a flat block IJK into a layer.
            nxyo = nxo * nyo;
            nxyzo = nxyo * nzo;
        }

        /// <summary>
        /// Reads the per-block cutoff summaries and writes one row per block, in ascending IJK
        /// order, up to the bench limit.
        /// </summary>
        private static Dictionary<string, string[]> BlockDigLine(int index, string basePath, string strReblockName,
            double FirstBenchRL, double Cutoff, double RiskAversionFactor,
            double ResourcePreservationFactor)
        {
            // sortedijk holds the block IJK values in ascending order, order[k] is the file
            // position of the k-th one, and domain is aligned with sortedijk. Every per-block
            // array from ProbAboveCutoffBlockDigLine is in file order, which is why the loop below
            // looks values up through order[id].
            int ix, iy, iz, i_end, x_riskdig;
            double x, y, z, zEnd, mean, thresholdProb;

            int[] order, sortedijk;
            string[] domain;

            // Throws ArgumentException when the coordinate file, the IJK file or the Numblock file
            // for this reblock name is missing.
            GetSortedBlockIJKandDomainDigLine(basePath, strReblockName, out sortedijk, out order, out domain);

            //===> Processing
            int ndim = order.Length;
            // A FirstBenchRL at or above DBL_MAX means no bench limit, so every unit is reported.
            if (FirstBenchRL >= DBL_MAX)
            {
                i_end = ndim;
            }
            else
            {
                // Bench count from the first block centre up to the first bench elevation, rounded
                // and at least 1. For example, zmno 102.5, zsizo 5 and FirstBenchRL 120 give 17.5
                // / 5 = 3.5. Convert.ToInt32 rounds that to 4, and zEnd = 102.5 − 2.5 + 4 × 5 =
                // 120, the top face of the fourth layer.
                int k = System.Math.Max(1, Convert.ToInt32((FirstBenchRL - zmno) / zsizo));
                zEnd = zmno - 0.5 * zsizo + k * zsizo;
                // The IJK values are sorted, so layer = ijk / nxyo never decreases along the
                // array. The returned count is therefore the prefix of units whose layer centre
                // lies at or below zEnd. Only that prefix is reported.
                i_end = GetNumLayerBlockDigLine(sortedijk, zEnd);
            }

            // These arrays hold only the reported prefix, i_end units long, indexed by sorted
            // position.
            var pMeanAboveCutoff = new double[i_end];
            var pMeanBelowCutoff = new double[i_end];
            var pProbAboveCutoff = new double[i_end];
            var pRelativeDensity = new double[i_end];

            double[] meanaboveBlock, meanbelowBlock, probBlock, relativeDensity;

            // Returns arrays over every block in file order. It throws ArgumentException when any
            // realisation file is missing.
            ProbAboveCutoffBlockDigLine(basePath, Numsim, strReblockName, Cutoff, out meanaboveBlock, out meanbelowBlock, out probBlock, out relativeDensity);

            // Each column gets one string per reported unit, so every column has the same length,
            // i_end.
            Dictionary<string, string[]> columns = new Dictionary<string, string[]>();

            foreach (string name in DigLineColumnNames)
            {
                columns.Add(name, new string[i_end]);
            }

            for (int id = 0; id < i_end; id++)
            {
                // Coordinates are recomputed from the sorted IJK with the block grid set by
                // BlockDigLineHelper, not read from the coordinate file.
                IxyzBlock(sortedijk[id], out ix, out iy, out iz);
                XcYcZcBlock(ix, iy, iz, out x, out y, out z);
                // order[id] maps the sorted position back to the file position that the statistics
                // arrays use.
                pMeanAboveCutoff[id] = meanaboveBlock[order[id]];
                pProbAboveCutoff[id] = probBlock[order[id]];
                pMeanBelowCutoff[id] = meanbelowBlock[order[id]];
                pRelativeDensity[id] = relativeDensity[order[id]];

                // The overall mean is rebuilt from the two conditional means, weighted by the
                // probability above cutoff. A side stored as -99 only occurs when its weight is 0
                // (probability exactly 0 or 1), so the sentinel drops out. For example, prob 0.25,
                // above 2.0, below 0.4 gives 0.5 + 0.3 = 0.8.
                mean = pMeanAboveCutoff[id] * pProbAboveCutoff[id] + pMeanBelowCutoff[id] * (1 - pProbAboveCutoff[id]);

                // When every realisation is above the cutoff, the mean below is -99. With risk
                // aversion 1, resource preservation 0, cutoff 1.0 and mean above 2.0, the
                // numerator is 1 × (1.0 + 99) = 100 and the divider is 2.0 + 99 − 0 = 101. The
                // threshold is then 0.990, so a probability of 1 still flags ore.
                var numerator = RiskAversionFactor * (Cutoff - pMeanBelowCutoff[id]);
                // Risk-weighted threshold probability for calling a unit ore. For example, with
                // risk aversion 1, resource preservation 0, cutoff 1.0, mean below 0.5 and mean
                // above 2.0, the numerator is 1 × (1.0 − 0.5) = 0.5. The divider is 2.0 × 1 − 0.5
                // × 1 − 1.0 × (1 − 1 + 0) = 1.5. The threshold is therefore 0.333, so the unit is
                // dug as ore only if its probability above cutoff exceeds 0.333.
                var divider = pMeanAboveCutoff[id] * (1 + ResourcePreservationFactor) - pMeanBelowCutoff[id] * RiskAversionFactor - Cutoff * (1 - RiskAversionFactor + ResourcePreservationFactor);

                // A zero or negative divider gives a threshold of 1. Because a probability never
                // exceeds 1 and the test below is strict, such a unit is never flagged as ore.
                thresholdProb = divider > 0 ? numerator / divider : 1;
                // With no realisation above the cutoff, the mean above is -99, which drives the
                // divider negative. For example, mean below 0.5, cutoff 1.0, risk aversion 1 and
                // resource preservation 0 give −99 − 0.5 − 0 = −99.5, so the threshold is 1 and
                // the unit is not flagged.
                x_riskdig = pProbAboveCutoff[id] > thresholdProb ? 1 : 0;

                // Indices are written 1-based.
                columns[DigLineColumnNames[0]][id] = (iz + 1).ToString();
                columns[DigLineColumnNames[1]][id] = (iy + 1).ToString();
                columns[DigLineColumnNames[2]][id] = (ix + 1).ToString();
                // Numbers are formatted with the current culture's ToString, so the decimal
                // separator follows the machine's culture.
                columns[DigLineColumnNames[3]][id] = (x).ToString();
                columns[DigLineColumnNames[4]][id] = (y).ToString();
                columns[DigLineColumnNames[5]][id] = (z).ToString();
                // domain is already in sorted order, so it is indexed by id directly rather than
                // through order[id].
                columns[DigLineColumnNames[6]][id] = (domain[id]);
                columns[DigLineColumnNames[7]][id] = (mean).ToString();
                columns[DigLineColumnNames[8]][id] = pMeanAboveCutoff[id].ToString();
                columns[DigLineColumnNames[9]][id] = pMeanBelowCutoff[id].ToString();
                columns[DigLineColumnNames[10]][id] = pProbAboveCutoff[id].ToString();
                columns[DigLineColumnNames[11]][id] = thresholdProb.ToString();
                columns[DigLineColumnNames[12]][id] = pRelativeDensity[id].ToString();
                columns[DigLineColumnNames[13]][id] = x_riskdig.ToString();
            }

            return columns;
        }

        /// <summary>
        /// Writes the same dig-line figures to a CSV file in the reblock folder. It computes them
        /// straight from each realisation's block values instead of calling
        /// ProbAboveCutoffBlockDigLine, and uses the same bench cut and threshold rule as
        /// BlockDigLine.
        /// </summary>
        private static void BlocktDigLine(string basePath, int index, string strReblockName,
            double FirstBenchRL, double Cutoff, double RiskAversionFactor,
            double ResourcePreservationFactor)
        {
            // the output file
            string reblockFolder = basePath + SgsStorageFoder.ReblockFolderPath;
            // The file name carries index, so calls with different indices write separate files. A
            // call with the same index replaces the earlier file.
            string fileName = "BlockOptimumDigLine_" + System.Convert.ToString(index) + ".csv";
            string outFile = Path.Combine(reblockFolder, fileName);

            int ix, iy, iz, i_end, x_riskdig;
            double x, y, z, zEnd, mean, numerator, divider, thresholdProb;

            int[] order, sortedijk;
            // Reads the static Numsim, which PointDigLineHelper or PreCalculation must have set.
            int numsim = Numsim;
            string[] domain;

            GetSortedBlockIJKandDomainDigLine(basePath, strReblockName, out sortedijk, out order, out domain);

            //===> Processing
            int ndim = order.Length;
            if (FirstBenchRL >= DBL_MAX)
            {
                i_end = ndim;
            }
            else
            {
                int k = System.Math.Max(1, Convert.ToInt32((FirstBenchRL - zmno) / zsizo));
                zEnd = zmno - 0.5 * zsizo + k * zsizo;
                i_end = GetNumLayerBlockDigLine(sortedijk, zEnd);
            }

            var sumAbove = new double[i_end];
            var sumBelow = new double[i_end];
            var numAbove = new double[i_end];
            var relativeDensity = new double[i_end];

            double[] sims;
            for (int isim = 0; isim < numsim; isim++)
            {
                // Each realisation file is read whole into an array in file order, which order[id]
                // then indexes.
                sims = BinaryGetOneReblockNoCoordinatesDigLine(basePath, isim, strReblockName);
                for (int id = 0; id < i_end; id++)
                {
                    // Fill is taken from realisation 0 into sorted position id, so relativeDensity
                    // follows the sorted order.
                    if (isim == 0)
                    {
                        double[] proportion = BinaryGetReblockProportionDigLine(basePath, 0, strReblockName);
                        relativeDensity[id] = proportion[order[id]];
                    }

                    // The cutoff test is inclusive, matching the other cutoff summaries.
                    if (sims[order[id]] >= Cutoff)
                    {
                        sumAbove[id] += sims[order[id]];
                        numAbove[id]++;
                    }
                    else
                    {
                        sumBelow[id] += sims[order[id]];
                    }
                }
            }
            order = null;

            // The CSV header uses its own labels, not DigLineColumnNames, although the values
            // follow the same column order.
            StreamWriter writer = new StreamWriter(outFile);

            writer.WriteLine("Layer,Row,Column,Xc,Yc,Zc,Dom,Mean,MeanAbove,MeanBelow,ProAbove,ThresholdProbability,RelativeDensity,Dig-Line?");
            for (int id = 0; id < i_end; id++)
            {
                IxyzBlock(sortedijk[id], out ix, out iy, out iz);
                XcYcZcBlock(ix, iy, iz, out x, out y, out z);

                // Mean over all realisations. The conditional means below divide by at least 1, so
                // a side with no realisations stays 0.
                mean = (sumAbove[id] + sumBelow[id]) / numsim;
                // For example, four realisations 0.5, 1.2, 2.0 and 0.8 with cutoff 1.0 give a mean
                // of 4.5 / 4 = 1.125, a mean above of 3.2 / 2 = 1.6 and a mean below of 1.3 / 2 =
                // 0.65.
                sumAbove[id] = sumAbove[id] / System.Math.Max(1.0, numAbove[id]);
                sumBelow[id] = sumBelow[id] / System.Math.Max(1.0, numsim - numAbove[id]);
                // Turns the count above cutoff into a probability.
                numAbove[id] = numAbove[id] / numsim;

                numerator = RiskAversionFactor * (Cutoff - sumBelow[id]);
                divider = sumAbove[id] * (1 + ResourcePreservationFactor) - sumBelow[id] * RiskAversionFactor - Cutoff * (1 - RiskAversionFactor + ResourcePreservationFactor);

                thresholdProb = divider > 0 ? numerator / divider : 1;
                // A unit is ore only when its probability strictly exceeds the threshold.
                x_riskdig = numAbove[id] > thresholdProb ? 1 : 0;
                // Indices are written 1-based, as in the dictionary outputs.
                writer.Write((iz + 1) + "," + (iy + 1) + "," + (ix + 1) + "," + (x) + "," + (y) + "," + (z) + "," + domain[id] + ",");
                writer.WriteLine((mean) + "," + (sumAbove[id]) + "," + (sumBelow[id]) + "," + (numAbove[id]) + "," + (thresholdProb) + "," + relativeDensity[id] + "," + x_riskdig);
            }

            writer.Close();
        }

        /// <summary>
        /// Counts the same prefix as the overload below, but reads nxyo, zmno and zsizo from the
        /// static reblock helper rather than from the class fields.
        /// </summary>
        private static int GetNumLayerBlockDigLine(SgsReblockHelper reBlock, int[] sortedIjk, double zEnd)
        {
            int iLayerBench;
            int k = 0;

            bool notEnd = true;
            // The loop stops at the first unit whose layer centre lies above zEnd + eps, so the
            // input must be sorted ascending for the count to cover every layer up to zEnd.
            while (k < sortedIjk.Length && notEnd)
            {
                notEnd = false;
                iLayerBench = sortedIjk[k] / reblock.nxyo;
                if (reblock.zmno + Convert.ToDouble(iLayerBench) * reblock.zsizo <= zEnd + eps)
                {
                    k++;
                    notEnd = true;
                }
            }

            return k;
        }

        /// <summary>
        /// Uses the block grid fields set by BlockDigLineHelper. For example, zmno 102.5, zsizo 5
        /// and zEnd 120 accept layers 0 to 3 (centres 102.5 to 117.5) and stop at layer 4 (122.5),
        /// so the result is the number of blocks in those four layers.
        /// </summary>
        private static int GetNumLayerBlockDigLine(int[] sortedIjk, double zEnd)
        {
            int iLayerBench;
            int k = 0;

            bool notEnd = true;
            while (k < sortedIjk.Length && notEnd)
            {
                notEnd = false;
                // Integer division by the blocks per layer turns a flat IJK into its layer index.
                iLayerBench = sortedIjk[k] / nxyo;
                if (zmno + Convert.ToDouble(iLayerBench) * zsizo <= zEnd + eps)
                {
                    k++;
                    notEnd = true;
                }
            }

            return k;
        }

        /// <summary>
        /// Accumulates, per block and across realisations, the count and sums above and below the
        /// cutoff. Every realisation file must exist or ArgumentException is thrown.
        /// </summary>
        public static void ProbAboveCutoffBlockDigLine(string basePath, int Numsim, string ReblockName,
            double cutoff, out double[] meana, out double[] meanb, out double[] prob, out double[] relativeDensity)
        {
            // Statistics are accumulated in file order, one entry per block record. The block
            // count comes from the Numblock file, and each realisation file must hold at least
            // that many records or ReadString throws EndOfStreamException.
            string output = ReblockName;

            string ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;

            string strReblockInputCoorFile = Path.Combine(basePath + SgsStorageFoder.CoordinatesFolderPath, "BlockCoordinatesReblock_" + output);

            // Throws ArgumentException when the Numblock file is missing. An unparsable count
            // gives empty arrays and an empty result.
            int NumBlock = GetNumBlockDigLine(basePath, output);
            prob = new double[NumBlock];
            meana = new double[NumBlock];
            meanb = new double[NumBlock];
            relativeDensity = new double[NumBlock];
            double xc;
            string[] coorString;
            for (int isim = 0; isim < Numsim; isim++)
            {
                string blockfilename = "Reblock_" + output + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(ReblockPath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    using (BinaryReader binaryReader = new BinaryReader(File.Open(reblockfile, FileMode.Open)))
                    {
                        for (int n = 0; n < NumBlock; n++)
                        {
                            // Each record is "value,variance,fill" as written by
                            // BinaryStoreReblock, and field 0 is the block value.
                            coorString = binaryReader.ReadString().Split(',');
                            double.TryParse(coorString[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xc);
                            // Fill, the third field, is read from the first realisation only.
                            if (isim == 0) { double.TryParse(coorString[2], NumberStyles.Float, CultureInfo.InvariantCulture, out relativeDensity[n]); }
                            // -98 separates the -99 unestimated marker from real grades. A block
                            // once marked stays -99.
                            if (xc > -98 && meana[n] != -99.0)
                            {
                                // The cutoff test is inclusive, so a value equal to the cutoff
                                // counts as above.
                                if (xc >= cutoff)
                                {
                                    prob[n] = prob[n] + 1.0;
                                    meana[n] = meana[n] + xc;
                                }
                                else
                                {
                                    meanb[n] = meanb[n] + xc;
                                }
                            }
                            else
                            {
                                meana[n] = -99.0;
                                meanb[n] = -99.0;
                            }
                        }
                        binaryReader.Close();
                    }
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }

            // For example, four realisations 0.5, 1.2, 2.0 and 0.8 with cutoff 1.0 give a count of
            // 2, a mean above of 3.2 / 2 = 1.6, a mean below of 1.3 / 2 = 0.65 and a probability
            // of 0.5. A block marked unestimated keeps -99 in both means whatever its count.
            for (int i = 0; i < NumBlock; i++)
            {
                // With no realisation above the cutoff, the mean above is -99.
                if (prob[i] < 1.0 || meana[i] == -99.0) { meana[i] = -99.0; }
                else { meana[i] = meana[i] / prob[i]; }
                // With every realisation above the cutoff, the mean below is -99.
                if (Convert.ToDouble(Numsim) - prob[i] < 1.0 || meanb[i] == -99.0) { meanb[i] = -99.0; }
                else { meanb[i] = meanb[i] / (Convert.ToDouble(Numsim) - prob[i]); }
                // Converts the count above cutoff into a probability over all realisations.
                prob[i] = prob[i] / Convert.ToDouble(Numsim);
            }
        }

        /// <summary>
        /// The point-level counterpart: it reads raw doubles from the point realisation files.
        /// </summary>
        public static void ProbAboveCutoffPointDigLine(string basePath, int Numsim,
            double cutoff, out double[] meana, out double[] meanb, out double[] prob)
        {
            // Point realisation files are named s0, s1 and so on in the simulation folder. Each
            // must hold at least numPoint doubles, or ReadDouble throws EndOfStreamException.
            string PointSimPath = basePath + SgsStorageFoder.SimFolderPath;

            string strPointInputCoorFile = Path.Combine(basePath + SgsStorageFoder.CoordinatesFolderPath, "PointCoordinates");

            // The point count comes from the first line of Numpoint. A missing file makes
            // StreamReader throw FileNotFoundException.
            int numPoint = GetNumPointDigLine(basePath);
            prob = new double[numPoint];
            meana = new double[numPoint];
            meanb = new double[numPoint];
            double xs;

            for (int isim = 0; isim < Numsim; isim++)
            {
                string filename = "s" + Convert.ToString(isim);
                string forsim = Path.Combine(PointSimPath, filename);

                if (File.Exists(forsim))
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(forsim, FileMode.Open)))
                    {
                        for (int n = 0; n < numPoint; n++)
                        {
                            xs = reader.ReadDouble();
                            // Point realisations are raw doubles, one per point, in point-file
                            // order. A point once marked -99 stays so.
                            if (xs > -98 && meana[n] != -99.0)
                            {
                                if (xs >= cutoff)
                                {
                                    prob[n] = prob[n] + 1.0;
                                    meana[n] = meana[n] + xs;
                                }
                                else
                                {
                                    meanb[n] = meanb[n] + xs;
                                }
                            }
                            else
                            {
                                meana[n] = -99.0;
                                meanb[n] = -99.0;
                            }
                        }
                        reader.Close();
                    }
                }
                else { throw new ArgumentException("Simulation " + forsim + " does not exist!"); }
            }

            // Same finalisation as the block version: a mean is -99 when its side has no
            // realisations or the point was marked, and the probability is over all Numsim
            // realisations.
            for (int i = 0; i < numPoint; i++)
            {
                if (prob[i] < 1.0 || meana[i] == -99.0) { meana[i] = -99.0; }
                else { meana[i] = meana[i] / prob[i]; }
                if (Convert.ToDouble(Numsim) - prob[i] < 1.0 || meanb[i] == -99.0) { meanb[i] = -99.0; }
                else { meanb[i] = meanb[i] / (Convert.ToDouble(Numsim) - prob[i]); }
                prob[i] = prob[i] / Convert.ToDouble(Numsim);
            }
        }

        /// <summary>
        /// Point-level dig line. Point units have no fill, so RelativeDensity is -1.
        /// </summary>
        private static Dictionary<string, string[]> PointDigLine(int index, string basePath,
            double FirstBenchRL, double Cutoff, double RiskAversionFactor, 
            double ResourcePreservationFactor, int numsim)
        {
            //===> Precalculation
            NumPoint = GetNumPointDigLine(basePath);

            int ix, iy, iz, iEnd, xRiskDig;
            double x, y, z,  zEnd, mean, thresholdProb;
            int[] order, sortedijk;
            string[] domain;
            // Point IJK values, file positions and domains come from IJKAllDomain, sorted
            // ascending by IJK. order[k] indexes the per-point statistics, which are in point-file
            // order.
            GetSortedPointIJKandDomainDigLine(basePath, out sortedijk, out order, out domain);

            //===> Processing
            if (FirstBenchRL >= DBL_MAX) { iEnd = NumPoint; }
            else
            {
                // Same bench rule as the block path, on the point grid, where zmn is the first
                // point centre and zsiz the point height. For example, zmn 101, zsiz 2 and
                // FirstBenchRL 110 give 4.5, which rounds to 4, so zEnd is 101 − 1 + 8 = 108.
                int k = System.Math.Max(1, Convert.ToInt32((FirstBenchRL - zmn) / zsiz));
                zEnd = zmn - 0.5 * zsiz + k * zsiz;
                // Counts the points in layers whose centre is at or below zEnd. Point layers use
                // nxy, not nxyo.
                iEnd = GetNumLayerPointDigLine(sortedijk, zEnd);
            }

            double[] pMeanAboveCutoff = new double[iEnd];
            double[] pMeanBelowCutoff = new double[iEnd];
            double[] pProbAboveCutoff = new double[iEnd];

            double[] meanaboveBlock, probBlock, meanbelowBlock;
            // Passes the static Numsim, which PointDigLineHelper set from the numsim argument.
            ProbAboveCutoffPointDigLine(basePath, Numsim, Cutoff, out meanaboveBlock, out meanbelowBlock, out probBlock);

            Dictionary<string, string[]> columns = new Dictionary<string, string[]>();

            foreach (string name in DigLineColumnNames)
            {
                columns.Add(name, new string[iEnd]);
            }

            for (int id = 0; id < iEnd; id++)
            {
                // Coordinates come from the point grid origin, sizes and counts set by
                // PointDigLineHelper.
                IxyzPoint(sortedijk[id], out ix, out iy, out iz);
                XcYcZcPoint(ix, iy, iz, out x, out y, out z);
                pMeanAboveCutoff[id] = meanaboveBlock[order[id]];
                pMeanBelowCutoff[id] = meanbelowBlock[order[id]];
                pProbAboveCutoff[id] = probBlock[order[id]];

                // Same weighted mean as the block path. A point marked unestimated has -99 in both
                // means, so its mean is -99.
                mean = pMeanAboveCutoff[id] * pProbAboveCutoff[id] + pMeanBelowCutoff[id] * (1 - pProbAboveCutoff[id]);

                var numerator = RiskAversionFactor * (Cutoff - pMeanBelowCutoff[id]);
                var divider = pMeanAboveCutoff[id] * (1 + ResourcePreservationFactor) - pMeanBelowCutoff[id] * RiskAversionFactor - Cutoff * (1 - RiskAversionFactor + ResourcePreservationFactor);

                thresholdProb = divider > 0 ? numerator / divider : 1;
                xRiskDig = pProbAboveCutoff[id] > thresholdProb ? 1 : 0;

                columns[DigLineColumnNames[0]][id] = (iz + 1).ToString();
                columns[DigLineColumnNames[1]][id] = (iy + 1).ToString();
                columns[DigLineColumnNames[2]][id] = (ix + 1).ToString();
                columns[DigLineColumnNames[3]][id] = (x).ToString();
                columns[DigLineColumnNames[4]][id] = (y).ToString();
                columns[DigLineColumnNames[5]][id] = (z).ToString();
                // domain is in sorted order, so it is indexed by id.
                columns[DigLineColumnNames[6]][id] = (domain[id]);
                columns[DigLineColumnNames[7]][id] = (mean).ToString();
                columns[DigLineColumnNames[8]][id] = pMeanAboveCutoff[id].ToString();
                columns[DigLineColumnNames[9]][id] = pMeanBelowCutoff[id].ToString();
                columns[DigLineColumnNames[10]][id] = pProbAboveCutoff[id].ToString();
                columns[DigLineColumnNames[11]][id] = thresholdProb.ToString();
                // Point output has no fill proportion, so the column holds -1.
                columns[DigLineColumnNames[12]][id] = "-1";
                columns[DigLineColumnNames[13]][id] = xRiskDig.ToString();
            }

            return columns;
        }

        /// <summary>
        /// Counts the prefix of sorted point IJK values whose layer centre lies at or below zEnd.
        /// </summary>
        private static int GetNumLayerPointDigLine(int[] sortedijk, double zEnd)
        {
            int k = 0; int iLayerBench = 0;

            bool notEnd = true;
            while (k < sortedijk.Length && notEnd)
            {
                notEnd = false;
                // A flat point index divided by the points per layer gives the layer. For example,
                // nxy 500 and IJK 1234 give layer 2, whose centre is zmn + 2 × zsiz.
                iLayerBench = sortedijk[k] / nxy;
                if (zmn + Convert.ToDouble(iLayerBench) * zsiz <= zEnd + eps)
                {
                    k++;
                    notEnd = true;
                }
            }

            return k;
        }

        private static void GetSortedPointIJKandDomainDigLine(string basePath, out int[] sortedijk, out int[] order, out string[] domain)
        {
            // Reads NumPoint records from IJKAllDomain. The file must hold at least that many, or
            // ReadString throws EndOfStreamException, and a missing file makes File.Open throw
            // FileNotFoundException.
            string pointCoorFolder = basePath + SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "IJKAllDomain";
            string pointIJKFile = Path.Combine(pointCoorFolder, fileName);

            int NumPoint = GetNumPointDigLine(basePath);

            int xijk;
            string[] dom;
            List<GroupIJK> list = new List<GroupIJK>();

            using (BinaryReader reader = new BinaryReader(File.Open(pointIJKFile, FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++)
                {
                    dom = reader.ReadString().Split(',');
                    int.TryParse(dom[0], out xijk);
                    // Each record is "ijk,domain". A value that does not parse gives IJK 0.
                    list.Add(new GroupIJK(xijk, i, dom[1].Trim()));
                }
                reader.Close();
            }

            // OrderBy is stable. order[k] gives the file position of the k-th smallest IJK, which
            // is used to index the per-unit result arrays.
            list = list.OrderBy(v => v.ijk).ToList();
            sortedijk = list.Select(v => v.ijk).ToArray();
            order = list.Select(v => v.order).ToArray();
            domain = list.Select(v => v.Domain).ToArray();
            list = null;
        }

        /// <summary>
        /// Reads each point's domain, field 3 of its PointCoordinates record, into the static
        /// Domain array. It opens the file under SgsStorageFoder.CoordinatesFolderPath alone and
        /// reads NumPoint records, so NumPoint must already be set.
        /// </summary>
        private static void GetPointDomainDigLine()
        {
            string pointCoorFolder = SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "PointCoordinates";
            string strInputCoorFile = Path.Combine(pointCoorFolder, fileName);

            Domain = new string[NumPoint];
            using (BinaryReader reader = new BinaryReader(File.Open(strInputCoorFile, FileMode.Open)))
            {
                for (int isim = 0; isim < NumPoint; isim++)
                {
                    Domain[isim] = reader.ReadString().Split(',')[3].Trim();
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Pairs each block's IJK with its file position and domain, then sorts by IJK. Both block
        /// files must exist and hold at least NumBlock records, written in the same block order as
        /// CalBlockXcYcZco writes them.
        /// </summary>
        private static void GetSortedBlockIJKandDomainDigLine(string basePath, string ReblockFileName, out int[] sortedijk, out int[] order, out string[] domain)
        {
            string blockCoorFolder = basePath + SgsStorageFoder.CoordinatesFolderPath;

            string blockIJKFile = Path.Combine(blockCoorFolder, "BlockCoordinatesReblock_" + ReblockFileName);
            string blockCoorFile = Path.Combine(blockCoorFolder, "BlockIJKReblock_" + ReblockFileName);

            // This runs before the file check below, so a missing Numblock file is reported first.
            int NumBlock = GetNumBlockDigLine(basePath, ReblockFileName);

            if (!File.Exists(blockIJKFile) || !File.Exists(blockCoorFile))
            { throw new ArgumentException("Coordinates file/IJK file does not exist!"); }

            string[] dom;
            List<GroupIJK> list = new List<GroupIJK>();
            BinaryReader reader_coor = new BinaryReader(File.Open(blockIJKFile, FileMode.Open));
            BinaryReader reader_ijk = new BinaryReader(File.Open(blockCoorFile, FileMode.Open));
            for (int i = 0; i < NumBlock; i++)
            {
                dom = reader_coor.ReadString().Split(',');
                // The split record comes from the BlockCoordinates file, which holds the domain at
                // index 3. The Int32 comes from the BlockIJK file.
                list.Add(new GroupIJK(reader_ijk.ReadInt32(), i, dom[3].Trim()));
            }

            list = list.OrderBy(v => v.ijk).ToList();
            sortedijk = list.Select(v => v.ijk).ToArray();
            order = list.Select(v => v.order).ToArray();
            domain = list.Select(v => v.Domain).ToArray();
            list = null;

            reader_coor.Close();
            reader_ijk.Close();
        }

        /// <summary>
        /// The block count is read from the first line. An unparsable line gives 0.
        /// </summary>
        private static int GetNumBlockDigLine(string basePath, string strReblockName)
        {
            // The name is "NumblockReblock_" plus the reblock name. This matches what
            // AscciStoreNumblock writes, since ReblockFileName is "Reblock_" plus the same sizes.
            string blockCoorFolder = basePath + SgsStorageFoder.CoordinatesFolderPath;
            string fileName = "NumblockReblock_" + strReblockName;
            string strNumBloc = Path.Combine(blockCoorFolder, fileName);

            int NumBlock = 0;

            if (!File.Exists(strNumBloc)) { throw new ArgumentException("Numblock does not exist!"); }

            using (StreamReader reader = new StreamReader(strNumBloc))
            {
                int.TryParse(reader.ReadLine(), out NumBlock);
            }

            return NumBlock;
        }

        private static int GetNumPointDigLine(string basePath)
        {
            // Reads the point count from the first line of Numpoint under the given base path. An
            // unparsable line gives 0, and a missing file makes StreamReader throw
            // FileNotFoundException.
            string pointCoorFolder = basePath + SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "Numpoint";
            string strNumpoint = Path.Combine(pointCoorFolder, fileName);

            int NumPoint = 0;

            using (StreamReader reader = new StreamReader(strNumpoint))
            {
                int.TryParse(reader.ReadLine(), out NumPoint);
            }

            return NumPoint;
        }
        #endregion

        #region DigLine helper function
        /// <summary>
        /// Decodes with the block grid set by BlockDigLineHelper. The layout is layer-major, so ijk
        /// = ix + iy × nxo + iz × nxyo.
        /// </summary>
        private static void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
        {
            // Converts a flat block index into layer, row and column. For example, nxo 10 and nyo
            // 4 turn index 57 into iz 1, iy 1, ix 7.
            iz = Convert.ToInt32(ibloc / nxyo);
            iy = Convert.ToInt32((ibloc - iz * nxyo) / nxo);
            ix = ibloc - iz * nxyo - iy * nxo;
        }

        /// <summary>
        /// For example, xmno 103.75, xsizo 10 and ix 2 give a centre of 103.75 + 20 = 123.75.
        /// </summary>
        private static void XcYcZcBlock(int ix, int iy, int iz, out double xc, out double yc, out double zc)
        {
            // Block centres step from the first block centre by one block size.
            xc = xmno + Convert.ToDouble(ix) * xsizo;
            yc = ymno + Convert.ToDouble(iy) * ysizo;
            zc = zmno + Convert.ToDouble(iz) * zsizo;
        }

        /// <summary>
        /// For example, nx 25 and ny 20 give nxy 500, so index 1234 decodes to iz 2, iy 9 and ix 9.
        /// </summary>
        private static void IxyzPoint(int index, out int ix, out int iy, out int iz)
        {
            // Converts a flat point index into layer, row and column, using the point grid sizes.
            iz = Convert.ToInt32(index / nxy);
            iy = Convert.ToInt32((index - iz * nxy) / nx);
            ix = index - iz * nxy - iy * nx;
        }

        /// <summary>
        /// Point centres step from the origin that PointDigLineHelper took from its centroid
        /// argument. For example, xmn 100, xsiz 2.5 and ix 3 give 107.5.
        /// </summary>
        private static void XcYcZcPoint(int ix, int iy, int iz, out double x, out double y, out double z)
        {
            x = xmn + Convert.ToDouble(ix) * xsiz;
            y = ymn + Convert.ToDouble(iy) * ysiz;
            z = zmn + Convert.ToDouble(iz) * zsiz;
        }

        /// <summary>
        /// Returns the fill field, index 2, of every record in one reblock realisation file, in
        /// file order. A missing file throws ArgumentException, and a field that does not parse
        /// gives 0.
        /// </summary>
        private static double[] BinaryGetReblockProportionDigLine(string basePath, int isim, string strReblockName)
        {
            string resultPath = basePath + SgsStorageFoder.ReblockFolderPath;

            List<double> list = new List<double>();

            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string ReblockFilePath = Path.Combine(resultPath, reblockFileName);
            if (File.Exists(ReblockFilePath))
            {
                double db;
                using (BinaryReader reader = new BinaryReader(File.Open(ReblockFilePath, FileMode.Open)))
                {
                    // Reads records until the end of the stream, so the array length is the file's
                    // block count.
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        double.TryParse(reader.ReadString().Split(',')[2], out db);
                        list.Add(db);
                    }
                    reader.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + ReblockFilePath + " does not exist!"); }

            return list.ToArray();
        }

        #endregion
        #region Postproccessing function
        /// <summary>
        /// Pairs each stored variance with the block coordinate record at the same position. The
        /// files must have been written in the same block order.
        /// </summary>
        public static IEnumerable<ConditionalVarianceResult> ConditionalVariance(SimReblockParams reBlockparm)
        {
            // Needs model from PreCalculation for its paths. The loop is driven by the variance
            // file: each double is paired with the next coordinate record, so the coordinate file
            // must hold at least as many records.
            List<ConditionalVarianceResult> result = new List<ConditionalVarianceResult>();

            // The name is rebuilt from reBlockparm rather than taken from the static
            // ReblockFileName. The sizes must therefore format the same way as in the
            // PreCalculation call that wrote the files.
            string strReblockName = "Reblock_"
            + System.Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);

            string basePath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string pathVar = Path.Combine(basePath, "BlockConditionalVar" + strReblockName);

            double x, y, z;
            string[] coor;

            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinates" + strReblockName;
            string Coorfile = Path.Combine(outasciiCoorPath, outasciiCoorName);
            // The coordinate check runs first, so a missing coordinate file is reported even when
            // the variance file is also missing.
            if (!File.Exists(Coorfile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            if (File.Exists(pathVar))
            {
                BinaryReader rAscii = new BinaryReader(File.Open(Coorfile, FileMode.Open));
                using (BinaryReader rBinary = new BinaryReader(File.Open(pathVar, FileMode.Open)))
                {
                    while (rBinary.BaseStream.Position != rBinary.BaseStream.Length)
                    {
                        coor = rAscii.ReadString().Split(',');
                        double.TryParse(coor[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                        double.TryParse(coor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                        double.TryParse(coor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                        // Coordinates parse with the invariant culture, matching how
                        // CalBlockXcYcZco writes them, and the domain is trimmed.
                        result.Add(new ConditionalVarianceResult(x, y, z, coor[3].Trim(), rBinary.ReadDouble()));
                    }
                    rBinary.Close();
                    rAscii.Close();
                }
            }
            else { throw new ArgumentException(pathVar + " file does not exist!"); }

            return result;
        }

        /// <summary>
        /// Same pairing as ConditionalVariance, but over the etype file: one double per block, with
        /// -99 for a block marked unestimated.
        /// </summary>
        public static IEnumerable<EtypeResult> Etype(SimReblockParams reBlockparm)
        {
            string strReblockName = "Reblock_"
            + System.Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);

            List<EtypeResult> result = new List<EtypeResult>();

            string basePath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string pathVar = Path.Combine(basePath, "BlockEtype" + strReblockName);

            double x, y, z;
            string[] coor;

            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinates" + strReblockName;
            string Coorfile = Path.Combine(outasciiCoorPath, outasciiCoorName);
            if (!File.Exists(Coorfile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            if (File.Exists(pathVar))
            {
                BinaryReader rAscii = new BinaryReader(File.Open(Coorfile, FileMode.Open));
                using (BinaryReader rBinary = new BinaryReader(File.Open(pathVar, FileMode.Open)))
                {
                    while (rBinary.BaseStream.Position != rBinary.BaseStream.Length)
                    {
                        coor = rAscii.ReadString().Split(',');
                        double.TryParse(coor[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                        double.TryParse(coor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                        double.TryParse(coor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                        result.Add(new EtypeResult(x, y, z, coor[3].Trim(), rBinary.ReadDouble()));
                    }
                    rBinary.Close();
                    rAscii.Close();
                }
            }
            else { throw new ArgumentException(pathVar + " file does not exist!"); }

            return result;
        }

        /// <summary>
        /// Writes the etype with coordinates to a CSV file at etypeFile, one row per value in the
        /// etype file. The nested using blocks dispose the writer and both readers even when a read
        /// throws.
        /// </summary>
        public static void Etype(string etypeFile, SimReblockParams reBlockparm)
        {
            string strReblockName = "Reblock_"
            + System.Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);

            string basePath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string pathVar = Path.Combine(basePath, "BlockEtype" + strReblockName);

            double x, y, z;
            string[] coor;

            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinates" + strReblockName;
            string Coorfile = Path.Combine(outasciiCoorPath, outasciiCoorName);
            if (!File.Exists(Coorfile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            if (File.Exists(pathVar))
            {
                try
                {
                    using (StreamWriter writer = new StreamWriter(etypeFile))
                    {
                        using (BinaryReader rAscii = new BinaryReader(File.Open(Coorfile, FileMode.Open)))
                        {
                            using (BinaryReader rBinary = new BinaryReader(File.Open(pathVar, FileMode.Open)))
                            {
                                writer.WriteLine("XC,YC,ZC,Domain,Etype");
                                while (rBinary.BaseStream.Position != rBinary.BaseStream.Length)
                                {
                                    coor = rAscii.ReadString().Split(',');
                                    double.TryParse(coor[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                                    double.TryParse(coor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                                    double.TryParse(coor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                                    // Numbers are written with the current culture's ToString.
                                    writer.WriteLine(x.ToString() + "," + y.ToString() + "," + z.ToString() + "," + coor[3].Trim() + "," + rBinary.ReadDouble().ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { throw ex; }
            }
            else { throw new ArgumentException(pathVar + " file does not exist!"); }
        }

        /// <summary>
        /// File names come from the static ReblockFileName, so this reads realisation isim of the
        /// reblock from the last PreCalculation, whatever reBlockparm holds.
        /// </summary>
        public static IEnumerable<ReblockResult> GetOneReblockSim(int isim, SimReblockParams reBlockparm)
        {
            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string reblockFileName = ReblockFileName + "_s" + Convert.ToString(isim);
            string fileName = Path.Combine(resultPath, reblockFileName);
            double x, y, z;
            string[] coor;
            List<ReblockResult> list = new List<ReblockResult>();

            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinates" + ReblockFileName;
            string Coorfile = Path.Combine(outasciiCoorPath, outasciiCoorName);
            if (!File.Exists(Coorfile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            if (File.Exists(fileName))
            {
                using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open)))
                {
                    using (BinaryReader rAscii = new BinaryReader(File.Open(Coorfile, FileMode.Open)))
                    {
                        double d1, d2, d3;
                        // The loop ends with the reblock file, and each record is paired with the
                        // next coordinate record.
                        while (reader.BaseStream.Position != reader.BaseStream.Length)
                        {
                            // Fields 0, 1 and 2 are the block value, variance and fill, as written
                            // by BinaryStoreReblock.
                            coor = reader.ReadString().Split(',');
                            double.TryParse(coor[0], NumberStyles.Float, CultureInfo.InvariantCulture, out d1);
                            double.TryParse(coor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d2);
                            double.TryParse(coor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out d3);

                            coor = rAscii.ReadString().Split(',');
                            double.TryParse(coor[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                            double.TryParse(coor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                            double.TryParse(coor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                            list.Add(new ReblockResult(x, y, z, coor[3].Trim(), d1, d2, d3));
                        }
                        reader.Close();
                        rAscii.Close();
                    }
                }
            }
            else { throw new ArgumentException("Simulation " + fileName + " does not exist!"); }

            return list;
        }

        #endregion
        #region Output function
        /// <summary>
        /// Writes one CSV row per block with every realisation's value and variance side by side,
        /// then the etype and fill. All Numsim reblock files are open at once and read in step, so
        /// record n of each must be the same block. For example, Numsim 2 gives the columns XC, YC,
        /// ZC, Domain, Sim1, Varsim1, Sim2, Varsim2, Etype and Fill.
        /// </summary>
        public static void OutputAllReblockSimWithCoordinates(ModelParams modelParams, SimReblockParams reBlockparm,
            string AllReblockSimFileName)
        {
            #region Reblock Coordinates
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX)
            + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);
            // Replaces the static reblock helper, which GetNumBlock uses for its sizes. model must
            // already have been set by PreCalculation.
            reblock = new SgsReblockHelper(modelParams, reBlockparm);
            string ReblockPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            // Overwrites the static Numsim with the model's realisation count.
            Numsim = modelParams.Numsim;
            int NumBlock = GetNumBlock(reblock);
            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinatesReblock_" + strReblockName;
            string blockcoorFile = Path.Combine(outasciiCoorPath, outasciiCoorName);
            if (!File.Exists(blockcoorFile)) { throw new ArgumentException("Coordinates file does not exist!"); }
            #endregion

            string[] coor;
            // Row layout: value and variance for each realisation, then one extra slot for fill.
            double[] xc = new double[Numsim * 2 + 1];

            // One reader per realisation. A missing file throws ArgumentException before the
            // output file is created.
            BinaryReader[] reader = new BinaryReader[Numsim];
            for (int isim = 0; isim < Numsim; isim++)
            {
                string blockfilename = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(ReblockPath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    // The reblock files are opened with FileShare.ReadWrite so that every
                    // realisation can be open at once alongside other readers.
                    reader[isim] = new BinaryReader(File.Open(reblockfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }

            BinaryReader readBinaryCoordinate = new BinaryReader(File.Open(blockcoorFile, FileMode.Open));

            StreamWriter writer = new StreamWriter(AllReblockSimFileName);

            writer.Write("XC,YC,ZC,Domain");
            for (int i = 0; i < Numsim; i++)
            {
                string title = ",Sim" + Convert.ToString(i + 1) + ",Varsim" + Convert.ToString(i + 1);
                writer.Write(title);
            }
            writer.WriteLine(",Etype,Fill");

            double resultmean;

            for (int n = 0; n < NumBlock; n++)
            {
                resultmean = 0.0;
                for (int isim = 0; isim < Numsim; isim++)
                {
                    // The xc slots are laid out so that 2 × isim holds realisation isim's value
                    // and 2 × isim + 1 its variance. For example, with Numsim 2 the row is value1,
                    // var1, value2, var2, fill.
                    coor = reader[isim].ReadString().Split(',');
                    // Fill is taken from the last realisation.
                    if (isim == Numsim - 1) { double.TryParse(coor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out xc[2 * Numsim]); }
                    double.TryParse(coor[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xc[2 * isim]);
                    // resultmean sums the raw values of every realisation, -99 markers included.
                    resultmean = resultmean + xc[2 * isim];
                    double.TryParse(coor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out xc[2 * isim + 1]);
                }

                // The block coordinate record is copied as-is, giving the XC, YC, ZC and Domain
                // columns.
                writer.Write(readBinaryCoordinate.ReadString());
                for (int isim = 0; isim < 2 * Numsim; isim++)
                { writer.Write("," + xc[isim].ToString()); }
                // Etype is the plain average of the block values across realisations, with the
                // divisor held at least at 1.
                writer.WriteLine("," + (resultmean / System.Math.Max(1.0, Convert.ToDouble(Numsim))).ToString() + "," + xc[2 * Numsim].ToString());
            }

            for (int isim = 0; isim < Numsim; isim++) { reader[isim].Close(); }

            readBinaryCoordinate.Close();

            writer.Close();
        }

        /// <summary>
        /// Copies one realisation's reblock file to CSV, prefixing each record with its coordinate
        /// record. Both records are already comma-separated text, so nothing is parsed. Needs model
        /// from PreCalculation for its paths.
        /// </summary>
        public static void OutputOneReblockWithCoor(int isim, SimReblockParams reBlockparm, string assayName, string outputfile)
        {
            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX)
            + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);
            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string fileName = Path.Combine(resultPath, reblockFileName);
            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinatesReblock_" + strReblockName;
            string Coorfile = Path.Combine(outasciiCoorPath, outasciiCoorName);
            if (!File.Exists(Coorfile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            if (File.Exists(fileName))
            {
                BinaryReader rAscii = new BinaryReader(File.Open(Coorfile, FileMode.Open));
                StreamWriter writer = new StreamWriter(outputfile);
                writer.WriteLine("XC,YC,ZC,Domain," + assayName + ",Variance,Fill");
                using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open)))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        // Rows follow the reblock file, so the coordinate file must hold at least
                        // as many records.
                        writer.WriteLine(rAscii.ReadString() + "," + reader.ReadString());
                    }
                    reader.Close();
                    rAscii.Close();
                    writer.Close();
                }
            }
            else { throw new ArgumentException("Reblock file " + fileName + " does not exist!"); }
        }

        /// <summary>
        /// Same copy as OutputOneReblockWithCoor, with a header that names the five-field record
        /// layout that BinaryStoreReblock2 writes.
        /// </summary>
        public static void OutputOneReblockWithCoor2(int isim, SimReblockParams reBlockparm, string assayName, string outputfile)
        {
            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX)
                + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);
            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string fileName = Path.Combine(resultPath, reblockFileName);

            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinatesReblock_" + strReblockName;
            string Coorfile = Path.Combine(outasciiCoorPath, outasciiCoorName);

            if (!File.Exists(Coorfile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            if (File.Exists(fileName))
            {
                BinaryReader rAscii = new BinaryReader(File.Open(Coorfile, FileMode.Open));
                StreamWriter writer = new StreamWriter(outputfile);
                writer.WriteLine("XC,YC,ZC,Domain," + assayName + ",Variance,Fill,MeanAboveCutoff,ProbAboveCutoff");
                using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open)))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        writer.WriteLine(rAscii.ReadString() + "," + reader.ReadString());
                    }

                    reader.Close();
                    rAscii.Close();
                    writer.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + fileName + " does not exist!"); }
        }

        /// <summary>
        /// Per-block probability above the cutoff and conditional means, paired with block
        /// coordinates in file order.
        /// </summary>
        public static IEnumerable<ProbAboveCutoffResult> ProbAboveCutoff(ModelParams modelParams, 
            SimReblockParams reBlockparm, double cutoff)
        {
            // Works in two passes. The first streams every realisation file and accumulates counts
            // and sums per block in file order. The second walks the coordinate file and turns
            // those totals into results, so only NumBlock doubles per statistic are held in
            // memory.
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX)
            + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);
            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinatesReblock_" + strReblockName;
            string blockCoorFile = Path.Combine(outasciiCoorPath, outasciiCoorName);

            // Overwrites the static Numsim.
            Numsim = modelParams.Numsim;

            // Replaces the static reblock helper. GetNumBlock reads the count file named from its
            // sizes and throws ArgumentException when that file is missing.
            reblock = new SgsReblockHelper(modelParams, reBlockparm);
            int NumBlock = GetNumBlock(reblock);

            if (!File.Exists(blockCoorFile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            double[] Numsimabovecutoff = new double[NumBlock];
            double[] sumabove = new double[NumBlock];
            double[] sumbelow = new double[NumBlock];

            double xs;

            for (int isim = 0; isim < Numsim; isim++)
            {
                string blockfilename = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(resultPath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(reblockfile, FileMode.Open)))
                    {
                        for (int n = 0; n < NumBlock; n++)
                        {
                            // Only the block value (field 0) is used for the cutoff statistics.
                            double.TryParse(reader.ReadString().Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xs);
                            // Values are counted as they are read, with no -99 test, so a -99
                            // record falls below any cutoff above -99 and enters the below sum.
                            if (xs >= cutoff)
                            {
                                Numsimabovecutoff[n] = Numsimabovecutoff[n] + 1.0;
                                sumabove[n] = sumabove[n] + xs;
                            }
                            else { sumbelow[n] = sumbelow[n] + xs; }
                        }

                        reader.Close();
                    }
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }

            List<ProbAboveCutoffResult> result = new List<ProbAboveCutoffResult>();

            BinaryReader binaryReader = new BinaryReader(File.Open(blockCoorFile, FileMode.Open));
            string[] coorString;
            double xc, yc, zc;
            for (int i = 0; i < NumBlock; i++)
            {
                coorString = binaryReader.ReadString().Split(',');
                double.TryParse(coorString[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xc);
                double.TryParse(coorString[1], NumberStyles.Float, CultureInfo.InvariantCulture, out yc);
                double.TryParse(coorString[2], NumberStyles.Float, CultureInfo.InvariantCulture, out zc);

                // No realisation above cutoff gives a mean above of -99.
                if (Numsimabovecutoff[i] < 1.0) { sumabove[i] = -99.0; }
                else { sumabove[i] = sumabove[i] / Numsimabovecutoff[i]; }

                // No realisation below cutoff gives a mean below of -99.
                if (Convert.ToDouble(Numsim) - Numsimabovecutoff[i] < 1.0) { sumbelow[i] = -99.0; }
                else { sumbelow[i] = sumbelow[i] / (Convert.ToDouble(Numsim) - Numsimabovecutoff[i]); }

                // For example, 2 of 4 realisations at or above the cutoff give 0.5.
                Numsimabovecutoff[i] = Numsimabovecutoff[i] / Convert.ToDouble(Numsim);

                result.Add(new ProbAboveCutoffResult(xc, yc, zc, coorString[3].Trim(), Numsimabovecutoff[i], sumabove[i], sumbelow[i]));
            }

            binaryReader.Close();
            Numsimabovecutoff = null;
            sumabove = null;
            sumbelow = null;

            return result;
        }

        /// <summary>
        /// Per-block lower and upper bounds of the central interval holding prob percent of the
        /// realisations.
        /// </summary>
        public static IEnumerable<ZIntervalResult> SymmetricalInterval(ModelParams modelParams, SimReblockParams reBlockparm,
            double prob)
        {
            // Builds plotting positions over the nsim sorted realisations, turns the interval into
            // lower and upper tail probabilities, and locates each tail between two positions
            // once. Every block then applies the same indices and weights to its own sorted
            // values.
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX)
            + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);

            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinatesReblock_" + strReblockName;
            string blockCoorFile = Path.Combine(outasciiCoorPath, outasciiCoorName);

            reblock = new SgsReblockHelper(modelParams, reBlockparm);
            int NumBlock = GetNumBlock(reblock);

            if (!File.Exists(blockCoorFile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            int nsim = modelParams.Numsim;
            if (prob > 100.0 || prob < 0.0)
            {
                // An out-of-range probability falls back to a 95% interval.
                prob = 95.0;
            }

            // prob is a percentage, so 90 becomes 0.9.
            double lt = (double)(prob) / 100.0;
            double lt1 = 0.0, lt2 = 0.0, lt3 = 0.0, lt4 = 0.0;

            double lutr1 = 0.0;
            double lutr2 = 0.0; int jlutr1 = 0, jlutr2 = 0;

            // Needs nsim of at least 1. With nsim 0 the array is empty and acum[0] throws
            // IndexOutOfRangeException.
            float[] acum = new float[nsim];

            float aa = 1.0f / nsim;
            // Plotting positions are (i + 0.5) / n. For example, n = 4 gives 0.125, 0.375, 0.625
            // and 0.875.
            acum[0] = 0.5f * aa;

            for (int i = 1; i < nsim; i++) { acum[i] = acum[i - 1] + aa; }

            // These are the lower and upper tail probabilities of the central interval. For
            // example, prob 90 gives 0.05 and 0.95. With n = 4 both fall outside the plotting
            // positions, so the smallest and largest realisations are used.
            lutr1 = (1.0 - lt) / 2.0;

            if (lutr1 < acum[0])
            {
                lutr1 = acum[0];
            }
            else
            {
                // The index returned by SgsSub.Locate is used as the lower neighbour, and the next
                // plotting position as the upper one.
                jlutr1 = SgsSub.Locate(acum, lutr1);
                // lt1 is the fractional position of the tail probability between the two
                // neighbouring plotting positions, and lt2 is its complement.
                lt1 = (lutr1 - acum[jlutr1]) / (acum[jlutr1 + 1] - acum[jlutr1]);
                lt2 = 1 - lt1;
            }

            lutr2 = (1.0 + lt) / 2.0;

            // At or above the last plotting position the largest realisation is used as the upper
            // bound.
            if (lutr2 >= acum[nsim - 1])
            {
                jlutr2 = nsim - 1;
            }
            else
            {
                // Worked example with nsim 4 and prob 50: the tails are 0.25 and 0.75. With lower
                // neighbours at indices 0 and 2, each weight is (0.25 − 0.125) / 0.25 = 0.5, so
                // the bounds are the mean of the two smallest values and the mean of the two
                // largest.
                jlutr2 = SgsSub.Locate(acum, lutr2);
                lt3 = (lutr2 - acum[jlutr2]) / (acum[jlutr2 + 1] - acum[jlutr2]);
                lt4 = 1.0 - lt3;
            }

            double xs;

            // Every realisation of every block is held in memory at once: NumBlock × nsim doubles.
            double[,] simulatedz = new double[NumBlock, nsim];

            // A missing realisation file throws ArgumentException before any result is built.
            for (int isim = 0; isim < nsim; isim++)
            {
                string blockfilename = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(resultPath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(reblockfile, FileMode.Open)))
                    {
                        for (int n = 0; n < NumBlock; n++)
                        {
                            double.TryParse(reader.ReadString().Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xs);
                            simulatedz[n, isim] = xs;
                        }
                    }
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }
            List<ZIntervalResult> result = new List<ZIntervalResult>();
            BinaryReader binaryReader = new BinaryReader(File.Open(blockCoorFile, FileMode.Open));
            double[] yz = new double[nsim];
            double[,] z = new double[NumBlock, 2];
            string[] coorString;
            double xc, yc, zc;
            for (int n = 0; n < NumBlock; n++)
            {
                coorString = binaryReader.ReadString().Split(',');
                double.TryParse(coorString[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xc);
                double.TryParse(coorString[1], NumberStyles.Float, CultureInfo.InvariantCulture, out yc);
                double.TryParse(coorString[2], NumberStyles.Float, CultureInfo.InvariantCulture, out zc);

                for (int i = 0; i < nsim; i++)
                { yz[i] = simulatedz[n, i]; }
                // Each block's realisations are sorted ascending before interpolation, so any -99
                // values sort first.
                Array.Sort(yz);

                double z1, z2;
                // The clamped lower tail uses the smallest value, and jlutr1 is still 0 in that
                // case.
                if (lutr1 <= acum[0])
                { z1 = yz[jlutr1]; }
                else
                { z1 = lt2 * yz[jlutr1] + lt1 * yz[jlutr1 + 1]; }

                if (jlutr2 == nsim - 1) { z2 = yz[jlutr2]; }
                else { z2 = lt4 * yz[jlutr2] + lt3 * yz[jlutr2 + 1]; }

                // The domain field is passed here without trimming.
                result.Add(new ZIntervalResult(xc, yc, zc, coorString[3], z1, z2));
            }

            binaryReader.Close();

            return result;
        }

        /// <summary>
        /// Per-block value at the given percentile across realisations.
        /// </summary>
        public static IEnumerable<ZPercentileResult> ZPercentile(ModelParams modelParams, SimReblockParams reBlockparm,
            double prob)
        {
            // Uses the same plotting-position scheme as SymmetricalInterval for a single
            // percentile. Numsim here is a local read from modelParams, and it shadows the static
            // field.
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX)
            + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);
            int Numsim = modelParams.Numsim;
            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;
            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinatesReblock_" + strReblockName;
            string blockCoorFile = Path.Combine(outasciiCoorPath, outasciiCoorName);

            reblock = new SgsReblockHelper(modelParams, reBlockparm);
            int NumBlock = GetNumBlock(reblock);

            if (!File.Exists(blockCoorFile)) { throw new ArgumentException("Coordinates file does not exist!"); }

            // Every realisation value is held at once: NumBlock × Numsim doubles.
            double[,] simulatedvar = new double[NumBlock, Numsim];
            double xs;
            for (int isim = 0; isim < Numsim; isim++)
            {
                string blockfilename = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(resultPath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(reblockfile, FileMode.Open)))
                    {
                        for (int n = 0; n < NumBlock; n++)
                        {
                            double.TryParse(reader.ReadString().Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xs);
                            simulatedvar[n, isim] = xs;
                        }
                    }
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }

            if (prob > 100.0 || prob < 0.0)
            {
                // An out-of-range percentile falls back to the median.
                prob = 50.0;
            }

            // Worked example with Numsim 4 and prob 50: lt is 0.5, its lower neighbour is 0.375 at
            // index 1, and lt1 = (0.5 − 0.375) / 0.25 = 0.5. Each block's result is therefore the
            // mean of its second and third sorted values.
            double lt = (double)(prob) / 100.0;
            float[] acum = new float[Numsim];

            double lt1 = 0.0, lt2 = 0.0;
            int jlutr1 = 0;

            float aa = 1.0f / Numsim;
            acum[0] = 0.5f * aa;

            for (int i = 1; i < Numsim; i++) { acum[i] = acum[i - 1] + aa; }
            // A percentile below the first plotting position is clamped to it, which selects the
            // smallest realisation.
            if (lt < acum[0])
            {
                lt = acum[0];
            }
            // A percentile at or beyond the last plotting position selects the largest realisation.
            if (lt >= acum[Numsim - 1]) { jlutr1 = Numsim - 1; }
            if (lt < acum[Numsim - 1])
            {
                jlutr1 = SgsSub.Locate(acum, lt);
                lt1 = (lt - acum[jlutr1]) / (acum[jlutr1 + 1] - acum[jlutr1]);
                lt2 = 1.0 - lt1;
            }

            double[] yz = new double[Numsim];
            List<ZPercentileResult> result = new List<ZPercentileResult>();
            double z = 0.0;
            BinaryReader binaryReader = new BinaryReader(File.Open(blockCoorFile, FileMode.Open));
            string[] coorString;
            double xc, yc, zc;
            for (int n = 0; n < NumBlock; n++)
            {
                coorString = binaryReader.ReadString().Split(',');
                double.TryParse(coorString[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xc);
                double.TryParse(coorString[1], NumberStyles.Float, CultureInfo.InvariantCulture, out yc);
                double.TryParse(coorString[2], NumberStyles.Float, CultureInfo.InvariantCulture, out zc);

                for (int i = 0; i < Numsim; i++)
                { yz[i] = simulatedvar[n, i]; }
                // Sorting each block's values puts its order statistics where the common index and
                // weights expect them.
                Array.Sort(yz);

                // The last index uses the order statistic directly. The others interpolate with
                // the next one.
                if (jlutr1 < Numsim - 1) { z = lt2 * yz[jlutr1] + lt1 * yz[jlutr1 + 1]; }
                else { z = yz[jlutr1]; }

                result.Add(new ZPercentileResult(xc, yc, zc, coorString[3], z));
            }
            simulatedvar = null;
            binaryReader.Close();

            return result;
        }

        #endregion
        #region Postprocessing private function

        /// <summary>
        /// Reads every raw double of point realisation isim until the end of the file, so the array
        /// length is the file's point count. Entries are in point-file order, which is the order
        /// KJI indexes.
        /// </summary>
        private static double[] BinaryGetOneSimNoCoordinates(int isim)
        {
            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.SimFolderPath : model.BasePath + SgsStorageFoder.SimFolderPath;

            List<double> list = new List<double>();

            string fileName = "s" + Convert.ToString(isim);
            string forsim = Path.Combine(resultPath, fileName);

            if (File.Exists(forsim))
            {
                using (BinaryReader reader = new BinaryReader(File.Open(forsim, FileMode.Open)))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length) { list.Add(reader.ReadDouble()); }
                    reader.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + forsim + " does not exist!"); }

            return list.ToArray();
        }

        /// <summary>
        /// Same read as BinaryGetOneSimNoCoordinates, under an explicit base path instead of model.
        /// </summary>
        private static double[] BinaryGetOneSimNoCoordinatesDigLine(string basePath, int isim)
        {
            string sim_folder = basePath + SgsStorageFoder.SimFolderPath;

            List<double> list = new List<double>();

            string simFileName = "s" + Convert.ToString(isim);
            string forsim = Path.Combine(sim_folder, simFileName);

            if (File.Exists(forsim))
            {
                using (BinaryReader reader = new BinaryReader(File.Open(forsim, FileMode.Open)))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length) { list.Add(reader.ReadDouble()); }
                    reader.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + forsim + " does not exist!"); }

            return list.ToArray();
        }

        /// <summary>
        /// Returns field 0, the block value, of each record in file order, parsed with the current
        /// culture. A missing file throws ArgumentException.
        /// </summary>
        private static double[] BinaryGetOneReblockNoCoordinatesDigLine(string basePath, int isim, string strReblockName)
        {
            string resultPath = basePath + SgsStorageFoder.ReblockFolderPath;

            List<double> list = new List<double>();

            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string forsim = Path.Combine(resultPath, reblockFileName);
            if (File.Exists(forsim))
            {
                double xs;
                using (BinaryReader reader = new BinaryReader(File.Open(forsim, FileMode.Open)))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        double.TryParse(reader.ReadString().Split(',')[0], out xs);
                        list.Add(xs);
                    }
                    reader.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + forsim + " does not exist!"); }

            return list.ToArray();
        }

        /// <summary>
        /// Same read as the dig-line version, with the file name built from the helper's block
        /// sizes and the path taken from model.
        /// </summary>
        private static double[] BinaryGetOneReblockNoCoordinates(int isim, SgsReblockHelper reBlock)
        {
            string strReblockName = System.Convert.ToString(reBlock.xsizo) + "x" + System.Convert.ToString(reBlock.ysizo) + "x" + System.Convert.ToString(reBlock.zsizo);

            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            List<double> list = new List<double>();

            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string forsim = Path.Combine(resultPath, reblockFileName);
            if (File.Exists(forsim))
            {
                double xs;
                using (BinaryReader reader = new BinaryReader(File.Open(forsim, FileMode.Open)))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        double.TryParse(reader.ReadString().Split(',')[0], out xs);
                        list.Add(xs);
                    }
                    reader.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + forsim + " does not exist!"); }

            return list.ToArray();
        }


        /// <summary>
        /// Returns the fill field of each record, with the file name built from the helper's block
        /// sizes.
        /// </summary>
        private static double[] BinaryGetReblockProportion(int isim, SgsReblockHelper reBlock)
        {
            string strReblockName = System.Convert.ToString(reBlock.xsizo) + "x" + System.Convert.ToString(reBlock.ysizo) + "x" + System.Convert.ToString(reBlock.zsizo);

            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            List<double> list = new List<double>();

            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string forsim = Path.Combine(resultPath, reblockFileName);
            if (File.Exists(forsim))
            {
                double db;
                using (BinaryReader reader = new BinaryReader(File.Open(forsim, FileMode.Open)))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        double.TryParse(reader.ReadString().Split(',')[2], out db);
                        list.Add(db);
                    }
                    reader.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + forsim + " does not exist!"); }

            return list.ToArray();
        }
        #endregion
        #region Postprocessing helper function
        //===============
        // Output the reblock for one simulation
        //===============
        private static void BinaryStoreReblock(int isim, SimReblockParams reBlockparm,
            double[] average, double[] variance, double[] prob)
        {
            // FileMode.Create replaces any earlier file for this realisation and size. The record
            // count is the length of average, which is the block count from grouping.
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);

            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            if (!Directory.Exists(resultPath)) { Directory.CreateDirectory(resultPath); }

            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string fileName = Path.Combine(resultPath, reblockFileName);
            int numBlock = average.Length;
            using (BinaryWriter writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
            {
                for (int i = 0; i < numBlock; i++)
                {
                    // Each block becomes one length-prefixed string, "average,variance,fill".
                    // Readers take index 0 for the value and index 2 for the fill. The numbers are
                    // written with the invariant culture's ToString and read back with TryParse in
                    // the same culture.
                    writer.Write(average[i].ToString(CultureInfo.InvariantCulture) + "," + variance[i].ToString(CultureInfo.InvariantCulture) + "," + prob[i].ToString(CultureInfo.InvariantCulture));
                }
                writer.Close();
            }
        }

        private static void BinaryStoreReblock2(int isim, SimReblockParams reBlockparm,
    double[] average, double[] variance, double[] prob, double[] meanAbove, double[] probAbove)
        {
            // Five-field variant that writes "average,variance,fill,meanAbove,probAbove",
            // formatted with the current culture's ToString.
            string strReblockName = System.Convert.ToString(reBlockparm.ReblockSize.InX)
                + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + System.Convert.ToString(reBlockparm.ReblockSize.InZ);

            string resultPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            if (!Directory.Exists(resultPath)) { Directory.CreateDirectory(resultPath); }

            string reblockFileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string fileName = Path.Combine(resultPath, reblockFileName);
            int numBlock = average.Length;
            using (BinaryWriter writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
            {
                for (int i = 0; i < numBlock; i++)
                {
                    // This variant adds the mean above cutoff and the probability above cutoff as
                    // the fourth and fifth fields.
                    writer.Write(average[i].ToString() + "," + variance[i].ToString() + "," + prob[i].ToString()
                        + "," + meanAbove[i].ToString() + "," + probAbove[i].ToString());
                }
                writer.Close();
            }
        }


        //======================
        // Computes the block IJK 
        //======================
        private static void CalBlockIJKo()
        {
            // Allocates a fresh KJI, replacing what GetPointIJK loaded, and fills it with the
            // block IJK of each point. It reads NumPoint records from PointCoordinates, where x, y
            // and z are the first three fields.
            KJI = new int[NumPoint];

            string pointCoorFolder = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "PointCoordinates";
            string strInputCoorFile = Path.Combine(pointCoorFolder, fileName);

            // A missing coordinates file throws ArgumentException before any block work.
            if (!File.Exists(strInputCoorFile)) { throw new ArgumentException("Simulation " + strInputCoorFile + " does not exist!"); }
            BinaryReader file = new BinaryReader(File.Open(strInputCoorFile, FileMode.Open));
            {
                double x, y, z;
                string[] coor;
                for (int i = 0; i < NumPoint; i++)
                {
                    coor = file.ReadString().Split(',');
                    double.TryParse(coor[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    double.TryParse(coor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    double.TryParse(coor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                    // Maps each point to the IJK of the block that contains it, in point-file
                    // order.
                    KJI[i] = reblock.IJKGslibBlock(x, y, z);
                }
            }
            file.Close();
        }

        //======================
        // Computes the block XC YC ZC output of Reblock
        //======================
        private static void CalBlockXcYcZco()
        {
            // Writes two parallel files in KJIo order: "BlockCoordinates" + ReblockFileName with
            // text records, and "BlockIJK" + ReblockFileName with one Int32 per block. Existing
            // files are replaced.
            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            double x, y, z;
            string outasciiCoorFile = Path.Combine(outasciiCoorPath, "BlockCoordinates" + ReblockFileName);
            string outasciiIJKFile = Path.Combine(outasciiCoorPath, "BlockIJK" + ReblockFileName);

            BinaryWriter writer_coor = new BinaryWriter(File.Open(outasciiCoorFile, FileMode.Create));
            BinaryWriter writer_ijk = new BinaryWriter(File.Open(outasciiIJKFile, FileMode.Create));

            int ix, iy, iz;
            // The block order written here is the KJIo order. The per-realisation reblock files
            // use the same order, so record n in each file refers to the same block.
            for (int i = 0; i < KJIo.Length; i++)
            {
                // The static reblock helper decodes each IJK and returns the block centre, using
                // the sizes set in PreCalculation.
                reblock.IxyzBlock(KJIo[i], out ix, out iy, out iz);

                reblock.XcYcZcBlock(ix, iy, iz, out x, out y, out z);

                // One length-prefixed string per block, "x,y,z,domain". All readers split it on
                // commas and take index 3 as the domain.
                writer_coor.Write(x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + "," + z.ToString(CultureInfo.InvariantCulture) + "," + Domaino[i]);
                // A raw Int32, read back with ReadInt32 in the dig-line sort.
                writer_ijk.Write(KJIo[i]);
            }
            writer_coor.Close();
            writer_ijk.Close();
        }

        //====================================
        // Calculate the number of points fall in each block
        //====================================
        private static void CalNumPointsInBlock()
        {
            // Groups point positions by block IJK. For example, KJI 7, 3, 7, 3 gives KJIo 7, 3,
            // counts 2 and 2, and KJI rewritten as 0, 2, 1, 3. Domain and KJI must have the same
            // length, and model.DomainName needs at least one name.
            string[] dnames = model.DomainName.ToArray();

            List<GroupIJK> list = new List<GroupIJK>();
            for (int i = 0; i < KJI.Length; i++) { list.Add(new GroupIJK(KJI[i], i, Domain[i])); }

            // The query is deferred and enumerated three times below. Its source list is captured
            // when the query is built, so setting list to null afterwards does not affect it.
            var ijkGroup = from item in list
                           group item by item.ijk into n
                           select n;

            NumPointsInEachBlock = ijkGroup.Select(n => n.Count()).ToArray();

            list = null;

            // The keys are enumerated in the same first-appearance order as the counts above and
            // the loop below. This keeps KJIo, NumPointsInEachBlock and Domaino aligned by index.
            KJIo = ijkGroup.Select(v => v.Key).ToArray();
            NumBlock = KJIo.Length;
            Domaino = new string[NumBlock];

            int[] count;
            string maxd;
            int j = 0;
            int localmax;

            List<int> order = new List<int>();

            foreach (var n in ijkGroup)
            {
                //Count Points in each domain

                count = new int[dnames.Length];
                maxd = dnames[0];

                // Point indices are appended group by group, which builds the new KJI.
                foreach (var element in n)
                {
                    order.Add(element.order);
                    for (int i = 0; i < dnames.Length; i++)
                    {
                        // Both sides are trimmed, so domain names that differ only by padding
                        // still match.
                        if (element.Domain.Trim() == dnames[i].Trim()) { count[i]++; }
                    }
                }

                // For example, with names A and B and block points A, A and B, the counts are 2
                // and 1, so the block domain is A.
                localmax = count[0];
                for (int i = 1; i < dnames.Length; i++)
                {
                    // The block domain is the one with the most points. A tie keeps the earlier
                    // name, and a block with no matching names gets dnames[0].
                    if (localmax < count[i]) { localmax = count[i]; maxd = dnames[i]; }
                }

                Domaino[j] = maxd;
                j++;
            }

            // From here on KJI no longer holds IJK values. It holds the original point indices,
            // ordered so that each block's points are contiguous.
            KJI = order.ToArray();
            order = null;
        }

        /// <summary>
        /// Applies the same grouping and domain rule as CalNumPointsInBlock. It also counts each
        /// domain per block, prints those counts to the console, and waits for a line of console
        /// input before going on to the next block.
        /// </summary>
        private static void CalNumPointsInBlockAndPercentageInDomain()
        {
            string[] dnames = model.DomainName.ToArray();
            int[] countAllDomain;
            List<GroupIJK> list = new List<GroupIJK>();
            for (int i = 0; i < KJI.Length; i++) { list.Add(new GroupIJK(KJI[i], i, Domain[i])); }

            var ijkGroup = from item in list
                           group item by item.ijk into n
                           select n;

            NumPointsInEachBlock = ijkGroup.Select(n => n.Count()).ToArray();

            list = null;

            KJIo = ijkGroup.Select(v => v.Key).ToArray();
            NumBlock = KJIo.Length;
            Domaino = new string[NumBlock];

            int[] count;
            List<int> order = new List<int>();
            string maxd;
            int j = 0;
            int localmax;
            foreach (var n in ijkGroup)
            {
                count = new int[dnames.Length];
                maxd = dnames[0];
                countAllDomain = new int[dnames.Length];
                foreach (var element in n)
                {
                    order.Add(element.order);
                    for (int i = 0; i < dnames.Length; i++)
                    {
                        if (element.Domain.Trim() == dnames[i].Trim())
                        {
                            count[i]++;
                            countAllDomain[i]++;
                        }
                    }
                }

                for (int i = 0; i < dnames.Length; i++) { Console.WriteLine(j.ToString() + "  " + countAllDomain[i].ToString()); }
                Console.ReadLine();

                localmax = count[0];
                for (int i = 1; i < dnames.Length; i++)
                {
                    if (localmax < count[i]) { localmax = count[i]; maxd = dnames[i]; }
                }
                Domaino[j] = maxd;
                j++;
            }
            KJI = order.ToArray();
            order = null;
        }

        /// <summary>
        /// Sets KJIo and Domaino with the same grouping and majority rule, but leaves KJI,
        /// NumPointsInEachBlock and NumBlock as they were.
        /// </summary>
        private static void CalNumPointsInBlockM()
        {
            string[] dnames = model.DomainName.ToArray();

            List<GroupIJK> list = new List<GroupIJK>();
            for (int i = 0; i < KJI.Length; i++) { list.Add(new GroupIJK(KJI[i], i, Domain[i])); }

            var ijkGroup = from item in list
                           group item by item.ijk into n
                           select n;

            list = null;

            KJIo = ijkGroup.Select(v => v.Key).ToArray();
            Domaino = new string[KJIo.Length];

            int[] count;
            string maxd;
            int j = 0;
            int localmax;
            foreach (var n in ijkGroup)
            {
                count = new int[dnames.Length];
                maxd = dnames[0];
                foreach (var element in n)
                {
                    for (int i = 0; i < dnames.Length; i++)
                    {
                        if (element.Domain.Trim() == dnames[i].Trim())
                        {
                            count[i]++;
                        }
                    }
                }

                localmax = count[0];
                for (int i = 1; i < dnames.Length; i++)
                {
                    if (localmax < count[i]) { localmax = count[i]; maxd = dnames[i]; }
                }
                Domaino[j] = maxd;
                j++;
            }
        }

        /// <summary>
        /// Same pairing and sort as GetSortedBlockIJKandDomainDigLine, with paths from model and
        /// the name built from the helper's block sizes.
        /// </summary>
        private static void GetSortedBlockIJKandDomain(SgsReblockHelper reBlock, out int[] sortedijk, out int[] order, out string[] domain)
        {
            string strReblockName = System.Convert.ToString(reBlock.xsizo) + "x" + System.Convert.ToString(reBlock.ysizo) + "x" + System.Convert.ToString(reBlock.zsizo);

            string blockCoorFolder = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;

            string blockIJKFile = Path.Combine(blockCoorFolder, "BlockCoordinatesReblock_" + strReblockName);
            string blockCoorFile = Path.Combine(blockCoorFolder, "BlockIJKReblock_" + strReblockName);

            int NumBlock = GetNumBlock(reblock);

            if (!File.Exists(blockIJKFile) || !File.Exists(blockCoorFile))
            { throw new ArgumentException("Coordinates file/IJK file does not exist!"); }

            string[] dom;
            List<GroupIJK> list = new List<GroupIJK>();
            BinaryReader reader_coor = new BinaryReader(File.Open(blockIJKFile, FileMode.Open));
            BinaryReader reader_ijk = new BinaryReader(File.Open(blockCoorFile, FileMode.Open));
            for (int i = 0; i < NumBlock; i++)
            {
                dom = reader_coor.ReadString().Split(',');
                // The split record comes from the BlockCoordinates file, which holds the domain at
                // index 3. The Int32 comes from the BlockIJK file.
                list.Add(new GroupIJK(reader_ijk.ReadInt32(), i, dom[3].Trim()));
            }

            list = list.OrderBy(v => v.ijk).ToList();
            sortedijk = list.Select(v => v.ijk).ToArray();
            order = list.Select(v => v.order).ToArray();
            domain = list.Select(v => v.Domain).ToArray();
            list = null;

            reader_coor.Close();
            reader_ijk.Close();
        }

        /// <summary>
        /// Reads NumPoint raw Int32 values from IJKAllDomain into KJI, in point-file order.
        /// </summary>
        private static void GetPointIJK()
        {
            string pointCoorFolder = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "IJKAllDomain";
            string strInputIJKFile = Path.Combine(pointCoorFolder, fileName);

            KJI = new int[NumPoint];
            using (BinaryReader reader = new BinaryReader(File.Open(strInputIJKFile, FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++) { KJI[i] = reader.ReadInt32(); }

                reader.Close();
            }
        }

        /// <summary>
        /// Reads IJKAllDomain as text records starting with the IJK and returns the IJK values
        /// sorted ascending, each with its file position in order. The number of records read is
        /// the static NumPoint.
        /// </summary>
        private static void GetPointIJKSorted(out int[] sortedIJK, out int[] order)
        {
            string pointCoorFolder = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "IJKAllDomain";
            string strInputIJKFile = Path.Combine(pointCoorFolder, fileName);

            GetNumPoint();

            int ijk;
            List<TmpArray> list = new List<TmpArray>();

            if (!File.Exists(strInputIJKFile)) { throw new ArgumentException("IJK file " + strInputIJKFile + " does not exist!"); }

            using (BinaryReader reader = new BinaryReader(File.Open(strInputIJKFile, FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++)
                {
                    int.TryParse(reader.ReadString().Split(',')[0], out ijk);
                    list.Add(new TmpArray(ijk, i));
                }
                reader.Close();
            }
            list = list.OrderBy(v => v.ijk).ToList();
            order = list.Select(v => v.order).ToArray();
            sortedIJK = list.Select(v => v.ijk).ToArray();
        }

        /// <summary>
        /// Fills Domain from field 3 of each PointCoordinates record. NumPoint must be set first.
        /// </summary>
        private static void GetPointDomain()
        {
            string pointCoorFolder = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "PointCoordinates";
            string strInputCoorFile = Path.Combine(pointCoorFolder, fileName);

            Domain = new string[NumPoint];
            using (BinaryReader reader = new BinaryReader(File.Open(strInputCoorFile, FileMode.Open)))
            {
                for (int isim = 0; isim < NumPoint; isim++)
                {
                    Domain[isim] = reader.ReadString().Split(',')[3].Trim();
                }

                reader.Close();
            }
        }

        /// <summary>
        /// Builds the name from the helper's block sizes, so sizes 10, 10 and 5 give
        /// "NumblockReblock_10x10x5", and returns the count on its first line. A missing file
        /// throws ArgumentException, and an unparsable line gives 0.
        /// </summary>
        private static int GetNumBlock(SgsReblockHelper reBlock)
        {
            string strOutputName = System.Convert.ToString(reBlock.xsizo.ToString() + "x" + System.Convert.ToString(reBlock.ysizo) + "x" + System.Convert.ToString(reBlock.zsizo));

            string blockCoorFolder = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string fileName = "NumblockReblock_" + strOutputName;
            string strNumBloc = Path.Combine(blockCoorFolder, fileName);

            int NumBlock = 0;

            if (!File.Exists(strNumBloc)) { throw new ArgumentException("Numblock does not exist!"); }

            using (StreamReader reader = new StreamReader(strNumBloc))
            {
                int.TryParse(reader.ReadLine(), out NumBlock);
            }

            return NumBlock;
        }

        /// <summary>
        /// Reads the first line of Numpoint under the model's coordinates folder. A missing file
        /// makes StreamReader throw FileNotFoundException.
        /// </summary>
        private static int GetNumPoint()
        {
            string pointCoorFolder = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;

            string fileName = "Numpoint";
            string strNumpoint = Path.Combine(pointCoorFolder, fileName);

            int NumPoint = 0;

            using (StreamReader reader = new StreamReader(strNumpoint))
            {
                int.TryParse(reader.ReadLine(), out NumPoint);
            }

            return NumPoint;
        }

        /// <summary>
        /// Counts the leading values that lie at or below zEnd, within eps.
        /// </summary>
        private static int GetNumLayer(double[] zc, double zEnd)
        {
            int k = 0;
            bool notEnd = true;
            // For example, values 100, 105 and 110 with zEnd 105 give 2, since the scan stops at
            // 110.
            while (k < zc.Length && notEnd)
            {
                notEnd = false;
                if (zc[k] <= zEnd + eps) { k++; notEnd = true; }
            };
            return k;
        }

        /// <summary>
        /// Cutoff-aware variant: it reblocks each realisation with the above-cutoff statistics and
        /// writes five-field records.
        /// </summary>
        private static void ReblockAllSimAndStore2(double cutoff, SimReblockParams reBlockparm)
        {
            double[] sims, average, variance, prob, meanAbove, probAbove;

            for (int isim = 0; isim < Numsim; isim++)
            {
                sims = BinaryGetOneSimNoCoordinates(isim);
                ReblockGroupByOneSimWithVar(cutoff, sims, out average, out variance, out prob, out meanAbove, out probAbove);
                BinaryStoreReblock2(isim, reBlockparm, average, variance, prob, meanAbove, probAbove);
            }
        }

        /// <summary>
        /// Realisations are processed one at a time, so only one point array and three block arrays
        /// are in memory at once. Each output file replaces any earlier one for that realisation.
        /// </summary>
        private static void ReblockAllSimAndStore(SimReblockParams reBlockparm)
        {
            double[] average, variance, prob;

            for (int isim = 0; isim < Numsim; isim++)
            {
                ReblockGroupByOneSimWithVar(BinaryGetOneSimNoCoordinates(isim), out average, out variance, out prob);
                BinaryStoreReblock(isim, reBlockparm, average, variance, prob);
            }
        }

        private static void ReblockGroupByOneSimWithVar(double[] sim, out double[] average, out double[] variance, out double[] prob)
        {
            // The output arrays are indexed like KJIo, which is also the order in which
            // CalBlockXcYcZco writes coordinates.
            average = new double[KJIo.Length];
            variance = new double[KJIo.Length];
            prob = new double[KJIo.Length];

            int ii = 0;
            for (int i = 0; i < KJIo.Length; i++)
            {
                // KJI has been rewritten into point indices grouped block by block, in the same
                // group order as KJIo and NumPointsInEachBlock. ii walks it once across all
                // blocks. CalNumPointsInBlock must therefore have run first.
                for (int j = 0; j < NumPointsInEachBlock[i]; j++)
                {
                    //Calcultes the average and the variance of simulated values inside each block
                    if (sim[KJI[ii]] > -98.0)
                    {
                        // Only values above -98 count, so -99 markers are skipped and prob counts
                        // the informed points.
                        average[i] = average[i] + sim[KJI[ii]];
                        variance[i] = variance[i] + sim[KJI[ii]] * sim[KJI[ii]]; prob[i]++;
                    }
                    ii++;
                }
            }

            //Final Result after debocking
            for (int i = 0; i < KJIo.Length; i++)
            {
                // Worked example: a block with points 2, 4 and -99 and an nsublocko of 8 has 2
                // informed points, average 3, variance 10 − 9 = 1 and fill 2 / 8 = 0.25.
                if (prob[i] > 0)
                {
                    average[i] = average[i] / System.Math.Max(1.0, prob[i]);
                    // Within-block variance is E[x²] − mean², clamped at 0 to absorb rounding. For
                    // example, points 2 and 4 give mean 3, E[x²] 10 and variance 1.
                    variance[i] = variance[i] / System.Math.Max(1.0, prob[i]) - (average[i]) * (average[i]);
                    variance[i] = System.Math.Max(variance[i], 0.0);
                    // Fill is the number of informed points over the points in a full block
                    // (nsublocko). For example, 6 of 8 gives 0.75.
                    prob[i] = Convert.ToDouble(prob[i]) / Convert.ToDouble(reblock.nsublocko);
                }
                else
                {
                    // A block with no informed point stores -99 in all three fields. Later readers
                    // test values against -98 or unest.
                    average[i] = unest; variance[i] = unest; prob[i] = unest;
                }
            }
        }

        private static void ReblockGroupByOneSimWithVar(double cutoff, double[] sim, out double[] average, out double[] variance,
            out double[] prob, out double[] meanAbove, out double[] probAbove)
        {
            // Unlike the version above, every point value enters the sums with no -98 test, and
            // the means divide by all points in the block.
            average = new double[KJIo.Length];
            variance = new double[KJIo.Length];
            prob = new double[KJIo.Length];
            meanAbove = new double[KJIo.Length];
            probAbove = new double[KJIo.Length];

            int ii = 0;
            for (int i = 0; i < KJIo.Length; i++)
            {
                for (int j = 0; j < NumPointsInEachBlock[i]; j++)
                {
                    //Calcultes the average and the variance of simulated values inside each block
                    if (sim[KJI[ii]] >= cutoff)
                    {
                        // Points at or above the cutoff feed the mean above and its count.
                        meanAbove[i] = meanAbove[i] + sim[KJI[ii]];
                        probAbove[i] = probAbove[i] + 1.0;
                    }

                    average[i] = average[i] + sim[KJI[ii]];
                    variance[i] = variance[i] + sim[KJI[ii]] * sim[KJI[ii]];
                    ii++;
                }
            }

            //Final Result after debocking
            for (int i = 0; i < KJIo.Length; i++)
            {
                // Only blocks with a positive sum of values get statistics. All others get unest
                // in the first three fields.
                if (average[i] > 0)
                {
                    average[i] = average[i] / System.Math.Max(1.0, NumPointsInEachBlock[i]);
                    variance[i] = variance[i] / System.Math.Max(1.0, NumPointsInEachBlock[i]) - (average[i]) * (average[i]);
                    variance[i] = System.Math.Max(variance[i], 0.0);
                    // Fill here counts every point in the block, informed or not.
                    prob[i] = Convert.ToDouble(NumPointsInEachBlock[i]) / Convert.ToDouble(reblock.nsublocko);
                    // For example, points 0.5, 1.5 and 2.5 with cutoff 1.0 give a mean above of
                    // 4.0 / 2 = 2.0 and a probAbove of 2 / 3.
                    meanAbove[i] = meanAbove[i] / System.Math.Max(probAbove[i], 1.0);
                    // probAbove becomes the fraction of the block's points at or above the cutoff.
                    probAbove[i] = probAbove[i] / System.Math.Max((double)NumPointsInEachBlock[i], 1);
                }
                else
                {
                    average[i] = unest; variance[i] = unest; prob[i] = unest;
                }
            }
        }

        private static void AscciStoreNumblock()
        {
            // Writes NumBlock as the only line of "Numblock" + ReblockFileName, which GetNumBlock
            // and GetNumBlockDigLine read back. The file is replaced each time.
            string strOutputName = ReblockFileName;
            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "Numblock" + strOutputName;
            string outasciiCoorFile = Path.Combine(outasciiCoorPath, outasciiCoorName);

            StreamWriter writer = new StreamWriter(outasciiCoorFile);

            writer.WriteLine(NumBlock);

            writer.Close();
        }

        private static void StoreConditionalVarianceNoCoordinates(ModelParams modelParams, SimReblockParams reBlockparm,
            string strReblockName)
        {
            // Variant that rebuilds the reblock helper from a name such as "10x10x5", split on
            // lowercase x. Its arrays are sized by the static NumBlock, and its files are named
            // from the static ReblockFileName.
            int Numsim = modelParams.Numsim;

            string basePath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            string outasciiCoorPath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string outasciiCoorName = "BlockCoordinatesReblock_" + strReblockName;
            string blockCoorFile = Path.Combine(outasciiCoorPath, outasciiCoorName);

            string[] reblockSize = strReblockName.Split('x');

            double xSize;
            double ySize;
            double zSize;

            double.TryParse(reblockSize[0], out xSize);
            double.TryParse(reblockSize[1], out ySize);
            double.TryParse(reblockSize[2], out zSize);

            reblock = new SgsReblockHelper(modelParams, new SimReblockParams(new Size3<double>(xSize, ySize, zSize)));
            GetNumBlock(reblock);

            double[] simulatedz = new double[NumBlock];

            double[] simulatedz2 = new double[NumBlock];
            double ax = -99.0;

            for (int isim = 0; isim < Numsim; isim++)
            {
                string blockfilename = ReblockFileName + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(basePath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    using (BinaryReader binaryReader = new BinaryReader(File.Open(reblockfile, FileMode.Open)))
                    {
                        for (int n = 0; n < NumBlock; n++)
                        {
                            // Parsed with the current culture.
                            double.TryParse(binaryReader.ReadString().Split(',')[0], out ax);
                            // Values above unest (-99) are accumulated into the sum and the sum of
                            // squares.
                            if (ax > unest) { simulatedz[n] = simulatedz[n] + ax; simulatedz2[n] = simulatedz2[n] + ax * ax; }
                            else { simulatedz[n] = -99; simulatedz2[n] = -99; }
                        }
                        binaryReader.Close();
                    }
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }

            using (BinaryWriter writer = new BinaryWriter(File.Open(Path.Combine(string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath, "BlockConditionalVar" + ReblockFileName), FileMode.Create)))
            {
                double partVar, fp;
                for (int n = 0; n < NumBlock; n++)
                {
                    fp = 0; partVar = 0;
                    if (simulatedz[n] > unest)
                    {
                        // Conditional variance across realisations is E[x²] − E[x]², clamped at 0.
                        // For example, values 1 and 3 give 2 and 5, so the variance is 1.
                        fp = simulatedz[n] / Convert.ToDouble(Numsim);
                        partVar = simulatedz2[n] / Convert.ToDouble(Numsim);

                        simulatedz2[n] = System.Math.Max(0.0, partVar - fp * fp);
                    }
                    else
                    {
                        simulatedz2[n] = -99.0;
                    }
                    writer.Write(simulatedz2[n]);
                }
                writer.Close();
            }
        }

        private static void StoreConditionalVarianceNoCoordinates()
        {
            // Streams every realisation once, summing values and squares per block, then writes
            // one double per block to "BlockConditionalVar" + ReblockFileName. The arrays are
            // sized by the static NumBlock, and GetNumBlock here only requires the count file to
            // exist, throwing ArgumentException otherwise.
            string basePath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            GetNumBlock(reblock);

            double[] simulatedz = new double[NumBlock];

            double[] simulatedz2 = new double[NumBlock];
            double ax = -99.0;

            for (int isim = 0; isim < Numsim; isim++)
            {
                string blockfilename = ReblockFileName + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(basePath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    using (BinaryReader binaryReader = new BinaryReader(File.Open(reblockfile, FileMode.Open)))
                    {
                        for (int n = 0; n < NumBlock; n++)
                        {
                            double.TryParse(binaryReader.ReadString().Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out ax);
                            // A value at or below -99 sets both sums for that block to -99.
                            if (ax > unest) { simulatedz[n] = simulatedz[n] + ax; simulatedz2[n] = simulatedz2[n] + ax * ax; }
                            else { simulatedz[n] = -99; simulatedz2[n] = -99; }
                        }
                        binaryReader.Close();
                    }
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }

            using (BinaryWriter writer = new BinaryWriter(File.Open(Path.Combine(string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath, "BlockConditionalVar" + ReblockFileName), FileMode.Create)))
            {
                double partVar, fp;
                for (int n = 0; n < NumBlock; n++)
                {
                    fp = 0; partVar = 0;
                    // Blocks whose sum is not above unest are written as -99.
                    if (simulatedz[n] > unest)
                    {
                        // For example, four realisations 0.5, 1.2, 2.0 and 0.8 give E[x] 1.125 and
                        // E[x²] 6.33 / 4 = 1.5825, so the variance is 1.5825 − 1.265625 =
                        // 0.316875.
                        fp = simulatedz[n] / Convert.ToDouble(Numsim);
                        partVar = simulatedz2[n] / Convert.ToDouble(Numsim);

                        simulatedz2[n] = System.Math.Max(0.0, partVar - fp * fp);
                    }
                    else
                    {
                        simulatedz2[n] = -99.0;
                    }
                    writer.Write(simulatedz2[n]);
                }
                writer.Close();
            }
        }

        private static void StoreEtypeNoCoordinates()
        {
            // Streams every realisation once. It needs NumBlock, Numsim and ReblockFileName from
            // PreCalculation.
            double[] simulated = new double[NumBlock];

            string basePath = string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath;

            double ax;
            for (int isim = 0; isim < Numsim; isim++)
            {
                string blockfilename = ReblockFileName + "_s" + Convert.ToString(isim);
                string reblockfile = Path.Combine(basePath, blockfilename);
                if (File.Exists(reblockfile))
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(reblockfile, FileMode.Open)))
                    {
                        for (int n = 0; n < NumBlock; n++)
                        {
                            double.TryParse(reader.ReadString().Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out ax);
                            // The block etype accumulates the sum of realisation values.
                            if (ax > unest && simulated[n] != unest) { simulated[n] = simulated[n] + ax; } else { simulated[n] = -99.0; }
                        }
                        reader.Close();
                    }
                }
                else { throw new ArgumentException("Simulation " + reblockfile + " does not exist!"); }
            }

            // Print Etype
            BinaryWriter etype = new BinaryWriter(File.Open(Path.Combine(string.IsNullOrEmpty (model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.ReblockFolderPath : model.BasePath + SgsStorageFoder.ReblockFolderPath, "BlockEtype" + ReblockFileName), FileMode.Create));

            // For example, 0.5, 1.2, 2.0 and 0.8 sum to 4.5, giving an etype of 1.125. A block
            // once set to -99 stays -99 because of the unest test above.
            double prd;
            for (int i = 0; i < NumBlock; i++)
            {
                // Etype is the average over Numsim realisations, or unest when the block is
                // unestimated.
                if (simulated[i] > unest) { prd = simulated[i] / Convert.ToDouble(Numsim); }
                else { prd = unest; }

                // One raw double per block, in block-file order. Readers pair each value with the
                // coordinate record at the same position.
                etype.Write(prd);
            }
            etype.Close();
        }
        #endregion

        /// <summary>
        /// Links an IJK value to its original file position and its domain, so that sorting or
        /// grouping keeps that link.
        /// </summary>
        private class GroupIJK
        {
            public int ijk; public int order; public string Domain;
            public GroupIJK(int _ijk, int _order, string _dom) { ijk = _ijk; order = _order; Domain = _dom; }
        }

        /// <summary>
        /// Pairs an IJK with its file position, without a domain. GetPointIJKSorted sorts a list of
        /// these.
        /// </summary>
        private class TmpArray
        {
            public int ijk; public int order;
            public TmpArray(int _ijk, int _order) { ijk = _ijk; order = _order; }
        }

        #region Old variables
        private static double[] average;
        private static double[] variance;
        private static double[] prob;
        /// <summary>
        /// Per-point domain in point-file order, set by GetPointDomain.
        /// </summary>
        private static string[] Domain;
        /// <summary>
        /// Per-block domain, aligned by index with KJIo.
        /// </summary>
        private static string[] Domaino;

        /// <summary>
        /// Point count read from the Numpoint file.
        /// </summary>
        private static int NumPoint;
        /// <summary>
        /// Number of distinct block IJK values found by grouping. It sizes the variance and etype
        /// arrays and is written to the Numblock file.
        /// </summary>
        private static int NumBlock;
        /// <summary>
        /// Distinct block IJK values in first-appearance order. This order is the record order of
        /// every block file PreCalculation writes.
        /// </summary>
        private static int[] KJIo;
        /// <summary>
        /// Holds the block IJK of each point after CalBlockIJKo, then the point indices grouped by
        /// block after CalNumPointsInBlock.
        /// </summary>
        private static int[] KJI;
        /// <summary>
        /// Points per block, aligned with KJIo. The counts sum to the number of points grouped.
        /// </summary>
        private static int[] NumPointsInEachBlock;

        /// <summary>
        /// "Reblock_" plus the XxYxZ block sizes. PreCalculation sets it, and it names every block
        /// file PreCalculation writes.
        /// </summary>
        private static string ReblockFileName;

        /// <summary>
        /// Realisation count, overwritten by PreCalculation, PointDigLineHelper and several output
        /// methods.
        /// </summary>
        private static int Numsim;

        public double[] x;
        public double[] y;
        public double[] z;
        public double[] Mean;
        public double[] MeanAbobe;
        public double[] MeanBelow;
        public double[] ProbAbove;
        public double[] ThresholdProbabilities;
        public double[] RealtiveDensity;
        public int[] I;
        public int[] J;
        public int[] K;
        public int[] DigLine;

        private class TempOptimumDigLine
        {
            public int Order;
            public string Domain;
            public double x;
            public double y;
            public double z;

            public TempOptimumDigLine(int _i, double _x, double _y, double _z, string _dom)
            { Order = _i; Domain = _dom; x = _x; y = _y; z = _z; }
        }

        /// <summary>
        /// Point-grid counts per axis, set by PointDigLineHelper and never below 1.
        /// </summary>
        private static int nx;
        private static int ny;
        private static int nz;

        private static int nxy;
        private static int nxyz;

        /// <summary>
        /// Block-grid counts per axis, set by BlockDigLineHelper, with a partial edge block counted
        /// as a whole one.
        /// </summary>
        private static int nxo;
        private static int nyo;
        private static int nzo;
        private static int nxyo;
        private static int nxyzo;

        /// <summary>
        /// Centre of the first point, taken from the centroid passed to PointDigLineHelper.
        /// </summary>
        private static double xmn;
        private static double ymn;
        private static double zmn;

        /// <summary>
        /// Centre of the first block, offset from the first point by half a block less half a
        /// point.
        /// </summary>
        private static double xmno;
        private static double ymno;
        private static double zmno;

        /// <summary>
        /// Point sizes, which the coordinate and layer calculations for points step by.
        /// </summary>
        private static double xsiz;
        private static double ysiz;
        private static double zsiz;
        /// <summary>
        /// Block sizes, which the coordinate and layer calculations for blocks step by.
        /// </summary>
        private static double xsizo;
        private static double ysizo;
        private static double zsizo;

        #endregion
    }
}
