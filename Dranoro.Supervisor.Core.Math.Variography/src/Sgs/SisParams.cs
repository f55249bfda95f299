/*
 * Holds the thresholds and global CDF values for indicator simulation, together with the tail
 * model and the reference data.
 */
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class SisParams
    {
        /// <summary>
        /// NumThreshold comes from the CDF length, and the threshold array is not checked against
        /// it. The min and max data values are copied once from the tail model, so later changes to
        /// that model do not reach them.
        /// </summary>
        public SisParams(double[] cdf, double[] threshold, SisTailModelParms tailModel, IEnumerable<SgsDatum> referenceData)
        {
            NumThreshold = cdf.Length;
            Threshold = threshold;
            Cdf = cdf;
            TailModel = tailModel;
            MaxDataValue = tailModel.MaxDataValue;
            MinDataValue = tailModel.MinDataValue;
            ReferenceData = referenceData;
        }
        
        public IEnumerable<SgsDatum> ReferenceData { get; set; }
        public SisTailModelParms TailModel { get; set; }

        /// <summary>
        ///  Number of thresholds
        /// </summary>
        public int NumThreshold { get; set; }
        
        /// <summary>
        /// Global variables for thresholds
        /// </summary>
        public double[] Threshold { get; set; }
        
        /// <summary>
        /// Global variables for CDF values
        /// </summary>
        public double[] Cdf { get; set; }

        public bool MedIK { get; set; }

        public double MaxDataValue { get; set; }

        public double MinDataValue { get; set; }
    }
}
