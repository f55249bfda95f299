using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace PriviNia
{
	/// <summary>
	/// An axis-aligned box centred at (XCenter, YCenter, ZCenter), drawn through a one-item
	/// BlockFeatureSet.
	/// </summary>
	public class BlockFeature : ComplexFeature
	{
		private double m_xCenter;
		private double m_yCenter;
		private double m_zCenter;
		private float m_xSize;
		private float m_ySize;
		private float m_zSize;
		private System.Drawing.Color m_color;
		private Texture m_texture;
		private float m_textureScale;

		///
		/// <summary>
		/// <para>Initialises a new instance of the BlockFeature class</para>
		/// </summary>
		/// <param name="xCenter">The X co-ordinate of the feature</param>
		/// <param name="yCenter">The Y co-ordinate of the feature</param>
		/// <param name="zCenter">The Z co-ordinate of the feature</param>
		/// <param name="xSize">The width along the X axis of the feature</param>
		/// <param name="ySize">The width along the Y axis of the feature</param>
		/// <param name="zSize">The width along the Z axis of the feature</param>
		/// <param name="color">The color of the feature</param>
		/// <param name="texture">A Texture object which composes the feature</param>
		/// <param name="textureScale">The scale of the texture</param>
		public BlockFeature(double xCenter, double yCenter, double zCenter, float xSize, float ySize, float zSize, System.Drawing.Color color, Texture texture, float textureScale)
		{
			bool ok = false;
			try
			{
				this.m_xCenter = xCenter;
				this.m_yCenter = yCenter;
				this.m_zCenter = zCenter;
				// A size that is zero, negative or NaN is ignored, and that axis keeps its default
				// of zero.
				if (xSize > 0) this.m_xSize = xSize;
				if (ySize > 0) this.m_ySize = ySize;
				if (zSize > 0) this.m_zSize = zSize;
				this.m_color = color;
				this.m_texture = texture;
				this.m_textureScale = textureScale;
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
			// The texture and scale go to the set's constructor and are assigned again through its
			// properties before drawing.
			BlockFeatureSet featureSet = new BlockFeatureSet(this.m_texture, this.m_textureScale);
			featureSet.Items.Add(this);
			// Clipping, level of detail and preview are off so this single block is always drawn
			// in full.
			featureSet.Clip = false;
			featureSet.LOD = false;
			featureSet.Preview = false;
			featureSet.Visible = this.visible;
			featureSet.Deleted = this.deleted;
			featureSet.Transform = this.Transform;
			featureSet.BlendSettings = this.BlendSettings;

			featureSet.Texture = this.m_texture;
			featureSet.TextureScale = this.m_textureScale;

			featureSet.Draw(presentation, graph);
		}

		/// <summary>
		/// Each axis spans centre ± size/2. For example, XCenter 10 and XSize 4 give 8..12.
		/// </summary>
		public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
		{
			xMin = this.m_xCenter - this.m_xSize * 0.5;
			xMax = this.m_xSize * 0.5 + this.m_xCenter;
			yMin = this.m_yCenter - this.m_ySize * 0.5;
			yMax = this.m_ySize * 0.5 + this.m_yCenter;
			zMin = this.m_zCenter - this.m_zSize * 0.5;
			zMax = this.m_zSize * 0.5 + this.m_zCenter;
		}

		public override void GetLodXYZColor(out double x, out double y, out double z, out Int32 color)
		{
			x = this.m_xCenter;
			y = this.m_yCenter;
			z = this.m_zCenter;
			color = this.m_color.ToArgb();
		}

		/// <summary>
		/// The level-of-detail footprint uses only the X and Y sizes. Depth is not included.
		/// </summary>
		public override void GetLodXYSize(out float xSize, out float ySize)
		{
			xSize = this.m_xSize;
			ySize = this.m_ySize;
		}

		public double XCenter
		{
			get { return this.m_xCenter; }
			set { this.m_xCenter = value; }
		}

		public double YCenter
		{
			get { return this.m_yCenter; }
			set { this.m_yCenter = value; }
		}

		public double ZCenter
		{
			get { return this.m_zCenter; }
			set { this.m_zCenter = value; }
		}

		public float XSize
		{
			get { return this.m_xSize; }
			// As in the constructor, non-positive or NaN sizes are silently ignored and the
			// previous size stays.
			set { if (value > 0) this.m_xSize = value; }
		}

		public float YSize
		{
			get { return this.m_ySize; }
			set { if (value > 0) this.m_ySize = value; }
		}

		public float ZSize
		{
			get { return this.m_zSize; }
			set { if (value > 0) this.m_zSize = value; }
		}

		public System.Drawing.Color Color
		{
			get { return this.m_color; }
			set { this.m_color = value; }
		}

		public Texture Tx
		{
			get { return this.m_texture; }
			set { this.m_texture = value; }
		}

		public float TextureScale
		{
			get { return this.m_textureScale; }
			set { this.m_textureScale = value; }
		}

		/// <summary>
		/// Tag is cleared, then base.Dispose(true) runs from the finally block even though the try
		/// returns early.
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
