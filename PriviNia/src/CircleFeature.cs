/*
 * Describes one circle by its center, radius and line styling, and draws it by wrapping itself in
 * a temporary one-item CircleFeatureSet that does the rendering. The bounding box and
 * level-of-detail queries come from the center and radius alone, which fits a flat circle lying at
 * constant Z. Explicit disposal clears Tag, and disposal always finishes in the base class.
 */
using System.Drawing;

namespace PriviNia
{
	public class CircleFeature : ComplexFeature
	{
		private LineStyleEnum _LineStyle;
		private double _X;
		private double _Y;
		private double _Z;
		private float _Radius;
		private Color _LineColor;
		private float _LineSize;
		private bool _FixedSize;
		private float _LineStyleScale;

		public CircleFeature(double x, double y, double z, float radius, Color lineColor, float lineSize, bool fixedSize, LineStyleEnum lineStyle, float lineStyleScale)
		: base()
		{
			// If any setup step throws, the base part is disposed before the exception is
			// rethrown.
			try
			{
				this._X = x;
				this._Y = y;
				this._Z = z;
				this._Radius = radius;
				this._LineColor = lineColor;
				this._LineSize = lineSize;
				this._FixedSize = fixedSize;
				this._LineStyle = lineStyle;
				this._LineStyleScale = lineStyleScale;

				this.Visible = true;
				this.Deleted = false;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void Dispose_()
		{
			this.Tag = null;
		}

		/// <summary>
		/// Clip, LOD and preview are switched off so the single circle is drawn in full.
		/// Visibility, deletion, transform and blending are copied from this feature, so the set's
		/// own Draw returns early if the circle is hidden or deleted.
		/// </summary>
		public override void Draw(bool presentation, Graph graph)
		{
			// configure a feature set
			CircleFeatureSet featureSet = new CircleFeatureSet();
			featureSet.Items.Add(this);
			featureSet.Clip = false;
			featureSet.LOD = false;
			featureSet.Preview = false;
			featureSet.Visible = base.visible;
			featureSet.Deleted = base.deleted;
			featureSet.Transform = base.Transform;
			featureSet.BlendSettings = base.BlendSettings;

			// draw feature set
			try
			{
				featureSet.Draw(presentation, graph);
			}
			finally
			{
				// detach this circle so disposing the set frees only its own tables
				featureSet.Items.Clear();
				featureSet.Dispose();
			}
		}

		/// <summary>
		/// The box is the square around the circle at its Z and is flat in Z: for X=5, Y=1, R=2 it
		/// spans x 3..7 and y -1..3, with zMin equal to zMax.
		/// </summary>
		public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
		{
			xMin = this._X - this._Radius;
			yMin = this._Y - this._Radius;
			zMin = this._Z;

			xMax = this._X + this._Radius;
			yMax = this._Y + this._Radius;
			zMax = this._Z;
		}

		public override void GetLodXYZColor(out double x, out double y, out double z, out int color)
		{
			x = this._X;
			y = this._Y;
			z = this._Z;

			color = this._LineColor.ToArgb();
		}

		/// <summary>
		/// Both sizes are the diameter, so a radius of 2 reports 4 by 4.
		/// </summary>
		public override void GetLodXYSize(out float xSize, out float ySize)
		{
			xSize = this._Radius * 2;
			ySize = this._Radius * 2;
		}

		public LineStyleEnum LineStyle
		{
			get
			{
				return this._LineStyle;
			}
			set
			{
				this._LineStyle = value;
			}
		}
		public double X
		{
			get
			{
				return this._X;
			}
			set
			{
				this._X = value;
			}
		}
		public double Y
		{
			get
			{
				return this._Y;
			}
			set
			{
				this._Y = value;
			}
		}
		public double Z
		{
			get
			{
				return this._Z;
			}
			set
			{
				this._Z = value;
			}
		}
		public float Radius
		{
			get
			{
				return this._Radius;
			}
			// The setter stores any value without a range check.
			set
			{
				this._Radius = value;
			}
		}
		public Color LineColor
		{
			get
			{
				return this._LineColor;
			}
			set
			{
				this._LineColor = value;
			}
		}
		public float LineSize
		{
			get
			{
				return this._LineSize;
			}
			set
			{
				this._LineSize = value;
			}
		}
		public bool FixedSize
		{
			get
			{
				return this._FixedSize;
			}
			set
			{
				this._FixedSize = value;
			}
		}
		public float LineStyleScale
		{
			get
			{
				return this._LineStyleScale;
			}
			set
			{
				this._LineStyleScale = value;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The finalizer path skips Dispose_ and goes straight to the base. On explicit
			// disposal the finally block makes the base run even if Dispose_ throws.
			if(disposing)
			{
				try
				{
					this.Dispose_();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
