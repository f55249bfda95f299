/*
 * Copies an array of search settings and records the largest MaxSamples among them as MaxNumDat.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOSearchParmSet
    {
        public LKNOSearchParams[] SearchParams { get; set; }
        public int MaxNumDat { get; set; }

        public LKNOSearchParmSet(LKNOSearchParams[] _searchparms)
        {
            // Each entry is rebuilt through the constructor, so the set holds its own instances. A
            // null array or a null entry throws here.
            SearchParams = new LKNOSearchParams[_searchparms.Length];
            for (int i =0; i < _searchparms.Length; i++)
            {
            SearchParams[i] = new LKNOSearchParams(_searchparms[i].Parmset, _searchparms[i].MinSamples, 
                _searchparms[i].MaxSamples, _searchparms[i].MaxSamplesPerDrillHole, _searchparms[i].MaxPerOctant,
                _searchparms[i].SearchRange1, _searchparms[i].SearchRange2, _searchparms[i].SearchRange3, 
                _searchparms[i].SearchAngle1, _searchparms[i].SearchAngle2,_searchparms[i].SearchAngle3);
            }
            MaxNumDat = CalMaxNumDat(SearchParams);
        }
        private int CalMaxNumDat(LKNOSearchParams[] _searchParams)
        {
            // The search starts at 0, so an empty array, or one whose maxima are all zero or
            // below, gives 0.
            int maxNumDat = 0;
            for (int i = 0; i < _searchParams.Length; i++)
            {
                if (maxNumDat < _searchParams[i].MaxSamples)
                {
                    maxNumDat = _searchParams[i].MaxSamples;
                }
            }
            return maxNumDat;
        }
    }
}
