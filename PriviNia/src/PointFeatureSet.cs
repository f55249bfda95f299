/*
 * Draws collections of PointFeature items as single device points and sends every draw through
 * Draw_. Items are picked from the full list or from one of the level-of-detail index lists.
 * Unlike the line set, it starts with clipping off.
 */
namespace PriviNia
{
	public partial class PointFeatureSet : FeatureSet
	{
		public PointFeatureSet()
		: base()
		{
			try
			{
				this.Preview = true;
				this.Visible = true;
				this.Deleted = false;
				this.Clip = false;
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
		/// Hidden or deleted sets, or any set in device-lost mode, draw nothing.
		/// </summary>
		internal override void Draw(bool presentation, Graph graph)
		{
			// if feature set is deleted, return
			if (!this.Visible || this.Deleted || graph.InDeviceLostMode())
				return;
			// if lod is required
			if (this.LOD)
				this.LodDraw(presentation, graph);
			else
				this.DrawPoints(presentation, graph);
		}

		public void DrawPoints(bool presentation, Graph graph)
		{
			// if no items return
			if (this.items.Count == 0)
				return;

			// configure decimation
			int decimationFactor = 1;
			// A non-presentation draw with preview on steps by previewDecimation, so with a factor
			// of 4, items 0, 4, 8 and so on are drawn.
			if (!presentation && this.preview)
				decimationFactor = this.previewDecimation;

			// draw point features
			this.LodDrawFeatures(graph, decimationFactor);
		}

		protected override void LodDrawFeatures(Graph graph, int decimationFactor)
		{
			// Under LOD, the first lodFeatureItemsCount entries of lodFeatureItems select the
			// items; otherwise all items are candidates.
			if (this.LOD)
				this.Draw_(graph, this.lodFeatureItemsCount, decimationFactor, this.lodFeatureItems);
			else
				this.Draw_(graph, this.items.Count, decimationFactor, null);
		}

		protected override void LodDrawFarFeatures(Graph graph)
		{
			int count = this.lodFarFeatureItemsCount;
			if (count == 0)
				return;

			this.Draw_(graph, count, 1, this.lodFarFeatureItems);
		}

		protected override void LodDrawVeryFarFeatures(Graph graph)
		{
			int count = this.lodVeryFarFeatureItemsCount;
			if (count == 0)
				return;

			// Very far points are thinned to every tenth listed entry, while far points use a step
			// of 1.
			this.Draw_(graph, count, 10, this.lodVeryFarFeatureItems);
		}

		/// <summary>
		/// Draws list[0], list[step], ... while below count; a null list means the index itself.
		/// </summary>
		private void Draw_(Graph graph, int count, int step, System.Collections.Generic.List<int> list)
		{
			DataExtents extents = graph.GraphControl.DataExtentsSettings;
			this.DrawItems(graph, count, step, list, (device, feature) =>
			{
				PointFeature point = (PointFeature)feature;
				// The point's color passes through the set's Blend before drawing, and its
				// position is mapped to local coordinates by the data extents.
				device.DrawPoint(extents.Local(point.X, point.Y, point.Z), this.Blend(point.PointColor), point.PointSize);
			});
		}

		internal override void OnLostDevice()
		{

		}

		internal override void OnResetDevice(Graph graph)
		{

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
