/*
 * Owns an ordered list of features, draws them in that order and disposes each one when disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PriviNia
{
	public class Features : IDisposable
	{
		private List<Feature> items;

		public Features()
		{
			items = new List<Feature>();
		}

		/// <summary>
		/// Skips null entries, then clears and nulls the list, so a second call does nothing and
		/// Items returns null afterwards.
		/// </summary>
		private void DisposeItems()
		{
			List<Feature> list = items;
			if (list != null)
			{
				for (int index = 0; index < items.Count; index++)
				{
					IDisposable disposable = items[index];
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				items.Clear();
				items = null;
			}
		}

		public List<Feature> Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Calls every item's Draw in list order without checking Visible or Deleted. The count is
		/// re-read on each pass, so items appended during drawing are drawn too.
		/// </summary>
		public void Draw([MarshalAs(UnmanagedType.U1)] bool presentation, Graph graph)
		{
			int index = 0;
			List<Feature> list = items;
			if (0 < list.Count)
			{
				do
				{
					items[index].Draw(presentation, graph);
					index = index + 1;
					list = items;
				}
				while (index < list.Count);
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DisposeItems();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
