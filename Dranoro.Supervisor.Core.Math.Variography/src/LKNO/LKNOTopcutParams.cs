/*
 * Describes the user's topcut choice as flags plus numeric settings, which LKNOTopcutHelper then
 * reads. The parameterless constructor leaves every property at its C# default. The option
 * constructor first resets to no-topcut values (grades and CV 1e20, percents 0, flags false, no
 * transition) and then sets only the fields for the chosen UserOption.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOTopcutParams
    {
        public double GlobalTopcutGrade { get; set; }
        public double GlobalTopcutMetalPercent { get; set; }
        public double LocalCovarCoeff { get; set; }
        public double LocalTopcutMetalPercent { get; set; }
        public bool IsTopcut { get; set; }
        public bool GlobalFixTopcut { get; set; }
        public bool GlobalCutMetal { get; set; }
        public bool LocalTopCut { get; set; }
        public bool LocalCutMetal { get; set; }
        public bool LocalTransition { get; set; }
        public TransitionTopCutParams TransitionParm { get; set; }
        public LKNOTopcutParams() { }
        public LKNOTopcutParams(UserOption _option, bool _iscutMetal, double _param1, double _param2, bool _istransition, TransitionTopCutParams _param3)
        {
            Initialise(_option, _iscutMetal, _param1, _param2, _istransition, _param3);
        }
        private void Initialise(UserOption _option, bool _iscutMetal, double _param1, double _param2, bool _isTransition, TransitionTopCutParams _param3)
        {

            GlobalTopcutGrade = 1.0e20;
            LocalCovarCoeff = 1.0e20;
            GlobalTopcutMetalPercent = 0;
            LocalTopcutMetalPercent = 0;
            IsTopcut = false;
            GlobalFixTopcut = false;
            GlobalCutMetal = false;
            LocalTopCut = false;
            LocalCutMetal = false;
            LocalTransition = false;
            TransitionParm = null;
            // For a global topcut, _param1 is either the grade or the metal percent, depending on
            // _iscutMetal. _param2 and _param3 are not read on this path.
            if (_option == UserOption.GlobalTopCut)
            {
                IsTopcut = true;
                GlobalFixTopcut = true;
                if (!_iscutMetal)
                {
                    GlobalTopcutGrade = _param1;
                }
                else
                {
                    GlobalTopcutMetalPercent = _param1;
                    GlobalCutMetal=true;
                }
            }
            // Any other option leaves the reset values, so IsTopcut stays false.
            if (_option == UserOption.LocalTopCut)
            {
                IsTopcut = true;
                LocalTopCut = true;
                // A target CV at or below 1.0 is replaced by 1.2. For example, 0.8 becomes 1.2,
                // while 1.5 is kept.
                if (_param1 <= 1.0)
                {
                    _param1 = 1.20;
                }
                LocalCovarCoeff = _param1;
                if (_iscutMetal)
                {
                    LocalTopcutMetalPercent = _param2;
                    LocalCutMetal = true;
                }
                if (_isTransition)
                {
                    LocalTransition = true;
                    // A transition takes precedence over metal cutting. LocalTopcutMetalPercent
                    // still keeps _param2.
                    LocalCutMetal=false;
                    TransitionParm = _param3;
                }
            }
        }
    }
}
