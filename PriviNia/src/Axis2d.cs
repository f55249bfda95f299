using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Numerics;
using System.Xml.Serialization;
using Direct3D;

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
        /// Draws the grid over the visible window of the 2-D view. The view side's two screen axes
        /// (Top and Bottom: X and Y, Front and Back: X and Z, Right and Left: Y and Z) span the
        /// look-at point +/- 1/M11 across and +/- 1/M22 up; the depth axis spans the data. Lines
        /// fall on multiples of the actual spacing, on the far side of the data, and the labels
        /// sit at the window's left and lower edges.
        /// </summary>
        internal unsafe void Draw(Graph graph)
        {
            if (!m_bVisible)
            {
                return;
            }
            Camera oCamera = graph.CameraSettings;
            DataExtents oExtents = graph.GraphControl.DataExtentsSettings;
            int iAcross = oCamera.ViewSide <= ViewingSide.Left ? 1 : 0;
            int iUp = oCamera.ViewSide >= ViewingSide.Top ? 1 : 2;
            int iDepth = 3 - iAcross - iUp;
            double[] dLookAt = new double[3];
            oCamera.GetLookAt(out dLookAt[0], out dLookAt[1], out dLookAt[2]);
            Matrix4x4 oProjection = *(Matrix4x4*)oCamera.ProjMatrixPtr();
            double[] dMin = { oExtents.XMin, oExtents.YMin, oExtents.ZMin };
            double[] dMax = { oExtents.XMax, oExtents.YMax, oExtents.ZMax };
            dMin[iAcross] = dLookAt[iAcross] - 1 / oProjection.M11;
            dMax[iAcross] = dLookAt[iAcross] + 1 / oProjection.M11;
            dMin[iUp] = dLookAt[iUp] - 1 / oProjection.M22;
            dMax[iUp] = dLookAt[iUp] + 1 / oProjection.M22;
            m_dXMin = dMin[0];
            m_dXMax = dMax[0];
            m_dYMin = dMin[1];
            m_dYMax = dMax[1];
            m_dZMin = dMin[2];
            m_dZMax = dMax[2];
            RecalculateGridSpacing();

            // A mirrored side (right or up vector pointing down the axis) puts the maximum at the
            // left or lower edge. The view z vector points from the look-at point to the eye.
            byte* pCamera = (byte*)oCamera.nativeCamera;
            double[] dLeft = new double[3], dLower = new double[3], dPoint = new double[3];
            dLeft[iAcross] = ((float*)(pCamera + 48))[iAcross] > 0 ? dMin[iAcross] : dMax[iAcross];
            dLower[iUp] = ((float*)(pCamera + 36))[iUp] > 0 ? dMin[iUp] : dMax[iUp];
            dPoint[iDepth] = ((float*)(pCamera + 24))[iDepth] > 0 ? dMin[iDepth] : dMax[iDepth];
            m_dXAxisLeftBound = dLeft[0];
            m_dYAxisLeftBound = dLeft[1];
            m_dZAxisLeftBound = dLeft[2];
            m_dXAxisLowerBound = dLower[0];
            m_dYAxisLowerBound = dLower[1];
            m_dZAxisLowerBound = dLower[2];

            double[] dSpacing = { dXActualGridSpacing, dYActualGridSpacing, dZActualGridSpacing };
            bool[] bLabels = { m_bXLabelsVisible, m_bYLabelsVisible, m_bZLabelsVisible };
            short[] sPlaces = { m_bXLabelAutoDP ? CheckoutDecimalPoint(dXActualGridSpacing) : m_sXLabelDP, m_bYLabelAutoDP ? CheckoutDecimalPoint(dYActualGridSpacing) : m_sYLabelDP, m_bZLabelAutoDP ? CheckoutDecimalPoint(dZActualGridSpacing) : m_sZLabelDP };
            Direct3DDevice oDevice = Direct3DDevice.FromPointer((IntPtr)graph.GraphControl.Device);
            DrawLines(oDevice, oExtents, iAcross, iUp, dPoint, dMin, dMax, dLower[iUp], dSpacing[iAcross], bLabels[iAcross], sPlaces[iAcross]);
            DrawLines(oDevice, oExtents, iUp, iAcross, dPoint, dMin, dMax, dLeft[iAcross], dSpacing[iUp], bLabels[iUp], sPlaces[iUp]);
        }

        /// <summary>
        /// One line at each multiple of the spacing inside the window along the stepped axis,
        /// across the other axis's window, labelled with its bottom-left where dLabelAt lies.
        /// </summary>
        private void DrawLines(Direct3DDevice oDevice, DataExtents oExtents, int iStepped, int iOther, double[] dPoint, double[] dMin, double[] dMax, double dLabelAt, double dSpacing, bool bLabels, short sPlaces)
        {
            for (double k = Math.Ceiling(dMin[iStepped] / dSpacing); k <= Math.Floor(dMax[iStepped] / dSpacing); k++)
            {
                dPoint[iStepped] = k * dSpacing;
                dPoint[iOther] = dMin[iOther];
                Vector3 oFrom = oExtents.Local(dPoint[0], dPoint[1], dPoint[2]);
                dPoint[iOther] = dMax[iOther];
                oDevice.DrawLine(oFrom, oExtents.Local(dPoint[0], dPoint[1], dPoint[2]), m_oAxisLine, 1f, DashStyle.Solid, 1f);
                dPoint[iOther] = dLabelAt;
                PointF oLabel;
                if (bLabels && oDevice.Project(oExtents.Local(dPoint[0], dPoint[1], dPoint[2]), out oLabel))
                {
                    oDevice.DrawScreenText(new PointF(oLabel.X, oLabel.Y - m_oAxesFont.Height), dPoint[iStepped].ToString("F" + sPlaces), m_oAxesFont, m_oAxisFontColor);
                }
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
