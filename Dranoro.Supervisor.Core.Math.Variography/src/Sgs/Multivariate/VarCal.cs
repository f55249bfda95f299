using System;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;


namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{  /// <summary>
	/// Calculates variogram
	/// </summary>
	public class VarCal
	{
		/// <summary>
		/// All working state is in static fields that each Varcal call overwrites.
		/// </summary>
		static int[] invariotypes;
		static bool[] variostd;
		static double[] variosills;
		static int[] varioheads, variotails;
		static bool strict;
		static int i;
		static int j;
		static int k;
		static int m;
		static int iv;
		static int outputidx;
		static int startidx;

		static int ndata, nvars, nlags;
		static int nvarios;
		static double azm, dip, tilt, azmtol, diptol;
		static double lagdist, lagtol, bandhorz, bandvert;
		static double variocutcat;

		#region functions

		public static double[] Varcal(IntermediateData data, double[,] vr)
		{
			strict = true;
			lagdist = data.LagDist;
			lagtol = data.LagTol;
			ndata = data.ndata;
			nvars = data.nvars;
			// There is one direct variogram per variable and one cross variogram per unordered
			// pair. Example: nvars 3 gives 6.
			nvarios = nvars * (nvars - 1) / 2 + nvars;
			invariotypes = new int[nvarios];
			varioheads = new int[nvarios];
			variotails = new int[nvarios];
			variostd = new bool[nvarios];
			variosills = new double[nvarios];
			bool[] store = new bool[nvarios];
			int[] ivtype = new int[nvarios];

			// Initialization
			nlags = 2;
			azm = 0.0;
			dip = 0.0;
			tilt = 0.0;
			azmtol = 90.0;
			diptol = 90.0;
			bandhorz = 1.0e21;
			bandvert = 1.0e21;
			variocutcat = 0.0;
			k = -1;
			// The order is (0,0), (0,1), …, (1,1), …, each diagonal followed by its crosses. Type
			// 1 is direct and type 2 is cross.
			for (i = 0; i < nvars; i++)
			{
				for (j = i; j < nvars; j++)
				{
					k++;
					varioheads[k] = i;
					variotails[k] = j;
					if (i == j)
					{
						invariotypes[k] = 1;
					}
					else
					{
						invariotypes[k] = 2;
						variostd[k] = false;
						variosills[k] = 0.0;
					}
				}
			}
			// Determine which variogram array must be saved
			for (iv = 0; iv < nvarios; iv++)
			{
				ivtype[iv] = invariotypes[iv];
				if (ivtype[iv] < 0)
				{
					ivtype[iv] = System.Math.Abs(ivtype[iv]);
					store[iv] = true;
				}
			}

			// Local Initialization and fix parameters for LVM case:
			nlags = 1;

			double eps = 0.000001;
			double tmin = -5.0;
			double tmax = 10000000.0;
			double torad = (System.Math.PI) / 180.0;
			double[] dummy = new double[1];
			double[,] data1 = new double[ndata, 3];
			double[] order = new double[ndata];
			int[] iorder = new int[ndata];
			double[,] UNITMAT = new double[3, 3];
			double[,] rotmat = new double[3, 3];
			double[,] rotmatinv = new double[3, 3];
			double[] tempvar = new double[nvarios * (nlags + 1)];
			double[] var = new double[nvarios * (nlags + 1)];
			double[] varlog = new double[nvarios * (nlags + 1)];
			double[] varpow = new double[nvarios * (nlags + 1)];
			int[] npp = new int[nvarios * (nlags + 1)];
			int[] irepv = new int[nvarios * (nlags + 1)];
			double[] hm = new double[nvarios * (nlags + 1)];
			double[] tm = new double[nvarios * (nlags + 1)];
			double[] hv = new double[nvarios * (nlags + 1)];
			double[] tv = new double[nvarios * (nlags + 1)];
			double azmuth, xlag, xmin, xmax, ymin, ymax, xh, h;

			// Read the input data:
			for (i = 0; i < ndata; i++)
			{
				order[i] = i;
			}

			// Decide whether or not the search is in 2-D or 3-D:  OK, hard coded
			azmuth = azmtol * torad;

			double vmin = 0.0, hmin = 0.0;
			double[] yloc = new double[ndata];
			double[] xloc = new double[ndata];
			double[] zloc = new double[ndata];

			// Set up the grid or spatial index locator		
			// Sort the data by the closest of the grid:	
			for (i = 0; i < ndata; i++)
			{
				yloc[i] = data.Y[i];
				// Flipping the sign of X leaves distances unchanged.
				xloc[i] = -data.X[i];
				zloc[i] = data.Z[i];
			}
			// The pair loop relies on yloc being ascending after this call, with xloc, zloc and
			// order moved alongside it.
			GslibHelper.Dsortem(0, ndata - 1, ref yloc, 3, ref xloc, ref zloc, ref order, ref dummy, ref dummy, ref dummy, ref dummy);
			for (i = 0; i < ndata; i++)
			{
				iorder[i] = (int)order[i];
			}

			// Loop over all the data:
			for (i = 0; i < (ndata - 1); i++)
			{
				// Past this Y, the Y separation alone exceeds the largest lag plus tolerance, so
				// the scan can stop. Example: lagdist 10, lagtol 5 stops at y + 15.
				xlag = yloc[i] + nlags * lagdist + lagtol;
				xmax = xloc[i] + bandhorz;
				xmin = xloc[i] - bandhorz;
				ymax = zloc[i] + bandvert;
				ymin = zloc[i] - bandvert;

				startidx = 0;
				// j starts at 0, so a pair can be met from both ends, and npp counts both visits.
				for (j = startidx; j < ndata; j++)
				{
					if (yloc[j] > xlag)
						break;
					// The bands are 1e21 wide, so this test does not exclude pairs.
					if (xloc[j] > xmax || xloc[j] < xmin || zloc[j] > ymax || zloc[j] < ymin)
						continue;	// Outside the bounds, continue the loop

					xh = System.Math.Abs(yloc[j] - yloc[i]);

					if (i == j)
						continue;
					// hmin and vmin are 0 and xh is never negative, so these angle tests never
					// skip a pair. The search is omnidirectional.
					if (xh < hmin && (System.Math.Abs(System.Math.Atan((xloc[j] - xloc[i]) / System.Math.Max(xh, eps))) > azmuth))
						continue;
					if (xh < vmin && (System.Math.Abs(System.Math.Atan((zloc[j] - zloc[i]) / System.Math.Max(xh, eps))) > azmuth))
						continue;

					h = distance(yloc[i], xloc[i], zloc[i], yloc[j], xloc[j], zloc[j]);

					for (k = 0; k < nlags + 1; k++)
					{
						// Bin k takes |h - k·lagdist| <= lagtol. Bin 0 includes coincident
						// samples. A tolerance above lagdist/2 lets a pair count in both bins.
						if (h >= k * lagdist - lagtol && h <= k * lagdist + lagtol)
						{
							for (iv = 0; iv < nvarios; iv++)
							{
								// Values outside [-5, 1e7] are left out of the variogram.
								if (vr[iorder[i], varioheads[iv]] < tmin || vr[iorder[i], varioheads[iv]] > tmax)
									continue;	// trimming limits
								if (vr[iorder[j], variotails[iv]] < tmin || vr[iorder[j], variotails[iv]] > tmax)
									continue;	// trimming limits

								if (ivtype[iv] == 2)
								{	// for the cross-calculations
									// A cross pair needs both variables valid at both ends.
									if (vr[iorder[j], varioheads[iv]] < tmin || vr[iorder[j], varioheads[iv]] > tmax)
										continue;
									if (vr[iorder[i], variotails[iv]] < tmin || vr[iorder[i], variotails[iv]] > tmax)
										continue;
								}

								// We have an acceptable pair, therefore accumulate all 
								// into the bins that fall within the tolerance
								outputidx = (iv) * (nlags + 1) + k;
								npp[outputidx] = npp[outputidx] + 1;
								hm[outputidx] = hm[outputidx] + h;

								if (ivtype[iv] == 1)
								{
									varlog[outputidx] = varlog[outputidx] +
										expgam1(vr[iorder[i], variotails[iv]],
										vr[iorder[j], varioheads[iv]]);
								}
								else
								{	// Cross-correlation
									varlog[outputidx] = varlog[outputidx] +
										expgam2(vr[iorder[i], variotails[iv]],
										vr[iorder[j], variotails[iv]],
										vr[iorder[i], varioheads[iv]],
										vr[iorder[j], varioheads[iv]]);
								}
							}
						}
					}
				}
			}
			// Compute the variogram value:
			for (k = 0; k < nlags + 1; k++)
			{
				for (iv = 0; iv < nvarios; iv++)
				{
					outputidx = iv * (nlags + 1) + k;
					irepv[outputidx] = iv;
					varpow[outputidx] = azm;
					var[outputidx] = dip;
					if (npp[outputidx] > 0)
					{
						hm[outputidx] = hm[outputidx] / npp[outputidx];
						varlog[outputidx] = varlog[outputidx] / npp[outputidx];
						// Semivariogram: half the mean of the squared or cross increments.
						varlog[outputidx] = 0.5 * varlog[outputidx];
						// Apply here a standardization to order to compare measures of
						// spatial association of different variables.
						if (variostd[iv] == true)
						{
							varlog[outputidx] = varlog[outputidx] / variosills[iv];
						}
					}
					else
					{
						hm[outputidx] = k * lagdist;
						// An empty bin returns -999, with its distance set to the nominal lag.
						varlog[outputidx] = -999;
					}
				}
			}
			return varlog;
		}

		/// <summary>
		/// Compute the rotation matrix.
		/// </summary>
		/// <param name="azm"> Azimuth measured east of north.</param>
		/// <param name="dip"> Dip, measured down from vertical.</param>
		/// <param name="tilt"> Tilt, measured convert clockwise about Y axis.</param>
		/// <param name="forwardrotmat"></param>
		/// <param name="reverserotmat"> Transpose of forwardrotmat.</param>
		public static void setrotmat(double azm, double dip, double tilt, out double[,] forwardrotmat, out double[,] reverserotmat)
		{
			forwardrotmat = new double[3, 3];
			reverserotmat = new double[3, 3];
			double theta;

			double[,] v1 = new double[3, 3];
			double[,] v2 = new double[3, 3];
			double[,] v3 = new double[3, 3];

			// Compute first rotation matrix 
			theta = (90.0 - azm) * System.Math.PI / 180.0;

			// 90 - azm turns an azimuth clockwise from north into an angle counter-clockwise from
			// east.
			v1[2, 2] = 1.0; v1[0, 0] = System.Math.Cos(theta); v1[0, 1] = -1.0 * System.Math.Sin(theta);
			v1[1, 0] = System.Math.Sin(theta); v1[1, 1] = System.Math.Cos(theta);

			// Compute second rotation matrix
			theta = dip * System.Math.PI / 180.0;

			v2[1, 1] = 1.0; v2[0, 0] = System.Math.Cos(theta);
			v2[0, 2] = System.Math.Sin(theta); v2[2, 0] = -1.0 * System.Math.Sin(theta);
			v2[2, 2] = System.Math.Cos(theta);

			// Compute last rotation matrix
			theta = tilt * System.Math.PI / 180.0;

			v3[0, 0] = 1.0; v3[1, 1] = System.Math.Cos(theta);
			v3[1, 2] = System.Math.Sin(theta); v3[2, 1] = -1.0 * System.Math.Sin(theta);
			v3[2, 2] = System.Math.Cos(theta);

			// Form forward rotation matrix
			forwardrotmat = MatrixOperations.MatrixProduct(MatrixOperations.MatrixProduct(v1, v2), v3);

			// Form reverse rotation matrix
			reverserotmat = MatrixOperations.MatTranspose(forwardrotmat);
		}

		/// <summary>
		/// Computes Euclidean distance b/w two points
		/// </summary>
		/// <param name="x1">X1 coordinate</param>
		/// <param name="y1">Y1 coordinate</param>
		/// <param name="z1">Z1 coordinate</param>
		/// <param name="x2">X2 coordinate</param>
		/// <param name="y2">Y2 coordinate</param>
		/// <param name="z2">Z2 coordinate</param>
		public static double distance(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			double dist;
			double temp;

			temp = System.Math.Pow(x1 - x2, 2) + System.Math.Pow(y1 - y2, 2) + System.Math.Pow(z1 - z2, 2);
			dist = System.Math.Sqrt(temp);

			return dist;
		}

		private static double expgam1(double variotail, double variohead)
		{
			//	g value for compositio
			return (variotail - variohead) * (variotail - variohead);
		}

		private static double expgam2(double variotail, double variohead, double variotail2, double variohead2)
		{
			//	g value for covariance (cross vgram)
			return (variotail - variohead) * (variotail2 - variohead2);
		}
		#endregion functions
	} // End of class VarCal
}
