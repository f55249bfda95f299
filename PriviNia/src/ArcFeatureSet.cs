using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace PriviNia
{
	/// <summary>
	/// Draws a set of arcs. Clipping and preview decimation are on by default.
	/// </summary>
	public class ArcFeatureSet : FeatureSet
	{
		///
		/// <summary>
		/// <para>Initialses a new instance of the ArcFeatureSet class</para>
		/// </summary>
		public ArcFeatureSet()
		{
			bool ok = false;
			try
			{
				this.Preview = true;
				this.Visible = true;
				this.Deleted = false;
				this.Clip = true;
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
		}

		internal override void Draw(bool presentation, Graph graph)
		{
			// Nothing is drawn when the set is hidden or deleted, or in device-lost mode.
			if (this.Visible && !this.Deleted && !graph.InDeviceLostMode())
			{
				if (this.LOD)
				{
					this.LodDraw(presentation, graph);
				}
				else
				{
					this.DrawArcs(presentation, graph);
				}
			}
		}

		public void DrawArcs(bool presentation, Graph graph)
		{
			// An empty set returns before any drawing work.
			if (this.items.Count == 0) return;
			int decimation = 1;
			// Decimation applies only to non-presentation drawing with preview enabled. Otherwise
			// every arc is drawn (factor 1).
			if ((!presentation) && (this.preview))
			{
				decimation = this.previewDecimation;
			}
			this.LodDrawFeatures(graph, decimation);
		}

		/// <summary>
		/// The half axes are the radii, as in the bounds.
		/// </summary>
		protected override void LodDrawFeatures(Graph graph, int decimationFactor)
		{
			this.DrawItems(graph, decimationFactor, (device, feature) =>
			{
				ArcFeature arc = (ArcFeature)feature;
				System.Numerics.Vector3[] points = ArcPoints(graph, arc.X, arc.Y, arc.Z, arc.PrimaryAxis * 0.5, arc.SecondaryAxis * 0.5, arc.StartAngleDeg, arc.SweepAngleDeg, arc.RotationDeg);
				this.DrawLine(graph, device, points, false, arc.LineColor, arc.LineSize, arc.FixedSize, arc.LineStyle, arc.LineStyleScale);
			});
		}

		internal override void OnLostDevice()
		{
			return;
		}

		internal override void OnResetDevice(Graph graph)
		{
			return;
		}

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

			base.Dispose(false);
		}
	}
}
