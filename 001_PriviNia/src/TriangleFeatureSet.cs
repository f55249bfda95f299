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
