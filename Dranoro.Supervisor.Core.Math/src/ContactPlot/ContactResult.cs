/*
 * Carries one contact plot result for a left and a right category: their names and counts,
 * regression lines, point clouds, means and medians, plus Z range, index and boundary fields. The
 * full constructor fills only the per-side values, so MinZ, MaxZ, LeftIndex, RightIndex and
 * Boundary stay at zero or null until the caller sets them.
 */
namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public class ContactResult
    {
        public ContactResult() { }
        public double MinZ { get; set; }
        public double MaxZ { get; set; }
        public int LeftIndex { get; set; }
        public int RightIndex { get; set; }
        public string CatLeft { get; set; }
        public string CatRight { get; set; }
        public int NumCatLeft { get; set; }
        public int NumCatRight { get; set; }
        public string Boundary { get; set; }
        public LinearRegressionLeft LRLeft { get; set; }
        public LinearRegressionRight LRRight { get; set; }
        public CloudArray LPoint { get; set; }
        public CloudArray RPoint { get; set; }
        public ContactPlotMeanMed LMean { get; set; }
        public ContactPlotMeanMed RMean { get; set; }
        public ContactPlotMeanMed LMed { get; set; }
        public ContactPlotMeanMed RMed { get; set; }
        
        /// <summary>
        /// Arguments map one to one onto properties in order: left before right in each pair, and
        /// means before medians.
        /// </summary>
        public ContactResult(string catleft, string catright,int numcatleft, int numcatright,LinearRegressionLeft lrLeft ,LinearRegressionRight lrRight ,CloudArray pointLeft ,CloudArray pointRight ,ContactPlotMeanMed meanLeft ,ContactPlotMeanMed meanRight ,ContactPlotMeanMed medLeft ,ContactPlotMeanMed medRight )
        {
            CatLeft = catleft;
            CatRight = catright;
            NumCatLeft = numcatleft;
            NumCatRight = numcatright;
            LRLeft = lrLeft;
            LRRight = lrRight;
            LPoint = pointLeft;
            RPoint = pointRight;
            LMean = meanLeft;
            RMean = meanRight;
            LMed = medLeft;
            RMed = medRight;
        }
    }
}
