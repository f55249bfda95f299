/*
 * Keeps a grid of RowCount by ColumnCount cells, each either empty or holding a feature, along
 * with the camera and extents bounds used by the grid. GetCell looks up one cell, returning null
 * when it is out of range or empty. Clear empties the cells but keeps the grid, while Release and
 * Dispose drop the grid, buffer and camera references.
 */
using PriviNia;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PriviNia
{
	public class OcclusionCulling : IDisposable
	{
		internal int RowCount;

		internal int ColumnCount;

		internal unsafe CullingBuffer* cellBuffer;

		private GridCell[,] cells;

		private Camera camera;

		private double cellWidth;

		private double cellHeight;

		private double minX;

		private double minY;

		private double maxX;

		private double maxY;

		public unsafe OcclusionCulling()
		{
			this.cells = null;
			this.cellBuffer = null;
			this.camera = null;
			this.cellWidth = 0.0;
			this.cellHeight = 0.0;
			this.RowCount = 0;
			this.ColumnCount = 0;
			this.minX = 0.0;
			this.minY = 0.0;
			this.maxX = 0.0;
			this.maxY = 0.0;
		}

		private unsafe void Release()
		{
			this.cells = null;
			this.cellBuffer = null;
			this.camera = null;
		}

		/// <summary>
		/// Assumes cells is at least RowCount by ColumnCount. ColumnCount is reread after each
		/// cell, so the inner bound follows any change to it.
		/// </summary>
		public void Clear()
		{
			if (this.cells != null)
			{
				int row = 0;
				if (0 < this.RowCount)
				{
					int columns = this.ColumnCount;
					do
					{
						int column = 0;
						if (0 < columns)
						{
							do
							{
								this.cells[row, column] = null;
								column++;
								columns = this.ColumnCount;
							}
							while (column < columns);
						}
						row++;
					}
					while (row < this.RowCount);
				}
			}
		}

		/// <summary>
		/// The range check runs before indexing, so a negative or too-large row or column returns
		/// null instead of throwing.
		/// </summary>
		public Feature GetCell(int row, int column)
		{
			Feature result;
			if (row >= 0 && row < this.RowCount && column >= 0 && column < this.ColumnCount)
			{
				if (this.cells[row, column] == null)
				{
					result = null;
				}
				else
				{
					result = this.cells[row, column].feature;
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Only drops references; nothing behind cellBuffer is freed here.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.cells = null;
				this.cellBuffer = null;
				this.camera = null;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
