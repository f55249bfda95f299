using System;
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace PriviNia
{
    /// <summary>
    /// provides customizable axes for the GraphCtrl
    /// </summary>
    public partial class Axis2d : IDisposable
    {
        bool m_bVisible;

        Color m_oAxisFontColor, m_oAxisLine;

        // labels
        bool m_bXLabelsVisible, m_bYLabelsVisible, m_bZLabelsVisible ;

        // major grid - wrapped in private variables
        // autospacing determines whether the gridspacing is auto set or user set
        bool m_bXGridAutoSpacing, m_bYGridAutoSpacing, m_bZGridAutoSpacing;
        short m_sXLabelDP, m_sYLabelDP, m_sZLabelDP;

        bool m_bXLabelAutoDP, m_bYLabelAutoDP, m_bZLabelAutoDP;

        // font use to draw this axis - this is the actual font object
        Font m_oAxesFont;

        // these are the values the user selects
        double m_dXGridSpacing, m_dYGridSpacing, m_dZGridSpacing;

        // the actual calculated grid spacing
        double dXActualGridSpacing, dYActualGridSpacing, dZActualGridSpacing;

        Vector3d oActualZeroPts;

        // (X/Y/Z)Max are the bounds of the axes for drawing
        double m_dXMin, m_dXMax, m_dYMin, m_dYMax, m_dZMin, m_dZMax;

        double m_dXAxisLeftBound, m_dYAxisLeftBound, m_dZAxisLeftBound;
        double m_dXAxisLowerBound, m_dYAxisLowerBound, m_dZAxisLowerBound;

        internal Axis2d(GraphCtrl oCtrl)
        {
            // These manual spacings of 10 only affect the actual spacing after the matching auto
            // spacing flag, set to true below, is turned off.
            m_dXGridSpacing = 10;
            m_dYGridSpacing = 10;
            m_dZGridSpacing = 10;
            m_bVisible = true;
            m_oAxesFont = new Font("Arial", 10.0F, FontStyle.Regular);
            m_oAxisFontColor = Color.Gray;
            m_oAxisLine = Color.Gray;
            m_bXLabelsVisible = true;
            m_bYLabelsVisible = true;
            m_bZLabelsVisible = true;
            m_bXGridAutoSpacing = true;
            m_bYGridAutoSpacing = true;
            m_bZGridAutoSpacing = true;
            m_bXLabelAutoDP = true;
            m_bYLabelAutoDP = true;
            m_bZLabelAutoDP = true;
            m_sXLabelDP = 1;
            m_sYLabelDP = 1;
            m_sZLabelDP = 1;
        }

        private void InternalDispose()
        {
            // all this is managed code - no need to do anything
        }

        #region User parameters
        /// <summary>
        /// gets/sets grid spacing along xaxis.
        /// </summary>
        public double XGridSpacing
        {
            get
            {
                return m_dXGridSpacing;
            }
            set
            {
                // Zero and negative values are ignored without error and the previous spacing
                // stays, so the stored user spacing is always positive.
                if (value > 0)
                {
                    m_dXGridSpacing = value;
                    // Recalculates even while auto spacing is on. In that case the new value is
                    // stored but does not change the actual spacing until auto spacing is turned
                    // off.
                    RecalculateGridSpacing();
                }
            }
        }

        /// <summary>
        /// gets/sets grid spacing along yaxis
        /// </summary>
        public double YGridSpacing
        {
            get
            {
                return m_dYGridSpacing;
            }
            set
            {
                // Same rule as XGridSpacing: non-positive values are ignored.
                if (value > 0)
                {
                    m_dYGridSpacing = value;
                    // Takes effect on the actual spacing only while Y auto spacing is off.
                    RecalculateGridSpacing();
                }
            }
        }

        /// <summary>
        /// gets/sets grid spacing along zaxis.
        /// </summary>
        public double ZGridSpacing
        {
            get
            {
                return m_dZGridSpacing;
            }
            set
            {
                // Same rule as XGridSpacing: non-positive values are ignored.
                if (value > 0)
                {
                    m_dZGridSpacing = value;
                    // Takes effect on the actual spacing only while Z auto spacing is off.
                    RecalculateGridSpacing();
                }
            }
        }

        /// <summary>
        /// gets/sets whether the axes is visible
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
            }
        }

        /// <summary>
        /// gets/sets axis font color
        /// </summary>
        public Color FontColor
        {
            get
            {
                return m_oAxisFontColor;
            }
            set
            {
                m_oAxisFontColor = value;
            }
        }

        /// <summary>
        /// gets/sets grid line color
        /// </summary>
        public Color LineColor
        {
            get
            {
                return m_oAxisLine;
            }
            set
            {
                m_oAxisLine = value;
            }
        }

        /// <summary>
        /// gets/set whether x-axis labels are shown
        /// </summary>
        public bool XLabelsVisible
        {
            get
            {
                return m_bXLabelsVisible;
            }
            set
            {
                m_bXLabelsVisible = value;
            }
        }

        /// <summary>
        /// gets/sets whether y-axis labels are shown
        /// </summary>
        public bool YLabelsVisible
        {
            get
            {
                return m_bYLabelsVisible;
            }
            set
            {
                m_bYLabelsVisible = value;
            }
        }

        /// <summary>
        /// gets/sets whether z-axis labels are shown
        /// </summary>
        public bool ZLabelsVisible
        {
            get
            {
                return m_bZLabelsVisible;
            }
            set
            {
                m_bZLabelsVisible = value;
            }
        }

        /// <summary>
        /// gets/sets whether x grid is autospaced along x-axis
        /// </summary>
        public bool XGridAutoSpacing
        {
            get
            {
                return m_bXGridAutoSpacing;
            }
            // Changing the mode does not recalculate; the actual spacing changes only at the next
            // RecalculateGridSpacing call.
            set
            {
                m_bXGridAutoSpacing = value;
            }
        }

        /// <summary>
        /// gets/sets whether y grid is autospaced along y-axis
        /// </summary>
        public bool YGridAutoSpacing
        {
            get
            {
                return m_bYGridAutoSpacing;
            }
            // As with X, switching mode waits for the next RecalculateGridSpacing call.
            set
            {
                m_bYGridAutoSpacing = value;
            }
        }

        /// <summary>
        /// gets/sets whether z grid is autospaced along z-axis
        /// </summary>
        public bool ZGridAutoSpacing
        {
            get
            {
                return m_bZGridAutoSpacing;
            }
            // As with X, switching mode waits for the next RecalculateGridSpacing call.
            set
            {
                m_bZGridAutoSpacing = value;
            }
        }

        /// <summary>
        /// gets/sets whether x labels have extra dp
        /// </summary>
        public bool XLabelAutoDP
        {
            get
            {
                return m_bXLabelAutoDP;
            }
            set
            {
                m_bXLabelAutoDP = value;
            }
        }

        /// <summary>
        /// gets/sets whether y labels have extra dp
        /// </summary>
        public bool YLabelAutoDP
        {
            get
            {
                return m_bYLabelAutoDP;
            }
            set
            {
                m_bYLabelAutoDP = value;
            }
        }

        /// <summary>
        /// gets/sets whether z labels have extra dp
        /// </summary>
        public bool ZLabelAutoDP
        {
            get
            {
                return m_bZLabelAutoDP;
            }
            set
            {
                m_bZLabelAutoDP = value;
            }
        }

        /// <summary>
        /// gets/sets the number of dp for x labels
        /// </summary>
        public short XLabelDP
        {
            get
            {
                return m_sXLabelDP;
            }
            set
            {
                m_sXLabelDP = value;
            }
        }

        /// <summary>
        /// gets/sets the number of dp for y labels
        /// </summary>
        public short YLabelDP
        {
            get
            {
                return m_sYLabelDP;
            }
            set
            {
                m_sYLabelDP = value;
            }
        }

        /// <summary>
        /// gets/sets the number of dp for z labels
        /// </summary>
        public short ZLabelDP
        {
            get
            {
                return m_sZLabelDP;
            }
            set
            {
                m_sZLabelDP = value;
            }
        }

        /// <summary>
        /// gets/sets the font used to draw the labels
        /// </summary>
        public Font AxesFont
        {
            get
            {
                return m_oAxesFont;
            }
            set
            {
                m_oAxesFont = value;
            }
        }
        #endregion // User parameters

        /// <summary>
        /// Rebuilds the spacing used for drawing from the user values and the current data ranges.
        /// It reads the min and max fields as they stand, so it has to run after they change or the
        /// grid keeps the old spacing.
        /// </summary>
        internal void RecalculateGridSpacing()
        {
            double dXSpacing, dYSpacing, dZSpacing;
            dXSpacing = m_dXGridSpacing;
            dYSpacing = m_dYGridSpacing;
            dZSpacing = m_dZGridSpacing;

            // Copying the user values first means an axis keeps its user spacing whenever its auto
            // flag is off and its value is positive.
            dXActualGridSpacing = dXSpacing;
            dYActualGridSpacing = dYSpacing;
            dZActualGridSpacing = dZSpacing;

            // ensures the user does not input a grid spacing of 0 - which causes a division by 0 error
            if (m_bXGridAutoSpacing || dXSpacing <= 0)
            {
                // Auto mode and a non-positive user value both fall back to RoundToLog of the axis
                // range, which is max minus min. For example, min 0 and max 250 pass 250.
                dXActualGridSpacing = this.RoundToLog(m_dXMax - m_dXMin,0);
                
            }
            if (m_bYGridAutoSpacing || dYSpacing <= 0)
            {
                dYActualGridSpacing = this.RoundToLog(m_dYMax - m_dYMin,0);
                
            }
            if (m_bZGridAutoSpacing || dZSpacing <= 0)
            {
                dZActualGridSpacing = this.RoundToLog(m_dZMax - m_dZMin,0);
                
            }
        }

        /// <summary>
        /// The power of ten at or below dRange, divided by 10^n: 250 gives 100. A range of zero or
        /// less gives 1.
        /// </summary>
        internal double RoundToLog(double dRange, int n)
        {
            return dRange <= 0 ? 1 : Math.Pow(10, Math.Floor(Math.Log10(dRange)) - n);
        }

        /// <summary>
        /// Maps a magnitude to a decimal-place count, with smaller numbers getting more places. For
        /// example, 0.005 gives 4, 0.05 gives 3, 0.5 gives 2, 5 gives 1 and 25 gives 0. Zero and
        /// every negative input pass the first test and give 4.
        /// </summary>
        private short CheckoutDecimalPoint(double dNumber)
        {
            if (dNumber < .01)
                return 4;
            if (dNumber < .1)
                return 3;
            if (dNumber < 1)
                return 2;
            if (dNumber < 10)
                return 1;
            return 0;
        }

        /// <summary>
        /// Follows the usual dispose pattern: Dispose() passes true, so InternalDispose runs only
        /// on an explicit dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free any other managed objects here
                InternalDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Once Dispose has run, the garbage collector is told that no finalization is needed
            // for this object.
            GC.SuppressFinalize(this);
        }
    }
}
