using System;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
	public class PpmtUtils
	{
		private const double TINYDOUBLE = 0.001;
		private const double scale = 0.159154943091895346;
		private const double EPSLON = 1.0e-20;
		private static double cpow, lambda;

		#region Public Methods (16) 

		/// <summary>
		/// Back transformation of uni-gaussian variables to 
		/// original distribution.
		/// </summary>
		/// <param name="vrgs">Array of uni-gaussian values.</param>
		/// <param name="vr">Pairs of gaussian-original variables.</param>
		/// <param name="vrg">Array of ungaussian values.</param>
		/// <param name="zmin">Minimum value of the variable.</param>
		/// <param name="zmax">Maximum value of the variable.</param>
		/// <param name="ltail">Lower tail extrapolation model.</param>
		/// <param name="ltpar">Lower tail extrapolation parameter.</param>
		/// <param name="utail">Upper tail extrapolation model.</param>
		/// <param name="utpar">Upper tail extrapolation parameter.</param>
		public static double Backtr(double vrgs, double[] vr, double[] vrg, double zmin, double zmax, int ltail, double ltpar, int utail, double utpar)
		{
			// vrg must be ascending with vr paired index by index. Ties and the interior need at
			// least two entries. Below vrg[0] and above the last vrg the tail model applies; any
			// tail code not handled below returns the end value unchanged.
			double b = 0.0;
			int nd = vr.Length;
			// Value in the lower tail?
			if (vrgs <= vrg[0])
			{
				// The default clamps to the smallest original value. Only codes 1 and 2 override
				// it.
				b = vr[0];
				// Code 1 interpolates linearly in probability between (0, zmin) and (cdf of
				// vrg[0], vr[0]).
				if (ltail == 1)
				{
					//linear case
					b = GslibUtils.Powint(0.0, SnormCdf(vrg[0]),
						zmin, vr[0], SnormCdf(vrgs), 1.0);
				}
				else if (ltail == 2)
				{
					// such that the mean is preserved or power
					cpow = 1.0 / ltpar;
					// Code 2 uses the same end points with exponent 1/ltpar, so ltpar must be
					// non-zero.
					b = GslibUtils.Powint(0.0, SnormCdf(vrg[0]),
						zmin, vr[0], SnormCdf(vrgs), cpow);
				}
			}
			// Value in the upper tail?
			else if (vrgs >= vrg[nd - 1])
			{
				// The default clamps to the largest original value. Codes 1, 2 and 4 override it.
				b = vr[nd - 1];
				if (utail == 1)
				{
					// Linear case
					b = GslibUtils.Powint(SnormCdf(vrg[nd - 1]), 1.0, vr[nd - 1],
						zmax, SnormCdf(vrgs), 1.0);
				}
				else if (utail == 2)
				{
					// such that the mean is preserved
					cpow = 1.0 / utpar;
					// The exponent 1/utpar requires utpar to be non-zero.
					b = GslibUtils.Powint(SnormCdf(vrg[nd - 1]), 1.0, vr[nd - 1],
						zmax, SnormCdf(vrgs), cpow);
				}
				else if (utail == 4)
				{
					// Hyperbolic power
					lambda = System.Math.Pow(vr[nd - 1], utpar) *
						(1.0 - SnormCdf(vrg[nd - 1]));
					// This matches vr[nd-1] exactly at the last table score. Example: vr top 10,
					// utpar 2, cdf at top 0.9 gives lambda 10. A cdf of 0.99 then gives y 1000 and
					// b about 31.6.
					double y = lambda / (1.0 - SnormCdf(vrgs));
					double ulambda = 1.0 / utpar;
					b = System.Math.Pow(y, ulambda);
				}
			}
			// Value within the data range:
			else
			{
				int j = Gslib.GslibUtils.Locate(vrg, nd, 0, nd - 1, vrgs);  // in GSLIB, it starts from 1
				// The clamp keeps j and j+1 inside the table whatever Locate returns at the ends.
				j = System.Math.Max(System.Math.Min(nd - 2, j), 0);
				// Inside the table, the value is interpolated linearly in gaussian space between
				// neighbouring scores.
				b = GslibUtils.Powint(vrg[j], vrg[j + 1], vr[j], vr[j + 1], vrgs, 1.0);
			}

			return b;
		}

		/// <summary>
		/// Caculate a correlation matrix
		/// </summary>
		/// <param name="z">Input matrix</param>
		/// <param name="C">Variance-covariance matrix</param>
		public static void Correlation(double[,] z, out double[,] C)
		{
			// Moments use the population divisor n. Max(1, n) keeps an empty input from dividing
			// by zero. A constant column has s = 0, so its row and column of C come out as NaN or
			// infinity.
			int nr = z.GetLength(0);
			int nc = z.GetLength(1);
			double[] u = new double[nc];
			double[] s = new double[nc];
			C = new double[nc, nc];

			for (int i = 0; i < nc; i++)
			{
				for (int j = 0; j < nr; j++)
				{
					u[i] += z[j, i];
				}
				u[i] = u[i] / System.Math.Max(1.0, nr);
			}
			for (int i = 0; i < nc; i++)
			{
				for (int j = 0; j < nr; j++)
				{
					s[i] += System.Math.Pow(z[j, i] - u[i], 2);
				}
				s[i] = System.Math.Sqrt(s[i] / System.Math.Max(1.0, nr));
			}
			for (int k1 = 0; k1 < nc; k1++)
			{
				double[] x = MatrixOperations.CopyColumn(k1, z);
				for (int k2 = 0; k2 < nc; k2++)
				{
					double[] y = MatrixOperations.CopyColumn(k2, z);
					for (int i = 0; i < nr; i++)
					{
						C[k1, k2] += (x[i] - u[k1]) * (y[i] - u[k2]);
					}
				}
			}
			// get correlation coefficients
			for (int k1 = 0; k1 < nc; k1++)
			{
				for (int k2 = 0; k2 < nc; k2++)
				{
					C[k1, k2] = C[k1, k2] / (System.Math.Max(1.0, nr) * (s[k1] * s[k2]));
				}
			}
		}

		/// <summary>
		/// Calculate the variance-covariance matrix of the 
		/// symmetrically scored vectors of variables.
		/// </summary>
		/// <param name="z">Array of symmetrically distributed variables.</param>
		/// <param name="C">Variance-covariance matrix.</param>
		public static void Covariance(double[,] z, out double[,] C)
		{
			// This is the population covariance, divided by n rather than n - 1. With no rows,
			// every entry stays 0.
			int nrows = z.GetLength(0);
			int ncols = z.GetLength(1);
			double[] u = new double[ncols];
			C = new double[ncols, ncols];

			// Mean
			for (int k = 0; k < ncols; k++)
			{
				for (int i = 0; i < nrows; i++)
				{
					u[k] += z[i, k];
				}
				u[k] = u[k] / System.Math.Max(1.0, nrows);
			}
			// get covariance matrix
			for (int k1 = 0; k1 < ncols; k1++)
			{
				double[] x = MatrixOperations.CopyColumn(k1, z);
				for (int k2 = 0; k2 < ncols; k2++)
				{
					double[] y = MatrixOperations.CopyColumn(k2, z);
					for (int i = 0; i < nrows; i++)
					{
						C[k1, k2] += (x[i] - u[k1]) * (y[i] - u[k2]);
					}
				}
			}
			// divide by the number of rows
			for (int k1 = 0; k1 < ncols; k1++)
			{
				for (int k2 = 0; k2 < ncols; k2++)
				{
					C[k1, k2] = C[k1, k2] / System.Math.Max(1.0, nrows);
				}
			}
		}

		/// <summary>
		/// Function dFETURN the decorrelated array of the given one using the given
		/// variance-covariance matrix
		/// </summary>
		/// <param name="y">Input array</param>
		/// <param name="cov">Variance-covariance matrix</param>
		/// <param name="x">Output decorrelated array</param>
		/// <param name="U">Matrix of eigen vectors</param>
		public static void Decorrelate(double[,] y, double[,] cov, out double[,] x, out double[,] U)
		{
			int nrows = y.GetLength(0);
			int ncols = y.GetLength(1);
			double[] evector = new double[ncols];
			U = new double[ncols, ncols];
			x = new double[nrows, ncols];

			// The find the eigen values and vectors
			MatrixOperations.Eig(cov, out evector, out U);

			// Multiplying by the eigenvector matrix rotates the rows onto the eigen axes. The
			// eigenvalues are not used, and y is not centred here.
			x = MatrixOperations.MatrixProduct(y, U);
		}

		/// <summary>
		/// Sort elements of array by qsort
		/// </summary>
		/// <param name="ib">Start Point</param>
		/// <param name="ie">End Point</param>
		/// <param name="a">double array to be sorted on (from GSLIB)</param>
		/// <param name="iperm">index flag (from GSLIB)</param>
		/// <param name="b">double arrays to be permuted (from GSLIB)</param>
		/// <param name="c">double arrays to be permuted (from GSLIB)</param>
		/// <param name="d">double arrays to be permuted (from GSLIB)</param>
		/// <param name="e">double arrays to be permuted (from GSLIB)</param>
		/// <param name="f">double arrays to be permuted (from GSLIB)</param>
		/// <param name="g">double arrays to be permuted (from GSLIB)</param>
		/// <param name="h">double arrays to be permuted (from GSLIB)</param>
		public static void Dsortem(int ib, int ie, ref double[] a,
			int iperm, ref double[] b, ref double[] c, ref double[] d,
			ref double[] e, ref double[] f, ref double[] g, ref double[] h)
		{
			// Iterative quicksort on a[ib..ie], both ends inclusive, ascending, not stable. The
			// larger sub-range is pushed and the smaller one worked next, so the stack depth stays
			// near log2 of the length. Sixty-four entries cover any int-indexed array.
			int[] il = new int[64];
			int[] iu = new int[64];
			int i, l, m, n, p, r, s, np;
			double
				t = 0.0, bt = 0.0, ct = 0.0, dt = 0.0, et = 0.0,
				ft = 0.0, gt = 0.0, ht = 0.0, tmp;
			bool crossed;
			l = ie;
			n = 0;
			i = ib;
			// For iperm 0 to 7, exactly iperm companion arrays (b, c, d, ...) are permuted in step
			// with a. Above 7 none are. Arrays past that count are never indexed, so one-element
			// dummies are allowed there.
			s = iperm + 1;
			if (iperm > 7) s = 1;
			// Number of arrays permuted together with a
			np = (s >= 1 && s <= 7) ? s - 1 : 7;
			while (true)
			{
				if (l - i - 1 >= 0)
				{
					if (l - i - 1 != 0)
					{
						// Choose midpoint and put it in position i
						p = (l + i) / 2; t = a[p]; a[p] = a[i];
						if (np >= 7) { ht = h[p]; h[p] = h[i]; }
						if (np >= 6) { gt = g[p]; g[p] = g[i]; }
						if (np >= 5) { ft = f[p]; f[p] = f[i]; }
						if (np >= 4) { et = e[p]; e[p] = e[i]; }
						if (np >= 3) { dt = d[p]; d[p] = d[i]; }
						if (np >= 2) { ct = c[p]; c[p] = c[i]; }
						if (np >= 1) { bt = b[p]; b[p] = b[i]; }

						// Start and initialize lower and upper bounds
						r = l;
						m = i;
						crossed = false;

						// Find all items in bottom part
						// that belong in top and vice versa
						while (true)
						{
							m++;
							if (m > r)
								break;
							// Values equal to the pivot stay in the lower part.
							if (!(a[m] <= t))
							{
								while (true)
								{
									if (a[r] < t)
										break;
									r--;
									if (r <= m)
									{
										crossed = true;
										break;
									}
								}
								if (crossed)
									break;

								// Exchange the elements
								tmp = a[m]; a[m] = a[r]; a[r] = tmp;
								if (np >= 7) { tmp = h[m]; h[m] = h[r]; h[r] = tmp; }
								if (np >= 6) { tmp = g[m]; g[m] = g[r]; g[r] = tmp; }
								if (np >= 5) { tmp = f[m]; f[m] = f[r]; f[r] = tmp; }
								if (np >= 4) { tmp = e[m]; e[m] = e[r]; e[r] = tmp; }
								if (np >= 3) { tmp = d[m]; d[m] = d[r]; d[r] = tmp; }
								if (np >= 2) { tmp = c[m]; c[m] = c[r]; c[r] = tmp; }
								if (np >= 1) { tmp = b[m]; b[m] = b[r]; b[r] = tmp; }
								r--;
							}
						}
						// When the scans cross, the last element of the lower part sits at m - 1.
						if (crossed)
							r = m - 1;

						// Move pivot into place
						a[i] = a[r]; a[r] = t;
						if (np >= 7) { h[i] = h[r]; h[r] = ht; }
						if (np >= 6) { g[i] = g[r]; g[r] = gt; }
						if (np >= 5) { f[i] = f[r]; f[r] = ft; }
						if (np >= 4) { e[i] = e[r]; e[r] = et; }
						if (np >= 3) { d[i] = d[r]; d[r] = dt; }
						if (np >= 2) { c[i] = c[r]; c[r] = ct; }
						if (np >= 1) { b[i] = b[r]; b[r] = bt; }

						// Further processing of smaller sub-array
						if ((2 * r) >= (i + l))
						{
							il[n] = i; iu[n] = r - 1;
							i = r + 1;
						}
						else
						{
							il[n] = r + 1; iu[n] = l;
							l = r - 1;
						}

						n++;
						continue;
					}

					//  Sort a pair of numbers
					if (!(a[i] < a[l]))
					{
						tmp = a[i]; a[i] = a[l]; a[l] = tmp;
						if (np >= 7) { tmp = h[i]; h[i] = h[l]; h[l] = tmp; }
						if (np >= 6) { tmp = g[i]; g[i] = g[l]; g[l] = tmp; }
						if (np >= 5) { tmp = f[i]; f[i] = f[l]; f[l] = tmp; }
						if (np >= 4) { tmp = e[i]; e[i] = e[l]; e[l] = tmp; }
						if (np >= 3) { tmp = d[i]; d[i] = d[l]; d[l] = tmp; }
						if (np >= 2) { tmp = c[i]; c[i] = c[l]; c[l] = tmp; }
						if (np >= 1) { tmp = b[i]; b[i] = b[l]; b[l] = tmp; }
					}
				}

				// Check for return from subroutine
				// Return when all indices in stack are covered 
				n--;
				if (n <= -1)
					break;
				i = il[n]; l = iu[n];
			}
		}

		/// <summary>
		/// This function dETURNS the array with the first variable transform
		/// quantities, E. For example, the gradient of the projection index with
		/// respect to projection direction C is the weighted sum of the 
		/// first component prime.
		/// </summary>
		/// <param name="c">testProjection Array</param>
		/// <param name="y">Sphere Q-Q data Array</param>
		/// <param name="w">Weights (optional)</param>
		/// <param name="l">Order of Hermite polynomial expansion</param>
		/// <param name="E">Array of first variation quantities</param>
		public static void Gradient(double[,] c, double[,] y, double[] w, int l, out double[,] E)
		{
			// Requires l >= 1 and w with at least nd entries.
			int i, j, k;
			int nd = y.GetLength(0);
			int nv = y.GetLength(1);
			double[,] H, Hs, z, R;
			double pi = System.Math.PI;
			H = new double[nd, l + 1];
			Hs = new double[nd, l];
			z = new double[nd, 1];
			R = new double[nd, 1];
			E = new double[1, nv];

			// Calculate projection too
			Projection(c, y, out z, out R);

			// Loop over H columns
			for (i = 0; i < nd; i++)
			{
				H[i, 0] = 1.0;
				H[i, 1] = R[i, 0];
			}
			// Columns 2..l follow the Legendre three-term recurrence in R, with each step also
			// scaled by w[k].
			for (i = 2; i < l + 1; i++)
			{
				j = i;
				for (k = 0; k < nd; k++)
				{
					H[k, i] = (((2.0 * j) - 1.0) * R[k, 0] * H[k, i - 1] - (j - 1.0) * H[k, i - 2]) / j * w[k];
				}
			}
			// Loop over Hs (H short) columns
			for (i = 0; i < nd; i++)
			{
				Hs[i, 0] = 1.0;
			}
			for (i = 1; i < l; i++)
			{
				j = i + 1;
				for (k = 0; k < nd; k++)
				{
					Hs[k, i] = ((R[k, 0] * Hs[k, i - 1]) + j * H[k, i]) * w[k];
				}
			}
			// Only column l-1 of H and of Hs enters the result.
			double[] h = Copy2DimTo1DimArray(l - 1, H);
			double[] hs = Copy2DimTo1DimArray(l - 1, Hs);
			double[] temp = new double[nd];
			H = null;
			Hs = null;
			double sumw = SumArr(w);
			double cf = SumArr(h) / sumw;
			double dh = SumArr(hs);
			H = null;
			Hs = null;

			// Now calculate first variation
			for (j = 0; j < nv; j++)
			{
				i = l;
				for (k = 0; k < nd; k++)
				{
					// Subtracting c·z removes the part of each sample along c. If c has unit
					// length, the gradient has no component along c.
					temp[k] = hs[k] * System.Math.Exp(-0.5 * System.Math.Pow(z[k, 0], 2.0)) * (y[k, j] - c[0, j] * z[k, 0]);
				}
				E[0, j] = (2 * i + 1.0) * cf * SumArr(temp) / sumw;
			}
			for (i = 0; i < nv; i++)
			{
				// Together with exp(-z²/2) above, this division by √(2π) forms the standard normal
				// density.
				E[0, i] = (E[0, i] * 2) / System.Math.Sqrt(2 * pi);
			}
			z = null;
			R = null;
			hs = null;
			temp = null;
		}

		/// <summary>
		/// Use the data(zi, wi) to form the distribution. Then calculat
		/// normal scores from that distribution.
		/// </summary>
		/// <param name="z">Raw variable matrix</param>
		/// <param name="wt">Weights for distribution</param>
		/// <param name="y">Symmetrically scored 2-D normal transformed</param>
		public static void Nscore(double[,] z, double[] wt, out double[,] y)
		{
			int nrows = z.GetLength(0);
			int ncols = z.GetLength(1);
			y = new double[nrows, ncols];
			double[] p = new double[nrows];
			double[] v = new double[nrows];
			double[] vr = new double[nrows];
			double[] twt = new double[nrows];
			double[] dummy = new double[1];
			// Jitter is at most EPS, so only tied or nearly equal values change order. The fixed
			// seed and the warm-up draws make scores repeat from run to run. Changing the number
			// of draws changes which tied sample ranks first.
			double EPS = 1.49e-08;
			int iseed = 111197;
			Random rd = new Random(iseed);
			rd.NextDouble();
			double a, b;
			double ss = 0.0;

			for (int i = 0; i < iseed; i++)
			{
				rd.NextDouble();
			}
			// Initial calc.
			for (int i = 0; i < nrows; i++)
			{
				rd.NextDouble();
				// ss is the total weight for every column. A zero total gives NaN scores.
				ss += wt[i];
			}
			// For transformation variables
			for (int j = 0; j < ncols; j++)
			{
				// Perturb value with the random errors to break ties
				for (int i = 0; i < nrows; i++)
				{
					twt[i] = wt[i];
					// vr holds the original row so scores can be written back after sorting. With
					// iperm 2, twt and vr move with v.
					vr[i] = i;
					v[i] = z[i, j] + EPS * rd.NextDouble();
				}

				// Sort in ascending order
				Dsortem(0, nrows - 1, ref v, 2, ref twt, ref vr, ref dummy, ref dummy, ref dummy, ref dummy, ref dummy);

				// Compute cumulative probabilities in the middle of the distribution
				a = 0.0;
				b = 0.0;
				for (int i = 0; i < nrows; i++)
				{
					// Each score uses the midpoint of its cumulative step. With four equal weights
					// this gives 0.125, 0.375, 0.625 and 0.875, which become about -1.15, -0.32,
					// 0.32 and 1.15. A leading zero weight gives probability 0, which maps to the
					// large negative sentinel.
					b = b + twt[i] / ss;
					p[i] = SnormInv((b + a) * 0.5);
					a = b;
				}
				for (int i = 0; i < nrows; i++)
				{
					y[(int)vr[i], j] = p[i];
				}
			}
		}

		/// <summary>
		/// This function takes a matrix of vectors A[n][n] such that 
		/// every column is a vector and makes these orthogonalized.
		/// </summary>
		/// <param name="A">Input and Output matrix of the same dimesions.</param>
		public static void Orthogs(ref double[,] A)
		{
			// Gram-Schmidt over the columns of a square matrix. The direction of column 0 is kept,
			// and each later column loses its projections on the earlier, already normalised ones.
			// A column that reduces to zero divides by zero.
			int row, col, i;
			int n = A.GetLength(0);
			double[,] a = new double[n, n];
			double[,] c = new double[n, n];
			double[,] r = new double[n, n];
			double[] first_row = new double[n];
			double divider = MatrixOperations.EuclideanNorm(MatrixOperations.CopyColumn(0, A));

			// first vector is assumed normalized to euclidean norm = 1
			for (row = 0; row < n; row++)
			{
				a[row, 0] = A[row, 0] / divider;
			}
			// rest of the vectors - makes orthogonal
			for (col = 1; col < n; col++)
			{
				// the vector is copied into a
				for (i = 0; i < n; i++)
				{
					a[i, col] = A[i, col];
				}
				// iterations that update the vector
				// n: dimension of the vectors, depends on data
				for (i = 0; i < col; i++)
				{
					double[,] t;
					for (row = 0; row < n; row++)
					{
						c[row, 0] = a[row, i];
						r[0, row] = a[row, i];
					}
					// t is a_i a_iᵀ a. Only column col of it is used.
					t = MatrixOperations.MatrixProduct(c, MatrixOperations.MatrixProduct(r, a));
					for (row = 0; row < n; row++)
					{
						a[row, col] = a[row, col] - t[row, col];
					}
				}
				divider = MatrixOperations.EuclideanNorm(MatrixOperations.CopyColumn(col, a));
				for (i = 0; i < n; i++)
				{
					a[i, col] = a[i, col] / divider;
				}
			}
			A = MatrixOperations.CopyMatrix(a);
		}

		/// <summary>
		/// Projection of the normally scored data onto a one-dimensional array
		/// </summary>
		/// <param name="c">startProjection Array</param>
		/// <param name="y">cycledData</param>
		/// <param name="z">Return array of projected normal scores</param>
		/// <param name="r">Return array of projected uniform scores</param>
		public static void Projection(double[,] c, double[,] y, out double[,] z, out double[,] r)
		{
			int nrows = y.GetLength(0);
			int ncols = y.GetLength(1);
			z = new double[nrows, 1];
			r = new double[nrows, 1];
			int nc1 = c.GetLength(0);
			int nc2 = c.GetLength(1);
			// c is a 1 x nvars row, so z is the nrows x 1 projection.
			z = MatrixOperations.MatrixProduct(y, MatrixOperations.MatTranspose(c));
			for (int i = 0; i < nrows; i++)
			{
				// r maps z into [-1, 1]. For |z| > 12.7 it is exactly ±1.
				r[i, 0] = 2.0 * SnormCdf(z[i, 0]) - 1.0;
			}
		}

		/// <summary>
		/// Projection of the normally scored data onto a one-dimensional array
		/// </summary>
		/// <param name="c">startProjection Array</param>
		/// <param name="y">cycledData</param>
		/// <param name="z">Return array of projected normal scores</param>
		public static void Projection(double[,] c, double[,] y, out double[,] z)
		{
			int nrows = y.GetLength(0);
			int ncols = y.GetLength(1);
			z = new double[nrows, 1];
			int nc1 = c.GetLength(0);
			int nc2 = c.GetLength(1);
			z = MatrixOperations.MatrixProduct(y, MatrixOperations.MatTranspose(c));

		}

		/// <summary>
		/// Calculate projection index according to the X(j+1) = (2j+1/j+1) 
		/// Hermite polynomial
		/// </summary>
		/// <param name="c">testcurrProjection Array</param>
		/// <param name="y">Sphere Q-Q data Array</param>
		/// <param name="w">Weights (optional)</param>
		/// <param name="l">Order of Hermite polynomial expansion</param>
		public static double ProjectionIndex(double[,] c, double[,] y, double[] w, int l)
		{
			int i, j, k;
			int nrows = y.GetLength(0);
			int ncols = y.GetLength(1);
			double[,] x = new double[nrows, l + 1];
			double[,] z = new double[nrows, 1];
			double[,] r = new double[nrows, 1];
			double[] s = new double[l + 1];
			double[] t = new double[l + 1];

			// Do the projection
			Projection(c, y, out z, out r);

			// Set up the polynomials of degrees
			// 0, 1, and higher in R
			s[0] = (double)nrows;

			for (i = 0; i < nrows; i++)
			{
				x[i, 0] = 1.0;
				x[i, 1] = r[i, 0];
				s[1] = s[1] + x[i, 1];
			}
			for (i = 2; i < l + 1; i++)
			{
				j = i;
				for (k = 0; k < nrows; k++)
				{
					x[k, i] = (((2.0 * j - 1.0) * r[k, 0] * x[k, i - 1]) - (j - 1.0) * x[k, i - 2]) / j * w[k];
					s[i] = s[i] + x[k, i];
				}
			}

			for (i = 0; i < l + 1; i++)
			{
				// The constant term is left out of the sum that follows.
				t[i] = System.Math.Pow(s[i] / SumArr(w), 2);
			}
			double projInd = 0.0;
			for (i = 1; i < l + 1; i++)
			{
				// Weights: 2.5 for degree 1, 3.5 for degree 2, and so on.
				projInd += (2.0 * (i + 1) + 1.0) / 2.0 * t[i];
			}
			return projInd;
		}

		/// <summary>
		/// Function to compute normal probability distribution function (CDF)
		/// </summary>
		/// <param name="x">Domain (-inf, inf) variable of normal CDF</param>
		public static double SnormCdf(double x)
		{
			double a = 0.0;
			double p0 = 0.398942280444, q0 = 0.399903438504;
			double p1 = 5.75885480458, q1 = 29.8213557808;
			double p2 = 2.62433121679, q2 = 48.6959930692;
			double p3 = 5.92885724438;
			double b1 = 0.398942280385, b2 = 3.8052e-8;
			double p4 = 1.00000615302, q4 = 0.000398064794;
			double p5 = 1.98615381364, q5 = 0.151679116635;
			double p6 = 5.29330324926, q6 = 4.8385912808;
			double p7 = 15.1508972451, q7 = 0.742380924027;
			double p8 = 30.789933034, q8 = 3.99019417011;
			double w = 0.0, y = 0.0;
			// w is the tail area beyond |x|, and the sign of x chooses the side. At x = 0, w =
			// 0.5. Beyond 12.7 the result is exactly 0 or 1.
			if (System.Math.Abs(x) <= 1.28)
			{
				y = 0.5 * System.Math.Pow(x, 2);
				w = 0.5 - System.Math.Abs(x) * (p0 - q0 * y /
					(y + p1 - q1 / (y + p2 + q2 / (y + p3))));
			}
			else if (System.Math.Abs(x) <= 12.7)
			{
				y = 0.5 * System.Math.Pow(x, 2);
				w = System.Math.Exp(-y) * b1 /
					(System.Math.Abs(x) - b2 + p4 / (System.Math.Abs(x) + q4 + p5 /
					(System.Math.Abs(x) - q5 + p6 / (System.Math.Abs(x) + q6 - p7 /
					(System.Math.Abs(x) + q7 + p8 / (System.Math.Abs(x) + q8))))));
			}
			else
			{
				w = 0.0;
			}
			if (x < 0.0)
			{ a = w; }
			else
			{ a = 1.0 - w; }
			return a;
		}

		/// <summary>
		/// Function to compute Z-value at given normal CDF
		/// </summary>
		/// <param name="p">normal CDF probability value, 0 &lt; p &lt; 1</param>
		public static double SnormInv(double p)
		{
			double a = 0;
			double[] x = new double[]{3.3871328727963665, 1.33141667891784380e+002,
				1.97159095030655130e+003, 1.37316937655094611e+004,
				4.59219539315498743e+004, 6.72657709270086710e+004,
				3.34305755835881281e+004, 2.50908092873012268e+003};
			double[] y = new double[]{1.0, 4.23133307016009113e+001,
				6.87187007492057938e+002,
				5.39419602142475124e+003, 2.12137943015865994e+004,
				3.93078958000927106e+004,
				2.87290857357219436e+004, 5.22649527885285362e+003};
			double[] z = new double[]{1.42343711074968357,
				4.63033784615654529,
				5.76949722146069140, 3.64784832476320460,
				1.27045825245236838,
				0.241780725177450612,
				0.0227238449892691845, 0.00077454501427834141};
			double[] u = new double[]{1.0,
				2.05319162663775882,
				1.67638483018380385,
				0.689767334985100004,
				0.148103976427480075,
				0.0151986665636164571,
				0.000547593808499534495,
				1.05075007164441684e-09};
			double[] v = new double[]{6.65790464350110377,
				5.46378491116411437,
				1.78482653991729133, 0.296560571828504891,
				0.0265321895265761230,
				0.00124266094738807844,
				2.71155556874348757e-005,
				2.01033439929228813e-007};
			double[] s = new double[]{1.0, 0.599832206555887938,
				0.136929880922735805, 0.0148753612908506149,
				0.000786869131145613259,
				1.84631831751005468e-005, 1.42151175831644589e-007,
				2.04426310338993978e-015};
			double split1 = 0.425, split2 = 5.0;
			double const1 = 0.180625, const2 = 1.6;
			// Out-of-range probabilities return ±9.999999999e9 instead of infinity.
			if (p <= 0.0)
				return a = -9.999999999e+009;
			if (p >= 1.0)
				return a = +9.999999999e+009;
			double q = p - 0.5, r;
			// The central region is a rational function in q². The tails use sqrt(-ln r),
			// switching coefficient sets at 5.
			if (System.Math.Abs(q) <= split1)
			{
				r = const1 - q * q;
				a = q * PolyValue(8, x, r) / PolyValue(8, y, r);
			}
			else
			{
				if (q < 0) r = p;
				else r = 1 - p;
				if (r <= 0)
					return a = -1;
				r = System.Math.Sqrt(-1 * System.Math.Log(r));
				if (r <= split2)
				{
					r -= const2;
					a = PolyValue(8, z, r) / PolyValue(8, u, r);
				}
				else
				{
					r -= split2;
					a = PolyValue(8, v, r) / PolyValue(8, s, r);
				}
				if (q < 0) a = -a;
			}

			return a;
		}

		/// <summary>
		/// Decorrelate an array using the variance-covariance matrix
		/// </summary>
		/// <param name="y">Raw data array</param>
		/// <param name="S">Variable transform matrix</param>
		/// <param name="x">Decorrelated array</param>
		public static void Sphere(double[,] y, out double[,] x, out double[,] S)
		{
			// S = U Λ^(-1/2) Uᵀ, so x = y·S has identity covariance. The mean of y is carried
			// through S, not removed.
			int nrows = y.GetLength(0);
			int ncols = y.GetLength(1);
			S = new double[nrows, ncols];
			x = new double[nrows, ncols];
			double[] evlambda = new double[ncols];
			double[,] cov = new double[ncols, ncols];
			double[,] evlambda0 = new double[ncols, ncols];
			double[,] U = new double[ncols, ncols];
			double[,] evlambdainv = new double[ncols, ncols];
			double[,] evlambdason = new double[ncols, ncols];
			double nrm1 = 0.0;

			// compute the covariance matrix
			Covariance(y, out cov);

			// The find the eigen values and vectors
			MatrixOperations.Eig(cov, out evlambda, out U);

			for (int i = 0; i < ncols; i++)
			{
				evlambda0[i, i] = evlambda[i];
			}

			for (int i = 0; i < ncols; i++)
			{
				evlambdainv[i, i] = 1.0 / evlambda0[i, i];
			}

			// Normality...
			evlambdason = MatrixOperations.MatrixProduct(evlambda0, evlambdainv);
			nrm1 = 0.0;
			for (int i = 0; i < ncols; i++)
			{
				for (int j = 0; j < ncols; j++)
				{
					nrm1 += evlambdason[i, j];
				}
			}
			if (System.Math.Abs(nrm1 - ncols) > 0.00001)
			{
				throw new Exception("Error in determining covariance inverse! ");
			}

			// CONTINUE...
			for (int i = 0; i < ncols; i++)
			{
				evlambdainv[i, i] = System.Math.Sqrt(evlambdainv[i, i]);
			}

			// Transformation matrix S
			S = MatrixOperations.MatrixProduct(U, MatrixOperations.MatrixProduct(
				evlambdainv, MatrixOperations.MatTranspose(U)));

			x = MatrixOperations.MatrixProduct(y, S);
		}
		#endregion Public Methods 

		#region Private Methods (15) 

		private static double[] Copy2DimTo1DimArray(int j, double[,] inArr)
		{
			int n1 = inArr.GetLength(0);
			double[] outArr = new double[n1];
			for (int i = 0; i < n1; i++)
			{
				outArr[i] = inArr[i, j];
			}
			return outArr;
		}

		/// <summary>
		/// Horner evaluation with a[0] as the constant term. Example: a = {1, 2, 3} at x = 2 gives
		/// 17.
		/// </summary>
		public static double PolyValue(int n, double[] a, double x)
		{
			double sum = 0.0;
			for (int i = n; i > 0; i--)
			{
				sum = sum * x + a[i - 1];
			}
			return sum;
		}

		private static double SumArr(double[] inArr)
		{
			double sum = 0.0;
			for (int i = 0; i < inArr.Length; i++)
			{
				sum += inArr[i];
			}
			return sum;
		}

		#endregion Private Methods 
	} // End of PPMT utils

	/// <summary>
	/// Contains path to ppmt transfiles
	/// </summary>
	public class TransFilesFolder
	{
		/// <summary>
		/// The file names below are combined with this folder.
		/// </summary>
		public static string PpmtTransfilesFolderPath = "C:\\Dranoro\\PPMTFiles";
		#region for data to be put in the database

		public static string ppmtfl = "ppmtprojectiontrn.csv";
		public static string datatrnfl = "datatrn.csv";
		public static string spherefl = "sphereMatrixtrn.csv";
		public static string spatialfl = "spatialMatrixtrn.csv";
		public static string ppmtnscfl = "ppmtnsctrn.csv";

		#endregion
	}// End of class transFilesFolder
}
