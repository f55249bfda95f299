using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace PriviNia
{
	/// <summary>
	/// Elliptical arc centred at (X, Y, Z), drawn by wrapping itself in a one-item ArcFeatureSet.
	/// </summary>
	public class ArcFeature : ComplexFeature
	{
		LineStyleEnum lineStyle;

		private double m_X;
		private double m_Y;
		private double m_Z;
		private float m_primaryAxis;
		private float m_secondaryAxis;
		private float m_startAngleDeg;
		private float m_sweepAngleDeg;
		private float m_rotationDeg;
		private System.Drawing.Color m_lineColor;
		private float m_lineSize;
		private bool m_fixedSize;
		private float m_lineStyleScale;

		///
		/// <summary>
		/// <para>Initialises a new instance of the ArcFeature class</para>
		/// </summary>
		/// <param name="x">The X co-ordinate of the feature</param>
		/// <param name="y">The Y co-ordinate of the feature</param>
		/// <param name="z">The Z co-ordinate of the feature</param>
		/// <param name="primaryAxis">The primary axis of the arc</param>
		/// <param name="secondaryAxis">The secondary axis of the arc</param>
		/// <param name="startAngleDeg">The start angle of the arc</param>
		/// <param name="sweepAngleDeg">The sweep angle of the arc</param>
		/// <param name="rotationDeg">The rotation of the arc</param>
		/// <param name="lineColor">The color of the lines used to draw the arc</param>
		/// <param name="lineSize">The size of the lines used to draw the arc</param>
		/// <param name="fixedSize">Whether the lines used to draw the arc should be automatically scaled with the graph or not</param>
		public ArcFeature(double x, double y, double z, float primaryAxis, float secondaryAxis, float startAngleDeg, float sweepAngleDeg, float rotationDeg, System.Drawing.Color lineColor, float lineSize, bool fixedSize, LineStyleEnum lineStyle, float lineStyleScale)
		{
			// If any assignment throws, the finally block disposes the base object so no
			// half-built feature is left holding resources.
			bool ok = false;
			try
			{
				this.m_X = x;
				this.m_Y = y;
				this.m_Z = z;
				this.m_primaryAxis = primaryAxis;
				this.m_secondaryAxis = secondaryAxis;
				this.m_startAngleDeg = startAngleDeg;
				this.m_sweepAngleDeg = sweepAngleDeg;
				this.m_rotationDeg = rotationDeg;
				this.m_lineColor = lineColor;
				this.m_lineSize = lineSize;
				this.m_fixedSize = fixedSize;
				this.lineStyle = lineStyle;
				this.m_lineStyleScale = lineStyleScale;
				this.Visible = true;
				this.Deleted = false;
				ok = true;
			}
			finally
			{
				if (!ok) base.Dispose(true);
			}
		}

		private void dispose()
		{
			Tag = null;
		}

		public override void Draw(bool presentation, Graph graph)
		{
			// The single-item set turns off clipping, level of detail and preview so this arc is
			// drawn in full, and copies this feature's visibility, deletion flag, transform and
			// blending.
			ArcFeatureSet featureSet = new ArcFeatureSet();
			featureSet.Items.Add(this);
			featureSet.Clip = false;
			featureSet.LOD = false;
			featureSet.Preview = false;
			featureSet.Visible = this.visible;
			featureSet.Deleted = this.deleted;
			featureSet.Transform = this.Transform;
			featureSet.BlendSettings = this.BlendSettings;
			featureSet.Draw(presentation, graph);
		}

		/// <summary>
		/// The bounds are a square of side PrimaryAxis in X and Y around the centre, with zero
		/// depth in Z. SecondaryAxis and rotation play no part, so an arc with PrimaryAxis 10 at
		/// (0, 0, 5) reports -5..5 in X and Y and 5..5 in Z.
		/// </summary>
		public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
		{
			float halfPrimaryAxis = this.m_primaryAxis * 0.5f;
			xMin = this.m_X - halfPrimaryAxis;
			yMin = this.m_Y - halfPrimaryAxis;
			zMin = this.m_Z;
			xMax = this.m_X + halfPrimaryAxis;
			yMax = this.m_Y + halfPrimaryAxis;
			zMax = this.m_Z;
		}

		/// <summary>
		/// The level-of-detail point is the arc centre, coloured with the line colour packed as
		/// ARGB.
		/// </summary>
		public override void GetLodXYZColor(out double x, out double y, out double z, out Int32 color)
		{
			x = this.m_X;
			y = this.m_Y;
			z = this.m_Z;
			color = this.m_lineColor.ToArgb();
		}

		/// <summary>
		/// The level-of-detail footprint is the full axes, not the half-axes used for the bounds.
		/// </summary>
		public override void GetLodXYSize(out float xSize, out float ySize)
		{
			xSize = this.m_primaryAxis;
			ySize = this.m_secondaryAxis;
		}

		public LineStyleEnum LineStyle
		{
			get { return this.lineStyle; }
			set { this.lineStyle = value; }
		}

		public double X
		{
			get { return this.m_X; }
			set { this.m_X = value; }
		}

		public double Y
		{
			get { return this.m_Y; }
			set { this.m_Y = value; }
		}

		public double Z
		{
			get { return this.m_Z; }
			set { this.m_Z = value; }
		}

		public float PrimaryAxis
		{
			get { return this.m_primaryAxis; }
			set { this.m_primaryAxis = value; }
		}

		public float SecondaryAxis
		{
			get { return this.m_secondaryAxis; }
			set { this.m_secondaryAxis = value; }
		}

		public float StartAngleDeg
		{
			get { return this.m_startAngleDeg; }
			set { this.m_startAngleDeg = value; }
		}

		public float SweepAngleDeg
		{
			get { return this.m_sweepAngleDeg; }
			set { this.m_sweepAngleDeg = value; }
		}

		public float RotationDeg
		{
			get { return this.m_rotationDeg; }
			set { this.m_rotationDeg = value; }
		}

		public System.Drawing.Color LineColor
		{
			get { return this.m_lineColor; }
			set { this.m_lineColor = value; }
		}

		public float LineSize
		{
			get { return this.m_lineSize; }
			set { this.m_lineSize = value; }
		}

		public bool FixedSize
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this.m_fixedSize; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { this.m_fixedSize = value; }
		}

		public float LineStyleScale
		{
			get { return this.m_lineStyleScale; }
			set { this.m_lineStyleScale = value; }
		}

		/// <summary>
		/// With disposing true, Tag is cleared and the finally block still runs base.Dispose(true)
		/// despite the early return. Only the finalizer path reaches base.Dispose(false).
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				// Dispose all managed resources.
				try
				{
					dispose();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}

			base.Dispose(false);
		}

	}
}
