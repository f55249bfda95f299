using System.Drawing;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace PriviNia
{
	/// <summary>
	/// A set of triangles sharing one texture and texture scale.
	/// </summary>
	public class TriangleFeatureSet : FeatureSet
	{
		private bool dbgLostDeviceCalled = false;
		private Texture m_texture;
		private float m_textureScale;

		///
		/// <summary>
		/// <para>Initialses a new instance of the TriangleFeatureSet class</para>
		/// </summary>
		/// <param name="texture">A Texture object which is composed of all the triangles inside this TriangleFeatureSet</param>
		/// <param name="textureScale">The scale of the texture</param>
		public TriangleFeatureSet(Texture texture, float textureScale)
		{
			// If any assignment throws, the finally block disposes the base object so no
			// half-built set is left holding resources.
			bool ok = false;
			try
			{
				this.dbgLostDeviceCalled = false;
				this.Preview = true;
				this.Visible = true;
				this.Deleted = false;
				this.Clip = true;
				this.m_texture = texture;
				this.m_textureScale = textureScale;
				ok = true;
			}
			finally
			{
				if (!ok) base.Dispose(true);
			}
		}

		/// <summary>
		/// The flag is set at most once. It is reached both here and from releaseUnmanaged,
		/// depending on the disposal path.
		/// </summary>
		private void dispose()
		{
			Tag = null;
			if (!this.dbgLostDeviceCalled)
			{
				this.dbgLostDeviceCalled = true;
			}
		}

		/// <summary>
		/// Overridden to do nothing, so DrawArcs-style level-of-detail drawing through the base
		/// draws no triangles for this set.
		/// </summary>
		protected override void LodDrawFeatures(Graph graph, int decimationFactor)
		{
			return;
		}

		/// <summary>
		/// Hands each visible triangle to the device, with the summed vertex normals and the mean
		/// vertex colour. Alpha is kept only while blending is enabled; textures add nothing.
		/// </summary>
		internal override void Draw([MarshalAs(UnmanagedType.U1)] bool presentation, Graph graph)
		{
			if (!Visible || Deleted || graph.InDeviceLostMode())
			{
				return;
			}
			if (LOD)
			{
				LodDraw(presentation, graph);
				return;
			}
			DataExtents extents = graph.GraphControl.DataExtentsSettings;
			int step = (!presentation && preview && previewDecimation > 0) ? previewDecimation : 1;
			DrawItems(graph, step, (device, feature) =>
			{
				TriangleFeature t = (TriangleFeature)feature;
				Vector3 normal = new Vector3((float)(t.N1.X + t.N2.X + t.N3.X), (float)(t.N1.Y + t.N2.Y + t.N3.Y), (float)(t.N1.Z + t.N2.Z + t.N3.Z));
				Color color = Blend(Color.FromArgb((t.C1.A + t.C2.A + t.C3.A) / 3, (t.C1.R + t.C2.R + t.C3.R) / 3, (t.C1.G + t.C2.G + t.C3.G) / 3, (t.C1.B + t.C2.B + t.C3.B) / 3));
				device.DrawTriangle(extents.Local(t.V1.X, t.V1.Y, t.V1.Z), extents.Local(t.V2.X, t.V2.Y, t.V2.Z), extents.Local(t.V3.X, t.V3.Y, t.V3.Z), normal, color);
			});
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

		internal override void OnLostDevice()
		{
			return;
		}

		internal override void OnResetDevice(Graph graph)
		{
			return;
		}

		private void releaseUnmanaged()
		{
			if (!this.dbgLostDeviceCalled)
			{
				this.dbgLostDeviceCalled = true;
			}
		}
		/// <summary>
		/// With disposing true, the early return still runs base.Dispose(true) from the finally
		/// block. The finalizer path calls releaseUnmanaged before base.Dispose(false).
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
			
			try
			{
				this.releaseUnmanaged();
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}
}
