/*
 * Provides static numerical helpers. Getindx maps a coordinate to the nearest grid node along one
 * axis, clamped to the grid. The two Dsortem overloads are one non-recursive quicksort that sorts
 * an inclusive range of a key sequence ascending and applies every move to up to seven companion
 * sequences, keeping rows aligned. Ktsol solves an n-by-n linear system by Gaussian elimination
 * with partial pivoting, overwriting both inputs and reporting singularity through ising.
 */
using System;
using System.Collections.Generic;
namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class KnaGslibHelper
    {

        // Analogous to c++ javahelper.cpp : getindx. Takes the grid and input locations:
        // n: Number of nodes 
        // min, siz: Data's Xmin, Xsiz 
        // loc: a sample location's X (Y on z) value 

        // ...and returns the index along that axis in which the sample lies.

        public static int Getindx(int n, double min, double siz, double loc)
        {
            // Rounds to the nearest node: with min 0 and siz 10, loc 14 gives floor(1.9) = 1 and
            // loc 15 gives floor(2.0) = 2, so halfway values go to the upper node.
            int indx = 0;

            // cast Math.Floor to int
            indx = Convert.ToInt32(System.Math.Floor((loc - min) / siz + 0.5)); 
            // Locations outside the grid snap to an edge node; for example, loc −30 gives −3 and
            // then 0. A zero siz, or a quotient beyond the Int32 range, makes Convert.ToInt32
            // throw instead of clamping.
            if (indx < 0) 
                indx = 0;
            else if (indx >= n) 
                indx = n - 1;
            return indx;
        }


        // A port of the 2-array QuickSort from javahelper.cpp. 
        // Sorts in ascending order a[ib...ie]. Do not touch iperm.
        // The arrays b..h travel with a: b when iring >= 2, c when iring >= 3, ..., h when iring >= 8.

        public static void Dsortem(int ib, int ie, ref double[] a, int iperm, ref double[] b, ref double[] c, ref double[] d, ref double[] e, ref double[] f, ref double[] g, ref double[] h)
        {

            // Explicit stack of pending subranges, with lower bounds in il, upper bounds in iu and
            // the top entry at k−1. The larger side is always pushed and the smaller one processed
            // next, so depth stays near log2 of the range length, well inside 64.
            int[] iu = new int[64];
            int[] il = new int[64];
            int i, j, m, k, l, p, iring;
            double temp = 0.0, tempt = 0.0, tempkt = 0.0, tempj = 0.0, tempjj = 0.0, temp5 = 0.0, temp6 = 0.0, temp7 = 0.0;
            double swap;

            // i..m is the current inclusive subrange, starting as ib..ie. ie is the last index
            // sorted, not one past it.
            m = ie;
            k = 0;
            i = ib;
            // iperm sets how many companions move. 0 moves a only, 1 moves a and b, and so on up
            // to 7, which moves a through h. Values above 7 fall back to a only, and any negative
            // value moves all seven. Arrays beyond that count are never read or written.
            iring = iperm + 1;
            if (iperm > 7) iring = 1;
            if (iring < 1) iring = 8;

            while (true)
            {
                // Three or more elements: partition around the middle element.
                if (m - i - 1 > 0)
                {
                    // The middle value is lifted into temp, and the companions' values into their
                    // own temps. a[i] is copied into the middle slot, which leaves position i free
                    // until the pivot is placed.
                    j = (m + i) / 2;
                    temp = a[j];
                    a[j] = a[i];
                    if (iring >= 8) { tempt = h[j]; h[j] = h[i]; }
                    if (iring >= 7) { tempkt = g[j]; g[j] = g[i]; }
                    if (iring >= 6) { tempjj = f[j]; f[j] = f[i]; }
                    if (iring >= 5) { tempj = e[j]; e[j] = e[i]; }
                    if (iring >= 4) { temp7 = d[j]; d[j] = d[i]; }
                    if (iring >= 3) { temp6 = c[j]; c[j] = c[i]; }
                    if (iring >= 2) { temp5 = b[j]; b[j] = b[i]; }

                    l = m;
                    p = i;
                    bool crossed = false;
                    // p climbs past values ≤ pivot. When p meets a larger value, l descends past
                    // values ≥ pivot, and the two out-of-place values are swapped. p passing l
                    // ends the scan with l on the last value ≤ pivot, while l reaching p sets
                    // crossed.
                    while (true)
                    {
                        p = p + 1;
                        if (p > l) break;
                        if (!(a[p] <= temp))
                        {
                            while (!(a[l] < temp))
                            {
                                l = l - 1;
                                if (l <= p)
                                {
                                    crossed = true;
                                    break;
                                }
                            }
                            if (crossed) break;

                            swap = a[p];
                            a[p] = a[l];
                            a[l] = swap;
                            if (iring >= 8) { swap = h[p]; h[p] = h[l]; h[l] = swap; }
                            if (iring >= 7) { swap = g[p]; g[p] = g[l]; g[l] = swap; }
                            if (iring >= 6) { swap = f[p]; f[p] = f[l]; f[l] = swap; }
                            if (iring >= 5) { swap = e[p]; e[p] = e[l]; e[l] = swap; }
                            if (iring >= 4) { swap = d[p]; d[p] = d[l]; d[l] = swap; }
                            if (iring >= 3) { swap = c[p]; c[p] = c[l]; c[l] = swap; }
                            if (iring >= 2) { swap = b[p]; b[p] = b[l]; b[l] = swap; }

                            l = l - 1;
                        }
                    }
                    // After crossing, a[p] is greater than the pivot, so the split point is the
                    // slot just below it.
                    if (crossed) l = p - 1;

                    // The pivot lands in its final slot l. Everything in i..l−1 is ≤ it, and
                    // everything in l+1..m is ≥ it.
                    a[i] = a[l];
                    a[l] = temp;
                    if (iring >= 8) { h[i] = h[l]; h[l] = tempt; }
                    if (iring >= 7) { g[i] = g[l]; g[l] = tempkt; }
                    if (iring >= 6) { f[i] = f[l]; f[l] = tempjj; }
                    if (iring >= 5) { e[i] = e[l]; e[l] = tempj; }
                    if (iring >= 4) { d[i] = d[l]; d[l] = temp7; }
                    if (iring >= 3) { c[i] = c[l]; c[l] = temp6; }
                    if (iring >= 2) { b[i] = b[l]; b[l] = temp5; }

                    // Push the larger side (the left side when l is at or past the midpoint) and
                    // continue on the smaller one. For example, i 0, m 9 and l 7 push 0..6 and
                    // continue with 8..9.
                    if (2 * l >= i + m)
                    {
                        il[k] = i;
                        iu[k] = l - 1;
                        i = l + 1;
                    }
                    else
                    {
                        il[k] = l + 1;
                        iu[k] = m;
                        m = l - 1;
                    }
                    k = k + 1;
                    continue;
                }

                // A two-element range is ordered with a single swap, and equal values swap
                // harmlessly. Ranges of one element or none need no work.
                if (m - i - 1 == 0 && !(a[i] < a[m]))
                {
                    swap = a[i];
                    a[i] = a[m];
                    a[m] = swap;
                    if (iring >= 8) { swap = h[i]; h[i] = h[m]; h[m] = swap; }
                    if (iring >= 7) { swap = g[i]; g[i] = g[m]; g[m] = swap; }
                    if (iring >= 6) { swap = f[i]; f[i] = f[m]; f[m] = swap; }
                    if (iring >= 5) { swap = e[i]; e[i] = e[m]; e[m] = swap; }
                    if (iring >= 4) { swap = d[i]; d[i] = d[m]; d[m] = swap; }
                    if (iring >= 3) { swap = c[i]; c[i] = c[m]; c[m] = swap; }
                    if (iring >= 2) { swap = b[i]; b[i] = b[m]; b[m] = swap; }
                }

                // Pop the next pending range; an empty stack means the whole original range is
                // sorted.
                k = k - 1;
                if (k <= -1) return;
                i = il[k];
                m = iu[k];
            }
        }

        // A port of the 2-array QuickSort from javahelper.cpp. 
        // Sorts in ascending order a[ib...ie]. Do not touch iperm.


        public static void Dsortem(int ib, int ie, List<double> a, int iperm, List<int> b, ref double[] c, ref double[] d, ref double[] e, ref double[] f, ref double[] g, ref double[] h)
        {

            // Uses the same algorithm as the array overload. Here a and b are lists changed
            // through their indexers, and b holds integers, so its pivot copy and swaps go through
            // the int temp5 and swapIndex. c to h are moved exactly as before.
            int[] iu = new int[64];
            int[] il = new int[64];
            int i, j, k, l, m, p, iring;
            double temp = 0.0, tempt = 0.0, tempkt = 0.0, tempj = 0.0, tempjj = 0.0, temp6 = 0.0, temp7 = 0.0;
            int temp5 = 0;
            double swap;
            int swapIndex;
            m = ie;
            k = 0;
            i = ib;
            iring = iperm + 1;
            if (iperm > 7) iring = 1;
            if (iring < 1) iring = 8;

            while (true)
            {
                if (m - i - 1 > 0)
                {
                    j = (m + i) / 2;
                    temp = a[j];
                    a[j] = a[i];
                    if (iring >= 8) { tempt = h[j]; h[j] = h[i]; }
                    if (iring >= 7) { tempkt = g[j]; g[j] = g[i]; }
                    if (iring >= 6) { tempjj = f[j]; f[j] = f[i]; }
                    if (iring >= 5) { tempj = e[j]; e[j] = e[i]; }
                    if (iring >= 4) { temp7 = d[j]; d[j] = d[i]; }
                    if (iring >= 3) { temp6 = c[j]; c[j] = c[i]; }
                    if (iring >= 2) { temp5 = b[j]; b[j] = b[i]; }

                    l = m;
                    p = i;
                    bool crossed = false;
                    while (true)
                    {
                        p = p + 1;
                        if (p > l) break;
                        if (!(a[p] <= temp))
                        {
                            while (!(a[l] < temp))
                            {
                                l = l - 1;
                                if (l <= p)
                                {
                                    crossed = true;
                                    break;
                                }
                            }
                            if (crossed) break;

                            swap = a[p];
                            a[p] = a[l];
                            a[l] = swap;
                            if (iring >= 8) { swap = h[p]; h[p] = h[l]; h[l] = swap; }
                            if (iring >= 7) { swap = g[p]; g[p] = g[l]; g[l] = swap; }
                            if (iring >= 6) { swap = f[p]; f[p] = f[l]; f[l] = swap; }
                            if (iring >= 5) { swap = e[p]; e[p] = e[l]; e[l] = swap; }
                            if (iring >= 4) { swap = d[p]; d[p] = d[l]; d[l] = swap; }
                            if (iring >= 3) { swap = c[p]; c[p] = c[l]; c[l] = swap; }
                            if (iring >= 2) { swapIndex = b[p]; b[p] = b[l]; b[l] = swapIndex; }

                            l = l - 1; 
                        }
                    }
                    if (crossed) l = p - 1;

                    a[i] = a[l];
                    a[l] = temp;
                    if (iring >= 8) { h[i] = h[l]; h[l] = tempt; }
                    if (iring >= 7) { g[i] = g[l]; g[l] = tempkt; }
                    if (iring >= 6) { f[i] = f[l]; f[l] = tempjj; }
                    if (iring >= 5) { e[i] = e[l]; e[l] = tempj; }
                    if (iring >= 4) { d[i] = d[l]; d[l] = temp7; }
                    if (iring >= 3) { c[i] = c[l]; c[l] = temp6; }
                    if (iring >= 2) { b[i] = b[l]; b[l] = temp5; }

                    if (2 * l >= i + m)
                    {
                        il[k] = i;
                        iu[k] = l - 1;
                        i = l + 1;
                    }
                    else
                    {
                        il[k] = l + 1;
                        iu[k] = m;
                        m = l - 1;
                    }
                    k = k + 1; 
                    continue;
                }

                if (m - i - 1 == 0 && !(a[i] < a[m]))
                {
                    swap = a[i];
                    a[i] = a[m];
                    a[m] = swap;
                    if (iring >= 8) { swap = h[i]; h[i] = h[m]; h[m] = swap; }
                    if (iring >= 7) { swap = g[i]; g[i] = g[m]; g[m] = swap; }
                    if (iring >= 6) { swap = f[i]; f[i] = f[m]; f[m] = swap; }
                    if (iring >= 5) { swap = e[i]; e[i] = e[m]; e[m] = swap; }
                    if (iring >= 4) { swap = d[i]; d[i] = d[m]; d[m] = swap; }
                    if (iring >= 3) { swap = c[i]; c[i] = c[m]; c[m] = swap; }
                    if (iring >= 2) { swapIndex = b[i]; b[i] = b[m]; b[m] = swapIndex; }
                }

                k = k - 1;
                if (k <= -1) return;

                i = il[k];
                m = iu[k];
            }
        }
        // quicksort ends

        public static void Ktsol(int n, double[] a, double[] b, out double[] x, out int ising)
        {

            // a is an n-by-n matrix flattened into n*n entries, where row r, column c (zero-based)
            // is a[c*n + r]; b is the right-hand side. Both arrays are overwritten during the
            // solve.
            int nm1, neqn, ntot, i, j, k, pivot, ipivot, jj, ki;
            double t;
            int indexrows = 0;
            int ikji = 0;
            int ikii = 0;

            // x is allocated before any check, so every failed solve returns zeros, and a negative
            // n throws here.
            x = new double[n]; 
            ising = 0;
            // A pivot whose magnitude is below 1e-9 counts as singular.
            double eps = 0.000000001;

            neqn = n;
            ntot = n * n;
            nm1 = n - 1;
            // An n of 0 or 1 is reported as singular (ising −1) without solving.
            if (n - 1 <= 0)
            {
                ising = -1;
                return;
            }
            // Loop over the variable to be eliminated 
            for (k = 1; k <= nm1; k++)
            {
                // Find the index of the largest remaining coefficient 
                indexrows = (k - 1) * n + k - 1;   // Index to a(k, k), where we are up to 
                pivot = indexrows;
                ipivot = k - 1;
                ikji = indexrows;

                // Scans column k at and below the diagonal for the largest magnitude. Ties keep
                // the earlier row, and ipivot records that row, zero-based.
                for (i = (k + 1); i <= n; i++)
                {
                    ikji++;
                    if (System.Math.Abs(a[ikji]) <= System.Math.Abs(a[pivot])) continue;
                    pivot = ikji;
                    ipivot = i - 1;

                }
                // ipivot represents the index of pivot a[pivot]
                // Interchange the rows to make the largest coefficient the pivot 
                // row , this isn't really swapping the pivot to [k][k], this is just moving (switching) the 
                // whole row and whole corresponding coefficient eg swap row 5, a[5] and b[5] to row 1, a[1], b[1]

                t = a[pivot];
                // Only column k's two entries are swapped here; later columns and b are swapped
                // further down.
                a[pivot] = a[indexrows];
                a[indexrows] = t;
                // indexrows is the initial position pointing to a[k][k], where k was the last row/b we were up to
                if (System.Math.Abs(a[indexrows]) < eps) 
                {
                    // Returns with ising −1 and x still all zeros.
                    ising = -1;
                    return;
                } // Singular matrix 
                // Normalize row to be processed 
                // Index to a[k][k], where k was the last procesed equ
                ikii = indexrows;
                // Each entry below the pivot becomes the negated multiplier −a[i,k]/a[k,k], stored
                // in place for use on later columns and on b.
                ikji = indexrows;
                for (i = (k + 1); i <= n; i++)
                {
                    ikji = ikji + 1;
                    a[ikji] = (-a[ikji]) / a[ikii];
                }

                // Now eliminate the remaining variable in the kth column 

                jj = indexrows;
                ki = pivot;
                // For each later column, the pivot row's entry (tracked by ki) is swapped with row
                // k's entry (tracked by jj). Then multiplier × row-k entry is added to every row
                // below.
                for (i = (k + 1); i <= n; i++)
                {
                    jj = jj + neqn;
                    ki = ki + neqn;
                    t = a[ki];
                    a[ki] = a[jj];
                    a[jj] = t;
                    ikji = jj;
                    ikii = indexrows;
                    for (j = (k + 1); j <= n; j++)
                    {
                        ikji++;
                        ikii++;
                        a[ikji] = a[ikji] + a[ikii] * a[jj];
                    }
                }
                // Applies the same row interchange and elimination to b. Example: a = {2,1,1,3}
                // and b = {3,5} give pivot 2 and multiplier −0.5, after which a[3] becomes 2.5 and
                // b becomes {3, 3.5}.
                ikji = ipivot;
                ikii = k - 1;
                t = b[ikji];
                b[ikji] = b[ikii];
                b[ikii] = t;
                jj = ikii;
                ki = indexrows;
                for (i = (k + 1); i <= n; i++)
                {
                    
                    jj = jj + 1;
                    
                    ki = ki + 1;

                    b[jj] = b[jj] + b[ikii] * a[ki];
                }
                // Increment indices to array a
                ikji += neqn;
                ikii += neqn;
            }

            // The last diagonal never goes through the pivot check inside the loop, so it is
            // checked separately.
            indexrows = ntot - 1;
            if (System.Math.Abs(a[indexrows]) < eps) 
            {
                ising = -1;
                return;
            } // Singular matrix 


            // Perform back substitution 
       
            int nkp = 0;
            ikji = 0;
            // Back substitution runs from the bottom row up. Row n−k is divided by its diagonal at
            // a[(n−k)(n+1)], and its result times the column above is then added, negated, to
            // every earlier row. In the example, b[1] = 3.5/2.5 = 1.4, then b[0] = 3 − 1.4 = 1.6.
            for (k = 1; k <= nm1; k++)
            {
                nkp = n - k;
                indexrows = ntot - (n + 1) * (k - 1) - 1;
                ikii = n - k;
                
                b[ikii] = b[ikii] / a[indexrows];
                t = -b[ikii];
                ikji = ikii;
                ki = indexrows;
                for (int kk = 1; kk <= nkp; kk++)
                {
                    ikji--;
                    ki--;
                    b[ikji] = b[ikji] + a[ki] * t;
                }
            };

            // Row 0 is left for last. The index steps back one diagonal to a[0], so in the example
            // b[0] = 1.6/2 = 0.8, giving x = {0.8, 1.4}.
            indexrows = indexrows - neqn - 1;
            ikii--;
            b[ikii] = b[ikii] / a[indexrows];

            // Create the array to be returned, b is only applicable for this function really.
            for (int kk = 0; kk < n; kk++)
                x[kk] = b[kk];
        }

    }
}
