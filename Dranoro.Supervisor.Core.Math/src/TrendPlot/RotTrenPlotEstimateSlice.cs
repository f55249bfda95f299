/*
 * Holds up to three sets of estimate figures for one slice, each set being a mean, a sub-block
 * count, a volume and tonnes. The constructors fill the first one, two or all three sets from
 * their arguments. All properties can also be set afterwards.
 */
namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class RotTrenPlotEstimateSlice
    {
        /// <summary>
        /// Leaves all twelve properties at 0.
        /// </summary>
        public RotTrenPlotEstimateSlice()
        {
        }
        /// <summary>
        /// These fields are never assigned in this class, so they keep their default of 0.
        /// </summary>
        private double _mean1 ;
        private double _mean2 ;
        private double _mean3 ;

        private double _vol1 ;
        private double _vol2 ;
        private double _vol3 ;

        private double _ton1 ;
        private double _ton2 ;
        private double _ton3 ;

        private int _bcount1;
        private int _bcount2;
        private int _bcount3;

        public double Mean1
        {
            get;
            set;
        }
        public double SubBlockCount1
        {
            get;
            set;
        }
        public double Volume1
        {
            get;
            set;
        }
        public double Tonnes1
        {
            get;
            set;
        }

        public double Mean2
        {
            get;
            set;
        }
        public double SubBlockCount2
        {
            get;
            set;
        }
        public double Volume2
        {
            get;
            set;
        }

        public double Tonnes2
        {
            get;
            set;
        }

        public double Mean3
        {
            get;
            set;
        }
        public double SubBlockCount3
        {
            get;
            set;
        }
        public double Volume3
        {
            get;
            set;
        }

        public double Tonnes3
        {
            get;
            set;
        }

        /// <summary>
        /// The parameter names match the private fields and hide them, so a line such as Mean1 =
        /// _mean1 reads the argument, not the field.
        /// </summary>
        public RotTrenPlotEstimateSlice(double _mean1 ,int _bcount1, double _vol1 ,double _ton1 )
        {
            Mean1 = _mean1 ;
            // The int count widens to the double property.
            SubBlockCount1 = _bcount1 ;
            Volume1 = _vol1 ;
            Tonnes1 = _ton1 ;
        }
        public RotTrenPlotEstimateSlice(double _mean1, int _bcount1, double _vol1, double _ton1,
                                        double _mean2, int _bcount2, double _vol2, double _ton2)
        {
            Mean1 = _mean1;
            SubBlockCount1 = _bcount1;
            Volume1 = _vol1;
            Tonnes1 = _ton1;

            Mean2 = _mean2;
            SubBlockCount2 = _bcount2;
            Volume2 = _vol2;
            Tonnes2 = _ton2;

            // This constructor has no third-set parameters, so these lines read the private
            // fields, which are 0, and the whole third set ends up 0.
            Mean3 = _mean3;
            SubBlockCount3 = _bcount3;
            Volume3 = _vol3;
            Tonnes3 = _ton3;
        }
        public RotTrenPlotEstimateSlice(double _mean1, int _bcount1, double _vol1, double _ton1,
                                double _mean2, int _bcount2, double _vol2, double _ton2,
                                double _mean3, int _bcount3, double _vol3, double _ton3 )
        {
            Mean1 = _mean1;
            SubBlockCount1 = _bcount1;
            Volume1 = _vol1;
            Tonnes1 = _ton1;

            Mean2 = _mean2;
            SubBlockCount2 = _bcount2;
            Volume2 = _vol2;
            Tonnes2 = _ton2;

            Mean3 = _mean3;
            SubBlockCount3 = _bcount3;
            Volume3 = _vol3;
            Tonnes3 = _ton3;
        }

    }
}
