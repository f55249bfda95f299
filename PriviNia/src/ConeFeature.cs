/*
 * Describes a cone standing on a circular base at constant Z, rising along +Z, with one color, an
 * optional base disk and a texture. Drawing builds a throwaway ConeFeatureSet that carries this
 * cone's texture and scale and breaks the cone into triangles. Radius and height accept only
 * positive values, so a non-positive value keeps the previous one, or zero if it was given to the
 * constructor.
 */
using System.Drawing;

namespace PriviNia
{
	public class ConeFeature : ComplexFeature
	{
		private double _XCenterBase;
		private double _YCenterBase;
		private double _ZCenterBase;
		private float _Radius;
		private float _ZHeight;
		private Color _Color; 
		private bool _DrawBase;
		private Texture _Texture;
		private float _TextureScale;
    
		public ConeFeature(double xCenterBase, double yCenterBase, double zCenterBase, float radius, float zHeight, Color color, bool drawBase, Texture texture, float textureScale)
		:base()
		{
			try
			{
				this._XCenterBase = xCenterBase;
				this._YCenterBase = yCenterBase;
				this._ZCenterBase = zCenterBase;
				// A non-positive radius or height is ignored, leaving that field at its default of
				// zero.
				if (radius > 0)
					this._Radius = radius;
				if (zHeight > 0)
					this._ZHeight = zHeight;
				this._Color = color;
 
				this.Visible = true;
				this.Deleted = false;

				this._DrawBase = drawBase;

				this._Texture = texture;
				this._TextureScale = textureScale;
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
		/// Clip, LOD and preview are disabled so the one cone is triangulated in full. Visibility,
		/// deletion, transform and blending are taken from this feature.
		/// </summary>
		public override void Draw(bool presentation, Graph graph)
		{
			// configure a feature set
			ConeFeatureSet featureSet = new ConeFeatureSet(this._Texture, this._TextureScale);
			featureSet.Items.Add(this);
			featureSet.Clip = false;
			featureSet.LOD = false;
			featureSet.Preview = false;
			featureSet.Visible = base.visible;
			featureSet.Deleted = base.deleted;
			featureSet.Transform = base.Transform;
			featureSet.BlendSettings = base.BlendSettings;

			featureSet.Tx = this._Texture;
			featureSet.TextureScale = this._TextureScale;
			
			// draw feature set
			featureSet.Draw(presentation, graph);
		}

		/// <summary>
		/// The box covers the square around the base and runs from the base up to the apex. For a
		/// base at (0,0,1) with R=2 and height 3, x and y span -2..2 and z spans 1..4.
		/// </summary>
		public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
		{
			xMin = this._XCenterBase - this._Radius;
			xMax = this._Radius + this._XCenterBase;

			yMin = this._YCenterBase - this._Radius;
			yMax = this._Radius + this._YCenterBase;

			zMin = this._ZCenterBase;
			zMax = this._ZHeight + this._ZCenterBase;
		}
		
		public override void GetLodXYZColor(out double x, out double y, out double z, out int color)
		{
			x = this._XCenterBase;
			y = this._YCenterBase;
			z = this._ZCenterBase;

			color = this._Color.ToArgb();
		}

		/// <summary>
		/// Width is the base diameter and height is the Z height.
		/// </summary>
		public override void GetLodXYSize(out float xSize, out float ySize)
		{
			xSize = 2 * this._Radius;
			ySize = this._ZHeight;
		}

		public double XCenterBase
		{
			get
			{
				return this._XCenterBase;
			}
			set
			{
				this._XCenterBase = value;
			}
		}
		public double YCenterBase
		{
			get
			{
				return this._YCenterBase;
			}
			set
			{
				this._YCenterBase = value;
			}
		}
		public double ZCenterBase
		{
			get
			{
				return this._ZCenterBase;
			}
			set
			{
				this._ZCenterBase = value;
			}
		}
		public float Radius
		{
			get
			{
				return this._Radius;
			}
			set
			{
				// A non-positive value is dropped and the current radius is kept.
				if (value > 0)
					this._Radius = value;
			}
		}
		public float ZHeight
		{
			get
			{
				return this._ZHeight;
			}
			set
			{
				// Same rule as Radius: a non-positive height is ignored.
				if (value > 0)
					this._ZHeight = value;
			}
		}
		public Color Color
		{
			get
			{
				return this._Color;
			}
			set
			{
				this._Color = value;
			}
		}
		public bool DrawBase
		{
			get
			{
				return this._DrawBase;
			}
			set
			{
				this._DrawBase = value;
			}
		}
		public Texture Tx
		{
			get
			{
				return this._Texture;
			}
			set
			{
				this._Texture = value;
			}
		}
		public float TextureScale
		{
			get
			{
				return this._TextureScale;
			}
			set
			{
				this._TextureScale = value;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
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
