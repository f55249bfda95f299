using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace PriviNia
{
	/// <summary>
	/// Texture coordinate pair. U and V are stored as given, with no clamping.
	/// </summary>
	public class TextureCoord
	{
		internal float U;
		internal float V;

		public TextureCoord(float u, float v)
		{
			this.U = u;
			this.V = v;
		}
	}

	/// <summary>
	/// A triangle with per-vertex position, normal, colour and texture coordinate, drawn through a
	/// one-item TriangleFeatureSet that shares its texture.
	/// </summary>
	public class TriangleFeature : ComplexFeature
	{
		private bool dbgLostDeviceCalled = false;
		private Vertex3d m_v1;
		private Vertex3d m_v2;
		private Vertex3d m_v3;
		private Vector3d m_n1;
		private Vector3d m_n2;
		private Vector3d m_n3;
		private System.Drawing.Color m_c1;
		private System.Drawing.Color m_c2;
		private System.Drawing.Color m_c3;
		private TextureCoord m_t1;
		private TextureCoord m_t2;
		private TextureCoord m_t3;
		private Texture m_texture;
		private float m_textureScale;

		///
		/// <summary>
		/// <para>Initialises a new instance of the TriangleFeature class</para>
		/// </summary>
		/// <param name="v1">The first vertex of the triangle</param>
		/// <param name="v2">The second vertex of the triangle</param>
		/// <param name="v3">The third vertex of the triangle</param>
		/// <param name="n1">The normal of the first vertex of the triangle</param>
		/// <param name="n2">The normal of the second vertex of the triangle</param>
		/// <param name="n3">The normal of the third vertex of the triangle</param>
		/// <param name="c1">The color of the first vertex of the triangle</param>
		/// <param name="c2">The color of the second vertex of the triangle</param>
		/// <param name="c3">The color of the third vertex of the triangle</param>
		/// <param name="texture">A Texture object which composes the triangle</param>
		/// <param name="textureScale">The scale of the texture</param>
		public TriangleFeature(Vertex3d v1, Vertex3d v2, Vertex3d v3, Vector3d n1, Vector3d n2, Vector3d n3, System.Drawing.Color c1, System.Drawing.Color c2, System.Drawing.Color c3, TextureCoord t1, TextureCoord t2, TextureCoord t3, Texture texture, float textureScale)
		{
			// If any assignment throws, the finally block disposes the base object so no
			// half-built feature is left holding resources.
			bool ok = false;
			try
			{
				this.dbgLostDeviceCalled = false;
				this.m_v1 = v1;
				this.m_v2 = v2;
				this.m_v3 = v3;
				this.m_n1 = n1;
				this.m_n2 = n2;
				this.m_n3 = n3;
				this.m_c1 = c1;
				this.m_c2 = c2;
				this.m_c3 = c3;
				this.m_t1 = t1;
				this.m_t2 = t2;
				this.m_t3 = t3;
				this.Visible = true;
				this.Deleted = false;
				this.m_texture = texture;
				this.m_textureScale = textureScale;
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
			this.dbgLostDeviceCalled = true;
		}

		public override void Draw(bool presentation, Graph graph)
		{
			// The set is built with this triangle's texture and scale. Clipping, level of detail
			// and preview are off so the single triangle is always drawn in full.
			TriangleFeatureSet featureSet = new TriangleFeatureSet(this.m_texture, this.m_textureScale);
			featureSet.Items.Add(this);
			featureSet.Clip = false;
			featureSet.LOD = false;
			featureSet.Preview = false;
			featureSet.Visible = this.visible;
			featureSet.Deleted = this.deleted;
			featureSet.Transform = this.worldTransform;
			featureSet.BlendSettings = this.blending;
			featureSet.Draw(presentation, graph);
		}

		/// <summary>
		/// Axis-aligned box over the three vertices. For example, (0,0,0), (2,1,0) and (1,3,4) give
		/// 0..2 in X, 0..3 in Y and 0..4 in Z.
		/// </summary>
		public override void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
		{
			xMin = Math.Min(Math.Min(this.m_v1.X, this.m_v2.X), this.m_v3.X);
			yMin = Math.Min(Math.Min(this.m_v1.Y, this.m_v2.Y), this.m_v3.Y);
			zMin = Math.Min(Math.Min(this.m_v1.Z, this.m_v2.Z), this.m_v3.Z);
			xMax = Math.Max(Math.Max(this.m_v1.X, this.m_v2.X), this.m_v3.X);
			yMax = Math.Max(Math.Max(this.m_v1.Y, this.m_v2.Y), this.m_v3.Y);
			zMax = Math.Max(Math.Max(this.m_v1.Z, this.m_v2.Z), this.m_v3.Z);
		}

		/// <summary>
		/// The level-of-detail point is the centroid, so (0,0,0), (3,0,0) and (0,3,0) give (1, 1,
		/// 0). Only the first vertex colour is used.
		/// </summary>
		public override void GetLodXYZColor(out double x, out double y, out double z, out Int32 color)
		{
			x = (this.m_v1.X + this.m_v2.X + this.m_v3.X) / 3.0;
			y = (this.m_v1.Y + this.m_v2.Y + this.m_v3.Y) / 3.0;
			z = (this.m_v1.Z + this.m_v2.Z + this.m_v3.Z) / 3.0;
			color = this.m_c1.ToArgb();
		}

		public override void GetLodXYSize(out float xSize, out float ySize)
		{
			// The footprint uses only the edge from v1 to v2. For example, (0,0,0) and (3,4,0)
			// give 5 for both sizes, whatever v3 is.
			float dist = (float)Vector3d.MakeVector(this.m_v1, this.m_v2, false).Length();
			xSize = dist;
			ySize = dist;
		}

		public Vertex3d V1
		{
			get { return this.m_v1; }
			set { this.m_v1 = value; }
		}

		public Vertex3d V2
		{
			get { return this.m_v2; }
			set { this.m_v2 = value; }
		}

		public Vertex3d V3
		{
			get { return this.m_v3; }
			set { this.m_v3 = value; }
		}

		public Vector3d N1
		{
			get { return this.m_n1; }
			set { this.m_n1 = value; }
		}

		public Vector3d N2
		{
			get { return this.m_n2; }
			set { this.m_n2 = value; }
		}

		public Vector3d N3
		{
			get { return this.m_n3; }
			set { this.m_n3 = value; }
		}

		public System.Drawing.Color C1
		{
			get { return this.m_c1; }
			set { this.m_c1 = value; }
		}

		public System.Drawing.Color C2
		{
			get { return this.m_c2; }
			set { this.m_c2 = value; }
		}

		public System.Drawing.Color C3
		{
			get { return this.m_c3; }
			set { this.m_c3 = value; }
		}

		public TextureCoord T1
		{
			get { return this.m_t1; }
			set { this.m_t1 = value; }
		}

		public TextureCoord T2
		{
			get { return this.m_t2; }
			set { this.m_t2 = value; }
		}

		public TextureCoord T3
		{
			get { return this.m_t3; }
			set { this.m_t3 = value; }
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

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			// Tag is cleared and the flag is set before base.Dispose(true) runs from the finally
			// block.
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
			
			// On the finalizer path, the flag is set before base disposal. The finally block makes
			// the base call run even if setting the flag throws.
			try
			{
				this.dbgLostDeviceCalled = true;
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}
}
