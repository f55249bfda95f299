/*
 * Static index helpers. Locate finds a position for a value in an ordered float array by
 * bisection, and Getindx maps a coordinate to the nearest cell of a regular one-dimensional grid.
 * Both clamp their results to the array or grid bounds.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class SgsSub
    {
        #region PUBLIC METHODS
        public static int Locate(float[] xx, double x)
		{
			int n= xx.Length;

			var jlo = 0;
			var jup =n-1;
			int jm =0;
			var jl =jlo;
			var ju =jup;
			int j;
			var ans= 0;
			 var xt = (float) x; //convert

			// An empty array throws on xx[0]. Values below the first element return 0, and values
			// at or above the last return n-1.
			if (xt < xx[0]) return 0;
			if (xt >= xx[jup]) return jup;   

//bisection to get an interval - 17 evaluation
			while (ju - jl > 1)
			{
				jm= (ju+jl) / 2; 
				if( (xx[jup] > xx[jlo]) == (xt > xx[jm])) jl=jm;
				else ju=jm;
			}

//get the slowest changing nearby points			
 			jm = 0;
 			j = jlo;
 			var jt = jup;
 			while (jt - j > 1)
 			{
 				jm =(jt+j) / 2; 
 				if( (xx[jup] >= xx[jlo]) == (xt >= xx[jm]))
 				{
 					j = jm;
 				}
 				else 
 				{
 					jt = jm;
 				}
 			}
			
			// When xt equals no element, both bisections end at the same lower index, so the
			// average is that index.
			ans=(jl+j)/2;

			
			if (ans < 0) ans = 0;
			if (ans > n-1)ans = n - 1;

			return ans ;
		}

        public static  int Getindx (int n, double min, double siz, double loc)
		{
			int indx = 0;
			
			
			// Rounds to the nearest cell centre. With min 0, siz 10 and n = 3, location 14 gives
			// 1, location 15 gives 2, and location 100 is clamped to 2.
			indx = Convert.ToInt32(System.Math.Floor(((loc - min)/siz) + 0.5));
			
			if(indx < 0) indx = 0;
			
			else if(indx >=n) indx = n - 1;
			
			
			return indx; 
		}
		#endregion
	}
}
