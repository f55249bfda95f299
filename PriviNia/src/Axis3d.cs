/*
 * One grid plane of the 3D axes. It keeps the data extents and an origin, works out where the grid
 * lines start and end along x, y and z, and draws the lines and labels for its plane. ComputeTicks
 * runs at construction and again when the parent's spacing changes. It stores the start, end and
 * spacing fields that Draw later reads. Draw picks the plane's two axes from the kind and calls
 * DrawLines once for each, taking label visibility and decimal places from the parent.
 */
using System;
using System.Drawing.Drawing2D;
using System.Numerics;
using System.Runtime.InteropServices;
using Direct3D;

namespace PriviNia
{
	public partial class Axis3d : IDisposable
	{
		private bool enabled;

		private Axes3d parent;

		private AxisKind kind;

		private double xSpacing;

		private double ySpacing;

		private double zSpacing;

		/// <summary>
		/// The point the plane passes through. Its coordinate on the third axis fixes the plane's
		/// position, and its other coordinates seed the tick search.
		/// </summary>
		private Vector3d origin;

		private double xMin;

		private double xMax;

		private double yMin;

		private double yMax;

		private double zMin;

		private double zMax;

		/// <summary>
		/// Tick range for each axis: start ends at or below the minimum and end at or above the
		/// maximum, both stepped in whole spacings from the origin's snapped value.
		/// </summary>
		private double xStart;

		private double xEnd;

		private double yStart;

		private double yEnd;

		private double zStart;

		private double zEnd;

		internal Axis3d(Axes3d axes, AxisKind axisKind, Vector3d axisOrigin, double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
		{
			enabled = false;
			parent = axes;
			kind = axisKind;
			origin = axisOrigin;
			xMin = minX;
			xMax = maxX;
			yMin = minY;
			yMax = maxY;
			zMin = minZ;
			zMax = maxZ;
			// Rejects zero or negative spans, so ComputeAutoSpacing always receives a positive
			// range.
			if (minX >= maxX || minY >= maxY || minZ >= maxZ)
			{
				throw new ArgumentException("Invalid min/max values.");
			}
			xSpacing = 1.0;
			ySpacing = 1.0;
			zSpacing = 1.0;
			xStart = 0.0;
			xEnd = 0.0;
			yStart = 0.0;
			yEnd = 0.0;
			zStart = 0.0;
			zEnd = 0.0;
			// Reads the parent's spacing settings, so the parent must have them set before this
			// constructor runs.
			ComputeTicks();
		}

		private void ReleaseResources()
		{
		}

		public bool Enabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return enabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				enabled = value;
			}
		}

		/// <summary>
		/// Example: with xMin 0, xMax 47, origin x 23.5 and auto spacing, the range 47 gives
		/// spacing 10. IEEERemainder(23.5, 10) is 3.5, so the snapped value is 20. xStart then
		/// steps down to 0 and xEnd up to 50.
		/// </summary>
		internal void ComputeTicks()
		{
			Axes3d axes3d = parent;
			double xgridSpacing = axes3d.XGridSpacing;
			xSpacing = xgridSpacing;
			double ygridSpacing = axes3d.YGridSpacing;
			ySpacing = ygridSpacing;
			double zgridSpacing = axes3d.ZGridSpacing;
			zSpacing = zgridSpacing;
			// A non-positive parent spacing also falls back to auto spacing, so the step loops
			// below never move by zero.
			if (axes3d.XGridAutoSpacing || xgridSpacing <= 0.0)
			{
				xSpacing = (double)ComputeAutoSpacing(xMax - xMin, 0);
			}
			if (axes3d.YGridAutoSpacing || ygridSpacing <= 0.0)
			{
				ySpacing = (double)ComputeAutoSpacing(yMax - yMin, 0);
			}
			if (axes3d.ZGridAutoSpacing || zgridSpacing <= 0.0)
			{
				zSpacing = (double)ComputeAutoSpacing(zMax - zMin, 0);
			}
			double originX = origin.X;
			// Subtracting the IEEE remainder snaps the origin to the nearest multiple of the
			// spacing, which can lie above or below it; the float cast rounds the result to single
			// precision.
			double startX = (double)((float)(originX - Math.IEEERemainder(originX, xSpacing)));
			xStart = startX;
			xEnd = startX;
			double originY = origin.Y;
			double startY = (double)((float)(originY - Math.IEEERemainder(originY, ySpacing)));
			yStart = startY;
			yEnd = startY;
			double originZ = origin.Z;
			double startZ = (double)((float)(originZ - Math.IEEERemainder(originZ, zSpacing)));
			zStart = startZ;
			double initialZEnd = startZ;
			zEnd = initialZEnd;
			// Each loop moves outward one spacing at a time from the snapped value until it
			// reaches or passes the extent.
			if (xStart > xMin)
			{
				do
				{
					xStart -= xSpacing;
				}
				while (xStart > xMin);
			}
			if (xEnd < xMax)
			{
				do
				{
					xEnd += xSpacing;
				}
				while (xEnd < xMax);
			}
			if (yStart > yMin)
			{
				do
				{
					yStart -= ySpacing;
				}
				while (yStart > yMin);
			}
			if (yEnd < yMax)
			{
				do
				{
					yEnd += ySpacing;
				}
				while (yEnd < yMax);
			}
			if (zStart > zMin)
			{
				do
				{
					zStart -= zSpacing;
				}
				while (zStart > zMin);
			}
			if (initialZEnd < zMax)
			{
				do
				{
					zEnd += zSpacing;
				}
				while (zEnd < zMax);
			}
		}

