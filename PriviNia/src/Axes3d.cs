/*
 * Holds the shared settings for the 3D grid: visibility, colours, font, which planes to show, grid
 * spacing and label decimal places. It also owns nine Axis3d grids built from the control's data
 * extents. Each Axis3d reads its spacing and auto-spacing settings back from this parent whenever
 * it computes ticks. That is why the settings must exist before the grids are built, and why each
 * spacing setter recomputes every grid. Draw passes the Graph to each enabled grid in list order,
 * and GetAxis finds a grid by using its AxisKind as a list index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PriviNia
{
	public class Axes3d : IDisposable
	{
		/// <summary>
		/// Checked first by Draw; when false, none of the nine grids is drawn, whatever their
		/// Enabled flags.
		/// </summary>
		private bool visible;

		/// <summary>
		/// Passed to DrawText for every axis label.
		/// </summary>
		private Color fontColor;

		/// <summary>
		/// Colour of every grid line; Axis3d.DrawLines draws each line solid at width 1.
		/// </summary>
		private Color lineColor;

		/// <summary>
		/// The nine plane flags are only stored and returned here; whether a grid draws is decided
		/// by that Axis3d's own Enabled flag.
		/// </summary>
		private bool xyBottom;

		private bool xyMiddle;

		private bool xyTop;

		private bool xzFront;

		private bool xzMiddle;

		private bool xzBack;

		private bool yzLeft;

		private bool yzMiddle;

		private bool yzRight;

		/// <summary>
		/// Read by Axis3d.Draw to decide whether the lines stepped along each axis get value
		/// labels.
		/// </summary>
		private bool xLabelsVisible;

		private bool yLabelsVisible;

		private bool zLabelsVisible;

		/// <summary>
		/// When true, Axis3d.ComputeTicks ignores the manual spacing and uses the power of ten at
		/// or below that axis's range, so a range of 47 gives 10.
		/// </summary>
		private bool xGridAutoSpacing;

		private bool yGridAutoSpacing;

		private bool zGridAutoSpacing;

		/// <summary>
		/// When true, label decimal places follow the spacing (0.5 gives 2) instead of the fixed
		/// value in the matching LabelDP field.
		/// </summary>
		private bool xLabelAutoDP;

		private bool yLabelAutoDP;

		private bool zLabelAutoDP;

		/// <summary>
		/// Fixed decimal places, used only while the matching auto flag is false.
		/// </summary>
		private short xLabelDP;

		private short yLabelDP;

		private short zLabelDP;

		private Font axesFont;

		/// <summary>
		/// Manual spacing, used only when the matching auto flag is false; the setters keep it
		/// above zero.
		/// </summary>
		private double xGridSpacing;

		private double yGridSpacing;

		private double zGridSpacing;

		/// <summary>
		/// Holds nine grids, added as XY_Bottom, XY_Middle, XY_Top, XZ_Front, XZ_Middle, XZ_Back,
		/// YZ_Left, YZ_Middle, YZ_Right. GetAxis indexes this list by the AxisKind value, so this
		/// add order has to match that enum's numbering.
		/// </summary>
		internal List<Axis3d> axes;

		/// <summary>
		/// Reads the owner's DataExtentsSettings once, and each grid stores its own copy of the min
		/// and max values. If any extent has min at or above max, the first Axis3d constructor
		/// throws ArgumentException and construction fails.
		/// </summary>
		internal Axes3d(GraphCtrl graphCtrl)
		{
			this.axes = new List<Axis3d>(9);
			DataExtents dataExtentsSettings = graphCtrl.DataExtentsSettings;
			// Spacing and the auto flags are set before any Axis3d is built, because every Axis3d
			// constructor runs ComputeTicks, and that reads these values from this object.
			this.xGridSpacing = 10.0;
			this.yGridSpacing = 10.0;
			this.zGridSpacing = 10.0;
			visible = true;
			// The default label font is Arial 10 pt, and both the font and line colours start
			// gray.
			axesFont = new Font("Arial", 10f, FontStyle.Regular);
			Color color = Color.Gray;
			this.fontColor = color;
			Color color2 = Color.Gray;
			this.lineColor = color2;
			xyBottom = false;
			xyMiddle = true;
			xyTop = false;
			xzFront = false;
			xzMiddle = true;
			xzBack = false;
			yzLeft = false;
			yzMiddle = true;
			yzRight = false;
			xLabelsVisible = true;
			yLabelsVisible = true;
			zLabelsVisible = true;
			this.xGridAutoSpacing = true;
			yGridAutoSpacing = true;
			zGridAutoSpacing = true;
			xLabelAutoDP = true;
			yLabelAutoDP = true;
			this.zLabelAutoDP = true;
			xLabelDP = 1;
			yLabelDP = 1;
			zLabelDP = 1;
			// The XY axes differ only in the origin's third component (ZMin, CentreZ, ZMax). The XZ
			// axes vary the second (YMin, CentreY, YMax) and the YZ axes vary the first (XMin,
			// CentreX, XMax).
			Axis3d axis3d = new Axis3d(this, AxisKind.XY_Bottom, new Vector3d(dataExtentsSettings.CentreX, dataExtentsSettings.CentreY, dataExtentsSettings.ZMin), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axes.Add(axis3d);
			Axis3d axis3d2 = new Axis3d(this, AxisKind.XY_Middle, new Vector3d(dataExtentsSettings.CentreX, dataExtentsSettings.CentreY, dataExtentsSettings.CentreZ), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			// Only the three middle grids, which pass through the data centre, start enabled,
			// matching the xyMiddle, xzMiddle and yzMiddle defaults.
			axis3d2.Enabled = true;
			axes.Add(axis3d2);
			Axis3d axis3d3 = new Axis3d(this, AxisKind.XY_Top, new Vector3d(dataExtentsSettings.CentreX, dataExtentsSettings.CentreY, dataExtentsSettings.ZMax), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axes.Add(axis3d3);
			Axis3d axis3d4 = new Axis3d(this, AxisKind.XZ_Front, new Vector3d(dataExtentsSettings.CentreX, dataExtentsSettings.YMin, dataExtentsSettings.CentreZ), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axes.Add(axis3d4);
			Axis3d axis3d5 = new Axis3d(this, AxisKind.XZ_Middle, new Vector3d(dataExtentsSettings.CentreX, dataExtentsSettings.CentreY, dataExtentsSettings.CentreZ), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axis3d5.Enabled = true;
			axes.Add(axis3d5);
			Axis3d axis3d6 = new Axis3d(this, AxisKind.XZ_Back, new Vector3d(dataExtentsSettings.CentreX, dataExtentsSettings.YMax, dataExtentsSettings.CentreZ), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axes.Add(axis3d6);
			Axis3d axis3d7 = new Axis3d(this, AxisKind.YZ_Left, new Vector3d(dataExtentsSettings.XMin, dataExtentsSettings.CentreY, dataExtentsSettings.CentreZ), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axes.Add(axis3d7);
			Axis3d axis3d8 = new Axis3d(this, AxisKind.YZ_Middle, new Vector3d(dataExtentsSettings.CentreX, dataExtentsSettings.CentreY, dataExtentsSettings.CentreZ), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axis3d8.Enabled = true;
			axes.Add(axis3d8);
			Axis3d axis3d9 = new Axis3d(this, AxisKind.YZ_Right, new Vector3d(dataExtentsSettings.XMax, dataExtentsSettings.CentreY, dataExtentsSettings.CentreZ), dataExtentsSettings.XMin, dataExtentsSettings.XMax, dataExtentsSettings.YMin, dataExtentsSettings.YMax, dataExtentsSettings.ZMin, dataExtentsSettings.ZMax);
			axes.Add(axis3d9);
		}

		private void ReleaseResources()
		{
		}

		public double XGridSpacing
		{
			get
			{
				return xGridSpacing;
			}
			// Zero or negative values are ignored. An accepted value recomputes the ticks of all
			// nine grids, though each grid still uses auto spacing while XGridAutoSpacing is true.
			set
			{
				if (value <= 0.0)
				{
					return;
				}
				xGridSpacing = value;
				UpdateAxes();
			}
		}

		public double YGridSpacing
		{
			get
			{
				return yGridSpacing;
			}
			// Same rule as XGridSpacing: non-positive values are dropped, and an accepted value
			// recomputes every grid.
			set
			{
				if (value <= 0.0)
				{
					return;
				}
				yGridSpacing = value;
				UpdateAxes();
			}
		}

		public double ZGridSpacing
		{
			get
			{
				return zGridSpacing;
			}
			// Same rule as XGridSpacing, applied to the z spacing.
			set
			{
				if (value <= 0.0)
				{
					return;
				}
				zGridSpacing = value;
				UpdateAxes();
			}
		}

		public bool Visible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return visible;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				visible = value;
			}
		}

		public Color FontColor
		{
			get
			{
				return fontColor;
			}
			set
			{
				fontColor = value;
			}
		}

		public Color LineColor
		{
			get
			{
				return lineColor;
			}
			set
			{
				lineColor = value;
			}
		}

		public bool XYBottom
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xyBottom;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xyBottom = value;
			}
		}

		public bool XYMiddle
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xyMiddle;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xyMiddle = value;
			}
		}

		public bool XYTop
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xyTop;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xyTop = value;
			}
		}

		public bool XZFront
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xzFront;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xzFront = value;
			}
		}

		public bool XZMiddle
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xzMiddle;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xzMiddle = value;
			}
		}

		public bool XZBack
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xzBack;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xzBack = value;
			}
		}

		public bool YZLeft
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return yzLeft;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				yzLeft = value;
			}
		}

		public bool YZMiddle
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return yzMiddle;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				yzMiddle = value;
			}
		}

		public bool YZRight
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return yzRight;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				yzRight = value;
			}
		}

		public bool XLabelsVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xLabelsVisible;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xLabelsVisible = value;
			}
		}

		public bool YLabelsVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return yLabelsVisible;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				yLabelsVisible = value;
			}
		}

		public bool ZLabelsVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return zLabelsVisible;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				zLabelsVisible = value;
			}
		}

		/// <summary>
		/// Changing this does not recompute ticks; the new value takes effect the next time a
		/// spacing setter runs UpdateAxes.
		/// </summary>
		public bool XGridAutoSpacing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.xGridAutoSpacing;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.xGridAutoSpacing = value;
			}
		}

		public bool YGridAutoSpacing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return yGridAutoSpacing;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				yGridAutoSpacing = value;
			}
		}

		public bool ZGridAutoSpacing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return zGridAutoSpacing;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				zGridAutoSpacing = value;
			}
		}

		/// <summary>
		/// Read on every Axis3d.Draw, so a change shows on the next draw without recomputing ticks.
		/// </summary>
		public bool XLabelAutoDP
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return xLabelAutoDP;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				xLabelAutoDP = value;
			}
		}

		public bool YLabelAutoDP
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return yLabelAutoDP;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				yLabelAutoDP = value;
			}
		}

		public bool ZLabelAutoDP
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.zLabelAutoDP;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.zLabelAutoDP = value;
			}
		}

		/// <summary>
		/// Not range-checked; the value becomes the digit count in the "F" format string used for
		/// labels.
		/// </summary>
		public short XLabelDP
		{
			get
			{
				return xLabelDP;
			}
			set
			{
				xLabelDP = value;
			}
		}

		public short YLabelDP
		{
			get
			{
				return yLabelDP;
			}
			set
			{
				yLabelDP = value;
			}
		}

		public short ZLabelDP
		{
			get
			{
				return zLabelDP;
			}
			set
			{
				zLabelDP = value;
			}
		}

		/// <summary>
		/// Passed to DrawText for every label, and the setter stores the reference exactly as
		/// given.
		/// </summary>
		public Font AxesFont
		{
			get
			{
				return axesFont;
			}
			set
			{
				axesFont = value;
			}
		}

		/// <summary>
		/// List indexing throws ArgumentOutOfRangeException for any kind whose value falls outside
		/// the list's 0 to 8 range.
		/// </summary>
		public Axis3d GetAxis(AxisKind axisType)
		{
			return axes[(int)axisType];
		}

		/// <summary>
		/// Draws the grid of each enabled axis while the axes are visible.
		/// </summary>
		internal void Draw(Graph graph)
		{
			if (!visible)
			{
				return;
			}
			// Disabled grids are skipped but still receive tick updates from UpdateAxes, so
			// enabling one later needs no recompute.
			foreach (Axis3d axis in axes)
			{
				if (axis.Enabled)
				{
					axis.Draw(graph);
				}
			}
		}

		/// <summary>
		/// Runs ComputeTicks on every grid in list order; the count check before the do-while stops
		/// it touching an empty list.
		/// </summary>
		private void UpdateAxes()
		{
			int index = 0;
			if (0 < axes.Count)
			{
				do
				{
					axes[index].ComputeTicks();
					index++;
				}
				while (index < axes.Count);
			}
		}

		/// <summary>
		/// Called with true by Dispose(); with false it does nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
