/*
 * Carries the settings for the back-transform; of these, BppmtHelper reads only
 * SpatialDecorrelation, to decide whether to load the spatial matrix.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class BppmtParms
    {
        public int Nvars { get; set; }
        public int Nrows { get; set; }
        public bool SpatialDecorrelation { get; set; }
        public bool EnforeceN01 { get; set; }

        public BppmtParms(int nvars, int nrows, bool spatialDecor, bool isN01)
        {
            Nvars = nvars;
            Nrows = nrows;
            SpatialDecorrelation = spatialDecor;
            EnforeceN01 = false;
            
        }
    }
}