		/// <summary>
		/// Draws the grid in the axis's plane through the origin: for each of the plane's two axes,
		/// lines from start to end every spacing, across the other axis's whole span, in the
		/// parent's line colour. Labels sit on the lower edges, where the other axis starts.
		/// </summary>
		internal unsafe void Draw(Graph graph)
		{
			Direct3DDevice device = Direct3DDevice.FromPointer((IntPtr)graph.GraphControl.Device);
			// XY planes use axes 0 and 1, XZ planes 0 and 2, YZ planes 1 and 2.
			int first = kind < AxisKind.YZ_Left ? 0 : 1;
			int second = kind < AxisKind.XZ_Front ? 1 : 2;
			double[] start = { xStart, yStart, zStart };
			double[] end = { xEnd, yEnd, zEnd };
			double[] spacing = { xSpacing, ySpacing, zSpacing };
			bool[] labels = { parent.XLabelsVisible, parent.YLabelsVisible, parent.ZLabelsVisible };
			// With auto places, a spacing of 0.5 gives 2, so labels are formatted with "F2", for
			// example 1.50.
			short[] places = { parent.XLabelAutoDP ? GetDecimalPlaces(xSpacing) : parent.XLabelDP, parent.YLabelAutoDP ? GetDecimalPlaces(ySpacing) : parent.YLabelDP, parent.ZLabelAutoDP ? GetDecimalPlaces(zSpacing) : parent.ZLabelDP };
			// The first call draws and labels lines stepped along the first axis, and the second
			// does the same for the second axis, so together they form a full mesh in the plane.
			DrawLines(device, graph.GraphControl.DataExtentsSettings, first, second, start, end, spacing[first], labels[first], places[first]);
			DrawLines(device, graph.GraphControl.DataExtentsSettings, second, first, start, end, spacing[second], labels[second], places[second]);
		}

		/// <summary>
		/// One line at each step of the stepped axis, running the other axis from start to end.
		/// </summary>
		private void DrawLines(Direct3DDevice device, DataExtents extents, int stepped, int other, double[] start, double[] end, double spacing, bool labels, short places)
		{
			// The third coordinate, outside both stepped and other, keeps the origin's value,
			// which holds every line in this plane.
			double[] point = { origin.X, origin.Y, origin.Z };
			// Rounding absorbs float drift from the tick loops. Start 0, end 50 and spacing 10
			// give 5, which draws 6 lines at 0, 10, … 50.
			int count = (int)Math.Round((end[stepped] - start[stepped]) / spacing);
			for (int step = 0; step <= count; step++)
			{
				point[stepped] = start[stepped] + step * spacing;
				point[other] = end[other];
				Vector3 far = extents.Local(point[0], point[1], point[2]);
				// The near end, at the other axis's start, is also where the label is drawn.
				point[other] = start[other];
				Vector3 near = extents.Local(point[0], point[1], point[2]);
				device.DrawLine(near, far, parent.LineColor, 1f, DashStyle.Solid, 1f);
				if (labels)
				{
					device.DrawText(near, point[stepped].ToString("F" + places), parent.AxesFont, parent.FontColor);
				}
			}
		}

		/// <summary>
		/// The power of ten at or below range, divided by 10^n: 47 gives 10. A range of zero or
		/// less gives 1.
		/// </summary>
		internal float ComputeAutoSpacing(double range, int n)
		{
			return range <= 0.0 ? 1f : (float)Math.Pow(10.0, Math.Floor(Math.Log10(range)) - n);
		}

		/// <summary>
		/// Draw passes a spacing here: 0.005 gives 4, 0.05 gives 3, 0.5 gives 2, 5 gives 1, and 10
		/// or more gives 0.
		/// </summary>
		private short GetDecimalPlaces(double range)
		{
			if (range < 0.01)
			{
				return 4;
			}
			if (range < 0.1)
			{
				return 3;
			}
			if (range < 1.0)
			{
				return 2;
			}
			if (range < 10.0)
			{
				return 1;
			}
			return 0;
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
