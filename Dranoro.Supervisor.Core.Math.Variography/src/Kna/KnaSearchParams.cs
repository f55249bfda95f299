namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    /// <summary>
    /// Search limits for picking samples. Ranges and angles describe the search ellipsoid.
    /// </summary>
    public class KnaSearchParams
    {
        // Minimum no. of samples
        public int MinSamples { get; private set; }
        // Maximum no. of samples
        public int MaxSamples { get; private set; }
        // Maximum no. of sample per drill hole (0 = ignore this option)
        public int MaxSamplesPerDrillHole { get; private set; }

        // Search range along x (isotropic azimuth)
        public double SearchRange1 { get; private set; }
        // Search range along y (semi-major azimuth)
        public double SearchRange2 { get; private set; }
        // Search range along z (major azimuth)
        public double SearchRange3 { get; private set; }


        //  Search ellipsoid angles for azimuth, dip & plunge (GEO-EAS convention)
        // -> search angle around z axis , CCW -ve
        public double SearchAngle1 { get; private set; }
        // -> search angle around y axis, Up +ve
        public double SearchAngle2 { get; private set; }
        // -> search angle around x axis, CW +ve
        // X is along easting axis when North
        public double SearchAngle3 { get; private set; }

        public KnaSearchParams(int minSamples, int maxSamples, int maxSamplesPerDrillHole,
            double searchRange1, double searchRange2, double searchRange3,
            double searchAngle1, double searchAngle2, double searchAngle3)
        {
            MinSamples = minSamples;
            MaxSamples = maxSamples;
            MaxSamplesPerDrillHole = maxSamplesPerDrillHole;

            SearchRange1 = searchRange1;
            SearchRange2 = searchRange2;
            SearchRange3 = searchRange3;

            SearchAngle1 = searchAngle1;
            SearchAngle2 = searchAngle2;
            SearchAngle3 = searchAngle3;
        }
    }
}
