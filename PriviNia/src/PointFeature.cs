/*
 * Describes a single colored point of a given size and draws it by placing itself in a temporary
 * one-item PointFeatureSet. Its bounding box collapses to the point itself, and it reports a LOD
 * size of zero.
 */
using System.Drawing;

namespace PriviNia
{
	public class PointFeature : Feature
	{
		private double _X;
		private double _Y;
		private double _Z;
		private Color _PointColor;
		private float _PointSize;

		public PointFeature(double x, double y, double z, Color color, float pointSize)
		: base()
		{
			// If any setup step throws, the base part is disposed before the exception is
			// rethrown.
			try
			{
				this._X = x;
				this._Y = y;
				this._Z = z;
				this._PointColor = color;
				this._PointSize = pointSize;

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
		/// Only visibility and deletion are copied to the set. Clip, LOD and preview are switched
		/// off so the point is drawn directly.
		/// </summary>
		public override void Draw(bool presentation, Graph graph)
		{
			// configure a feature set
			PointFeatureSet featureSet = new PointFeatureSet();
			featureSet.Items.Add(this);
			featureSet.Clip = false;
			featureSet.LOD = false;
			featureSet.Preview = false;
			featureSet.Visible = base.visible;
			featureSet.Deleted = base.deleted;

			// draw feature set
			featureSet.Draw(presentation, graph);
		}

		/// <summary>
		/// Min and max are equal on every axis, which gives a zero-volume box at the point.
		/// </summary>
		public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
		{
			xMin = this._X;
			yMin = this._Y;
			zMin = this._Z;

			xMax = this._X;
			yMax = this._Y;
			zMax = this._Z;
		}

		/// <summary>
		/// The LOD position is the point itself, and the color is PointColor as ARGB.
		/// </summary>
		public override void GetLodXYZColor(out double x, out double y, out double z, out int color)
		{
			x = this._X;
			y = this._Y;
			z = this._Z;

			color = this._PointColor.ToArgb();
		}

		public override void GetLodXYSize(out float xSize, out float ySize)
		{
			xSize = 0.0f;
			ySize = 0.0f;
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
		public Color PointColor
		{
			get
			{
				return this._PointColor;
			}
			set
			{
				this._PointColor = value;
			}
		}
		public float PointSize
		{
			get
			{
				return this._PointSize;
			}
			set
			{
				this._PointSize = value;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Tag is cleared only on explicit disposal, and base disposal runs in the finally
			// block either way.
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
