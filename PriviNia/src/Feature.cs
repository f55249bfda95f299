/*
 * Base of every drawable item. It holds the visible, deleted and tag state and declares the
 * drawing, bounding-box and level-of-detail members each feature supplies. Camera uses
 * GetMinMaxXYZ for visibility tests and sort keys.
 */
using System;
using System.Runtime.InteropServices;

namespace PriviNia
{
	public abstract class Feature : IDisposable
	{
		/// <summary>
		/// Visible and Deleted are only stored here; neither Feature nor Features reads them.
		/// </summary>
		protected bool visible;

		protected bool deleted;

		protected object tag;

		public abstract void Draw([MarshalAs(UnmanagedType.U1)] bool presentation, Graph graph);

		/// <summary>
		/// Camera.IsVisible builds the box's eight corners from these six values, and
		/// ComputeSortKey uses the distance from the box centre to the eye.
		/// </summary>
		public abstract void GetMinMaxXYZ(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax);

		public abstract void GetLodXYZColor(out double x, out double y, out double z, out int color);

		public abstract void GetLodXYSize(out float xSize, out float ySize);

		internal Feature()
		{
			visible = true;
			deleted = false;
			tag = null;
		}

		private void ClearTag()
		{
			tag = null;
		}

		public bool Visible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return visible;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				visible = value;
			}
		}

		public bool Deleted
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return deleted;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				deleted = value;
			}
		}

		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Disposing drops only the tag reference; derived classes override this to add their own
		/// cleanup.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ClearTag();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
