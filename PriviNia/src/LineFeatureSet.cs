/*
 * Draws collections of LineFeature segments and routes every draw through Draw_. Items are chosen
 * either from the full item list or from one of the level-of-detail index lists. Each choice
 * supplies a count, a step and an optional index list, and Draw_ turns every selected line into
 * two local-space points.
 */
namespace PriviNia
{
	public partial class LineFeatureSet : FeatureSet
	{
		public LineFeatureSet()
		: base()
		{
			try
			{
				this.Preview = true;
				this.Visible = true;
				this.Deleted = false;
				this.Clip = true;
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
		/// Nothing is drawn when hidden, deleted, or in device-lost mode.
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
				this.DrawLines(presentation, graph);
		}

		public void DrawLines(bool presentation, Graph graph)
		{
			// if no items return
			if (this.items.Count == 0)
				return;

			// configure decimation
			int decimationFactor = 1;
			// Non-presentation preview draws thin the items by previewDecimation; presentation
			// draws use a step of 1.
			if (!presentation && this.preview)
				decimationFactor = this.previewDecimation;

			// draw line features
			this.LodDrawFeatures(graph, decimationFactor);
		}

		protected override void LodDrawFeatures(Graph graph, int decimationFactor)
		{
			// Under LOD, only the first lodFeatureItemsCount entries of lodFeatureItems are used
			// as item indices; otherwise items are indexed directly.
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

			// Far lines are all drawn, with a step of 1.
			this.Draw_(graph, count, 1, this.lodFarFeatureItems);
		}

		protected override void LodDrawVeryFarFeatures(Graph graph)
		{
			int count = this.lodVeryFarFeatureItemsCount;
			if (count == 0)
				return;

			// Very far lines are thinned to every tenth entry: with 25 entries, list[0], list[10]
			// and list[20] are drawn.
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
				LineFeature line = (LineFeature)feature;
				// Both endpoints are mapped through the data extents into local coordinates before
				// drawing.
				System.Numerics.Vector3[] ends = { extents.Local(line.X1, line.Y1, line.Z1), extents.Local(line.X2, line.Y2, line.Z2) };
				this.DrawLine(graph, device, ends, false, line.LineColor, line.LineSize, line.FixedSize, line.LineStyle, line.LineStyleScale);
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
