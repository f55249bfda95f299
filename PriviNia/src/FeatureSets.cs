/*
 * Owns an ordered list of feature sets and draws them one after another in list order with the
 * same presentation flag and graph. Disposing it disposes each set, then clears and drops the
 * list, after which the collection cannot be drawn or disposed again.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PriviNia
{
	public class FeatureSets : IDisposable
	{
		private List<FeatureSet> sets;

		public List<FeatureSet> Items
		{
			get
			{
				return sets;
			}
		}

		internal FeatureSets()
		{
			sets = new List<FeatureSet>();
		}

		/// <summary>
		/// Null entries are skipped; the loop rereads sets.Count on each pass.
		/// </summary>
		private void DisposeItems()
		{
			List<FeatureSet> list = sets;
			if (list != null)
			{
				int index = 0;
				if (0 < list.Count)
				{
					do
					{
						IDisposable disposable = sets[index];
						if (disposable != null)
						{
							disposable.Dispose();
						}
						index++;
					}
					while (index < sets.Count);
				}
				sets.Clear();
				sets = null;
			}
		}

		internal void DrawAll([MarshalAs(UnmanagedType.U1)] bool presentation, Graph graph)
		{
			int index = 0;
			if (0 < sets.Count)
			{
				do
				{
					sets[index].Draw(presentation, graph);
					index++;
				}
				while (index < sets.Count);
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
