/*
 * Holds a point cloud as two parallel arrays, a distance and a value per point; the parameterless
 * constructor leaves both arrays null.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public class CloudArray
    {
        #region Constructor

        public CloudArray(){ }

        public CloudArray(int arrayLength)
        {
            Distance = new double[arrayLength];
            Zvalues = new double[arrayLength];
        }

        #endregion

        #region Public properties

        public double[] Distance { get; set; }

        public double[] Zvalues { get; set; }
 
        #endregion
    }

}
