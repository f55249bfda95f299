/*
 * A settable record of sample figures for one slice: its number, sample count, naive and
 * declustered means and top-cuts, and a Y intercept and end.
 */
namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class RotTrendPlotSampleSlice
    {
        private double _yEnd;
        private double _yIntercept;
        private int _samplCount;
        private int _sliceNumber;
        private double _naiveMean;
        private double _naiveTopCut;
        private double _declusteredMean;
        private double _declusteredTopcut;

        public int SliceNumber
        {
            get;
            set;
        }
        public double YIntercept
        {
            get;
            set;
        }
        public double YEnd
        {
            get;
            set;
        }
        public int SamplesCount
        {
            get;
            set;
        }
        public double NaiveMean
        {
            get;
            set;
        }
        public double NaiveTopCut
        {
            get;
            set;
        }
        public double DeclusteredMean
        {
            get;
            set;
        }
        public double DeclusteredTopCut
        {
            get;
            set;
        }

        public RotTrendPlotSampleSlice()
        {

            // The private fields are never written elsewhere in the class, so each of these copies
            // sets 0. From then on the properties hold their values independently of the fields.
            this.SliceNumber = _sliceNumber;
            this.SamplesCount = _samplCount;
            this.NaiveMean = _naiveMean;
            this.NaiveTopCut = _naiveTopCut;
            this.DeclusteredMean = _declusteredMean;
            this.DeclusteredTopCut = _declusteredTopcut;
            this.YIntercept = _yIntercept;
            this.YEnd = _yEnd;
        }

    }
}
