using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    /// <summary>
    /// A class to store methods that are direct translations of various GSLIB functions
    /// </summary>
    /// <remarks>
    /// Functions translated from C to C# for the purposes of this application
    /// </remarks>
    public class GslibHelper
    {
        /// <summary>
        /// The Getindx subroutine.
        /// </summary>
        /// <param name="n">Number of grid nodes</param>
        /// <param name="min">Location of the first grid node</param>
        /// <param name="siz">Grid node spacing</param>
        /// <param name="loc">Location to find the grid index of</param>
        public static int Getindx(int n, double min, double siz, double loc)
        {
            /* Determine the appropriate index: */
            int indx = 0;
            // Rounds to the nearest node: adding 0.5 before Floor puts a location halfway between
            // two nodes on the upper one, e.g. min 0, siz 10, loc 15 gives Floor(2.0) = 2.
            indx = System.Convert.ToInt32(System.Math.Floor((loc - min) / siz + 0.5));
            // Locations outside the grid are clamped to the first or last node rather than
            // rejected, so the result is always within 0..n-1 when n is at least 1.
            if (indx < 0)
                indx = 0;
            else if (indx >= n)
                indx = n - 1;

            return indx;

        }

        /// Subroutine DSORTEM(IB,IE,A,IPERM,B,C,D,E,F,G,H)
        #region /* DSORTEM FUNCTION */
        ///------------------------------------------------------------
        ///
        ///     Quickersort Algorithm to sort an array A(I) from IB to IE,
        ///     and at the same time, shuffle the arrays B(I) depending on
        ///     what you do to A(I).
        ///
        ///     IPERM is the number of additional arrays (B, C, ... H)
        ///     that are shuffled along with A.
        ///
        ///------------------------------------------------------------

        public static void Dsortem(int ib, int ie, ref double[] a, int iperm, ref double[] b, ref double[] c, ref double[] d, ref double[] e, ref double[] f, ref double[] g, ref double[] h)
        {
            // Both overloads share one generic sort so that the key and up to seven companion
            // arrays are swapped by the same index pairs.
            Quickersort(ib, ie, a, iperm, b, c, d, e, f, g, h);
        }

        public static void Dsortem(int ib, int ie, List<double> a, int iperm, List<int> b, ref double[] c, ref double[] d, ref double[] e, ref double[] f, ref double[] g, ref double[] h)
        {
            // The first companion is an integer list here, which keeps integer keys such as
            // original positions aligned with the sorted doubles.
            Quickersort(ib, ie, a, iperm, b, c, d, e, f, g, h);
        }

        private static void Quickersort<T>(int ib, int ie, IList<double> a, int iperm, IList<T> b, double[] c, double[] d, double[] e, double[] f, double[] g, double[] h)
        {
            // The two stacks hold the bounds of pending subsections; keeping the larger part on
            // the stack and working on the smaller one keeps the depth near log2 of the range, so
            // 64 entries cover any array length an int can index.
            int[] iu = new int[64];
            int[] il = new int[64];
            int nperm = iperm;
            int i, j, k, m, ij, lt;
            double tempa;
            bool split;

            // More than seven additional arrays means none, a negative count means all of them.
            if (iperm > 7)
                nperm = 0;
            else if (iperm < 0)
                nperm = 7;

            // --- 1. Initialize.
            i = ib;
            j = ie;
            m = 0;

            while (true)
            {
                // Three or more elements get partitioned; two are ordered directly below, and one
                // or none need nothing.
                if (j - i - 1 > 0)
                {
                    // *** Subsection too big, split with QUICKERSORT.
                    // Choosing the middle element as the pivot avoids
                    // worst-case performance on arrays that are already sorted.
                    ij = (j + i) / 2;
                    // The middle element is moved to position i to act as pivot, and every
                    // companion array must get the same swap or the rows fall out of step.
                    Swap(a, ij, i);
                    SwapPermuted(nperm, b, c, d, e, f, g, h, ij, i);
                    tempa = a[i];

                    // *** Find elements which must be swapped, i.e., one is
                    // *** greater than the pivot, one is less than the pivot.
                    lt = j;
                    k = i;
                    split = false;
                    while (!split)
                    {
                        k++;
                        if (k > lt)
                            break;
                        // Elements equal to the pivot stay in the lower part; only those strictly
                        // greater start a search for a partner from the top.
                        if (!(a[k] <= tempa))
                        {
                            // Start at the upper index, scanning downward until an
                            // element is found with A(I) < TA, i.e. out of place at the upper part.
                            while (!split && !(a[lt] < tempa))
                            {
                                lt--;
                                // When the downward scan meets the upward one the partition is
                                // complete and lt marks the last element not greater than the
                                // pivot.
                                if (lt <= k)
                                {
                                    lt = k - 1;
                                    split = true;
                                }
                            }
                            if (!split)
                            {
                                // Swap these two elements
                                Swap(a, k, lt);
                                SwapPermuted(nperm, b, c, d, e, f, g, h, k, lt);
                                lt--;
                            }
                        }
                    }

                    // Put the pivot into its final place
                    Swap(a, i, lt);
                    SwapPermuted(nperm, b, c, d, e, f, g, h, i, lt);

                    // 3b. create two new subsections, keep the larger one on the stack
                    // and go on with the smaller one
                    if (2 * lt >= i + j)
                    {
                        // The lower part is the larger one here, so it is pushed and the loop
                        // continues on the upper part.
                        iu[m] = i;
                        il[m] = lt - 1;
                        i = lt + 1;
                    }
                    else
                    {
                        iu[m] = lt + 1;
                        il[m] = j;
                        j = lt - 1;
                    }
                    m++;
                    continue;
                }

                // *** Subsection of two elements: order them directly
                if (j - i - 1 == 0 && !(a[i] < a[j]))
                {
                    Swap(a, i, j);
                    SwapPermuted(nperm, b, c, d, e, f, g, h, i, j);
                }

                // --- 2. Pop a subsection off the stack.
                m--;
                // An empty stack means every subsection has been sorted.
                if (m <= -1)
                {
                    break;
                }
                i = iu[m];
                j = il[m];
            }
        }

        private static void Swap<T>(IList<T> list, int first, int second)
        {
            T temp = list[first];
            list[first] = list[second];
            list[second] = temp;
        }

        /// <summary>
        /// Companions are swapped only up to nperm, so arrays beyond that count may be passed as
        /// null.
        /// </summary>
        private static void SwapPermuted<T>(int nperm, IList<T> b, double[] c, double[] d, double[] e, double[] f, double[] g, double[] h, int first, int second)
        {
            if (nperm >= 7)
                Swap(h, first, second);
            if (nperm >= 6)
                Swap(g, first, second);
            if (nperm >= 5)
                Swap(f, first, second);
            if (nperm >= 4)
                Swap(e, first, second);
            if (nperm >= 3)
                Swap(d, first, second);
            if (nperm >= 2)
                Swap(c, first, second);
            if (nperm >= 1)
                Swap(b, first, second);
        }

        #endregion
        /// End Subroutine DSORTEM


        /// <summary>
        /// The ktsol subroutine
        /// Solution of the kriging system by GAUSS elimination
        /// </summary>
        /// <param name="n">Input system size n*n-1</param>
        /// <param name="a">Input system matrix</param>
        /// <param name="b">Input RHS to kriging system</param>
        /// <param name="x">Solution of the system</param>
        /// <param name="ising">Message regarding system matrix</param>
        /// <remarks>
        /// ---> Subroutine KTSOL:
        ///
        /// Solution of the kriging system by GAUSS elimination
        ///
        /// *** ORIGINAL SYSTEM MATRIX IS DESTROYED BY THIS SOLN METHOD
        ///     SINCE WE ONLY SOLVE THE SYSTEM ONES, THIS IS FINE.
        ///
        ///     Stored Upper triangular matrix (incl diagonal):
        ///     ===============================================
        ///     (A11)  A12     A13     A14   ...   A1,n
        ///            (A22)   A23     A24   ...   A2,n
        ///                    (A33)   A34   ...   A3,n
        ///                            (A44) ...   A4,n
        ///     (sym)                        ...   (A(N*N-1),N*N-1/A(N*N,N*N)).
        ///
        /// A system of size one or less, or a pivot close to zero,
        /// is signalled by setting ising to -1.
        /// </remarks>
        public static void Ktsol(int n, double[] a, double[] b, out double[] x, out int ising)
        {

            int i, j, k, l, np, npm, l1, jk, n1, ll, jj, nm;
            int kb = 0;
            double atemp, btemp;
            ising = 0;
            // On a singular system x is returned filled with zeros and ising is -1, so callers
            // must check ising before using x.
            x = new double[n];
            double eps = 0.000000001;

            /* ** Initialization */

            nm = n * n;
            np = n - 1;

            /* ** Systems of size one or less are flagged as singular */

            if (n <= 1)
            { 
                ising = -1;
                return;
            }

            /* ** One equation at a time */

            for (i = 1; i <= np; i++)
            {
                n1 = i + 1;
                // a is a flat row-major n by n array; k is the diagonal entry of row i in
                // zero-based storage, e.g. n = 3, i = 2 gives k = 4.
                k = (i - 1) * n + i - 1;
                l = k;
                kb = i - 1;

              /* *** Locate largest element to use as a pivot  */

                ll = l;

                // Partial pivoting scans the rest of row i and remembers the largest entry's
                // column in kb, which later picks the matching right-hand-side swap.
                for (j = n1; j <= n; j++)   
                { 
                    ll++;
                    if (System.Math.Abs(a[ll]) > System.Math.Abs(a[k]))
                    {   
                        k = ll;
                        kb = j - 1;
                    }
                }

	          /* *** Move the pivot into place and be sure you have not
	                 discovered that a singular system has been entered.  */

                atemp     = a[k];
                a[k]        = a[l];
                a[l]        = atemp;

                // A pivot below 1e-9 in magnitude is treated as zero, so nearly singular kriging
                // systems, such as those with duplicate samples, are rejected rather than solved.
                if (System.Math.Abs(a[l]) < eps)
                {
                    ising = -1;
                    return;
                }
              /* *** Begin elimination of unknown variables and all right-hand
	             side entities (multiple by the inverse of the pivot)  */

                ll = l;    
                for (j = n1; j <= n; j++)
                {
                    ll++;
                    // The row right of the pivot is replaced by negated multipliers, so the
                    // elimination below is an addition rather than a subtraction.
                    a[ll] = -a[ll] / a[l];
                }

              /* *** Begin cyclic elimination process which is standard
	            procedure for simultaneous equations.  */

                jj = l;
                jk = k;

                for (j = n1; j <= n; j++)
                {
                    jj = jj + n;
                    jk = jk + n;
                    atemp      = a[jk];
                    a[jk]        = a[jj];
                    a[jj]        = atemp;
                    ll = jj;
                    l1 = l;
                    
                    for (k = n1; k <= n; k++)
                    {
                        ll++; l1++;
                        a[ll] = a[ll] + a[l1] * a[jj];
                    }
                }

                /* ** Eliminate right-hand-side argument in system  */

                ll = kb;   l1 = i - 1;
                // The right-hand side gets the same swap as the pivot so that b stays consistent
                // with the reordered matrix.
                btemp = b[ll];            b[ll] = b[l1];              b[l1] = btemp;
                jj = l1;   jk = l;

                for (j = n1; j <= n; j++)
                {
                    jj++;
                    jk++;
                    b[jj] = b[jj] + b[l1] * a[jk];
                }

            }

            /* ** Check the last diagonal element for singularity */

            l = nm - 1;

            // The loop never tests the last diagonal entry, so it is checked here on its own.
            if (System.Math.Abs(a[l]) < eps)
            {
                ising = -1;
                return;
            }

            /* *** Construct solution : please note, we stored the upper triagular matrix
	             into the original asystem matrix.  Now we extract (partial) solutions.
              */

            npm = n;
            for (j = 1; j <= np; j++)
            {

                npm = n - j;
                // Back substitution walks the diagonal from the bottom; index nm-1 is the last
                // diagonal entry, and each step moves up one row and one column, that is n+1
                // places.
                l = nm - (n + 1) * (j - 1) - 1;
                kb = n - j;
                b[kb] = b[kb] / a[l];
               btemp = -b[kb];
                ll = kb;  
                l1 = l;

                for (k = 1; k <= npm; k++)
                {
                    ll--; l1--;
                    b[ll] = b[ll] + a[l1] * btemp;
                }
            }

            /* ** Solve for the first variable. */

            l = l - n - 1;            kb = kb - 1;
            // The first unknown is handled outside the loop because the loop stops after np steps.
            b[kb] = b[kb] / a[l];           

            for (i = 0; i < n; i++)
            {
	           x[i] = b[i];
            }
            return;
        }
    }
}
