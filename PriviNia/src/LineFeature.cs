/*
 * Describes one straight segment between two 3D endpoints, with line color, width and style, and
 * draws it by placing itself in a temporary one-item LineFeatureSet. Its bounding box and LOD
 * position come from the endpoints, and it reports a LOD size of zero. Explicit disposal clears
 * Tag before the base class finishes disposal.
 */
using System;
using System.Drawing;

namespace PriviNia
{
	public class LineFeature : ComplexFeature
	{
		private LineStyleEnum _LineStyle;
		private double _X1;
		private double _Y1;
		private double _Z1;
		private double _X2;
		private double _Y2;
		private double _Z2;
		private Color _LineColor;
		private float _LineSize;
		private bool _FixedSize;
		private float _LineStyleScale;

		public LineFeature(double x1, double y1, double z1, double x2, double y2, double z2, Color lineColor, float lineSize, bool fixedSize, LineStyleEnum lineStyle, float lineStyleScale)
		: base()
		{
			// If any setup step throws, the base part is disposed before the exception is
			// rethrown.
			try
			{
				this._X1 = x1;
				this._Y1 = y1;
				this._Z1 = z1;
				this._X2 = x2;
				this._Y2 = y2;
				this._Z2 = z2;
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
		/// The set draws this one line in full, with clip, LOD and preview off. It takes
		/// visibility, deletion, world transform and blending from this feature.
		/// </summary>
		public override void Draw(bool presentation, Graph graph)
		{
			// configure a feature set
			LineFeatureSet featureSet = new LineFeatureSet();
			featureSet.Items.Add(this);
			featureSet.Clip = false;
			featureSet.LOD = false;
			featureSet.Preview = false;
			featureSet.Visible = base.visible;
			featureSet.Deleted = base.deleted;
			featureSet.Transform = base.worldTransform;
			featureSet.BlendSettings = base.blending;

			// draw feature set
			featureSet.Draw(presentation, graph);
		}

		/// <summary>
		/// Endpoints may come in either order because min and max are taken per axis: (4,0,1) to
		/// (1,3,1) gives x 1..4, y 0..3 and z 1..1.
		/// </summary>
		public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
		{
			xMin = Math.Min(this._X1, this._X2);
			yMin = Math.Min(this._Y1, this._Y2);
			zMin = Math.Min(this._Z1, this._Z2);

			xMax = Math.Max(this._X1, this._X2);
			yMax = Math.Max(this._Y1, this._Y2);
			zMax = Math.Max(this._Z1, this._Z2);
		}

		/// <summary>
		/// The LOD point is the midpoint, so (0,0,0) to (4,2,6) gives (2,1,3). The color is the
		/// line color as ARGB.
		/// </summary>
		public override void GetLodXYZColor(out double x, out double y, out double z, out int color)
		{
			x = (this._X2 + this._X1) * 0.5;
			y = (this._Y2 + this._Y1) * 0.5;
			z = (this._Z2 + this._Z1) * 0.5;

			color = this._LineColor.ToArgb();
		}

		/// <summary>
		/// Both sizes are zero whatever the length of the line.
		/// </summary>
		public override void GetLodXYSize(out float xSize, out float ySize)
		{
			xSize = 0.0f;
			ySize = 0.0f;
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
		public double X1
		{
			get
			{
				return this._X1;
			}
			set
			{
				this._X1 = value;
			}
		}
		public double Y1
		{
			get
			{
				return this._Y1;
			}
			set
			{
				this._Y1 = value;
			}
		}
		public double Z1
		{
			get
			{
				return this._Z1;
			}
			set
			{
				this._Z1 = value;
			}
		}
		public double X2
		{
			get
			{
				return this._X2;
			}
			set
			{
				this._X2 = value;
			}
		}
		public double Y2
		{
			get
			{
				return this._Y2;
			}
			set
			{
				this._Y2 = value;
			}
		}
		public double Z2
		{
			get
			{
				return this._Z2;
			}
			set
			{
				this._Z2 = value;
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
			// Tag is cleared only on explicit disposal. The finally block makes base disposal run
			// even if that step throws.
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
