/*
 * Wraps a natively allocated texture handle: the constructor allocates raw memory and constructs
 * the handle in place, and Release destructs and then frees it. Dispose calls Release, which also
 * nulls the pointer, so a second Dispose does nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Microsoft.VisualC;

namespace PriviNia
{
	public class Texture : IDisposable
	{
		private unsafe TextureHandle* handle;

		private GraphCtrl graphControl;

		public unsafe Texture(Graph graph)
		{
			this.graphControl = graph.GraphControl;
			// If allocation returns null, no construction is attempted and the handle stays null,
			// which Release then skips.
			TextureHandle* memory = (TextureHandle*)NativeModule.Allocate(4u);
			// Becomes true only when the try block completes. If the call inside it throws, the
			// finally hands memory to NativeModule.Free.
			bool constructed = false;
			TextureHandle* created;
			try
			{
				if (memory != null)
				{
					created = NativeModule.Construct(memory);
				}
				else
				{
					created = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeModule.Free(memory);
				}
			}
			this.handle = created;
		}

		/// <summary>
		/// Destruction comes before freeing because the memory must still be valid while the handle
		/// is torn down.
		/// </summary>
		private unsafe void Release()
		{
			TextureHandle* ptr = this.handle;
			if (ptr != null)
			{
				NativeModule.Destruct(ptr);
				NativeModule.Free(ptr);
			}
			this.handle = null;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Release();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
