/*
 * Draws batches of circles as 60-point rings, using cosine and sine tables that the constructor
 * computes once into natively allocated memory. Draw checks visibility and device state, then
 * either hands off to the base level-of-detail path or picks a decimation step and calls
 * LodDrawFeatures, which scales the unit tables by each circle's radius. Both disposal paths free
 * the tables, and disposed_ makes sure they are freed only once.
 */
using System;

namespace PriviNia
{
	public class CircleFeatureSet : FeatureSet
	{
		/// <summary>
		/// Set on the first free, so a second dispose does not free the tables again.
		/// </summary>
		private bool disposed_;
		private unsafe float* panX;
		private unsafe float* panY;

		public unsafe CircleFeatureSet()
		: base()
		{
			try
			{
				disposed_ = false;

				this.Preview = true;
				this.Visible = true;
				this.Deleted = false;
				this.Clip = true;

				// Table size in entries; the drawing loop hard-codes 60, so both must change
				// together.
				Int32 length = 60;
				
				// cosine of each angle step
				this.panX = (float*)NativeModule.AllocateArray((UInt32)(length * 4));

				// sine of each angle step
				this.panY = (float*)NativeModule.AllocateArray((UInt32)(length * 4));

				// i is a byte offset that advances 4 per float, while angleIndex counts steps of
				// 2π/60, which is 6°. Step 15 gives π/2, so its cosine is about 0 and its sine is
				// about 1.
				for (int i = 0, angleIndex = 0; angleIndex < length; i+=4, angleIndex++)
				{
					float angleInRadian = angleIndex * (2.0f * (float)Math.PI / (float)length);

					*(float*)((byte*)panX + i) = (float)Math.Cos(angleInRadian);
					*(float*)((byte*)panY + i) = (float)Math.Sin(angleInRadian);
				}
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private unsafe void Dispose_()
		{
			this.Tag = null;

			if (!this.disposed_)
			{
				this.disposed_ = true;
				NativeModule.FreeArray(this.panX);
				NativeModule.FreeArray(this.panY);
			}
		}

		internal override void Draw(bool presentation, Graph graph)
		{
			// if feature set is deleted, return
			if (!this.Visible || this.Deleted || graph.InDeviceLostMode())
				return;
			// if lod is required
			if(this.LOD)
				this.LodDraw(presentation, graph);
			else
				this.DrawCircles(presentation, graph);
		}

		public void DrawCircles(bool presentation, Graph graph)
		{
			// if no items return
			if (this.items.Count == 0)
				return;

			// configure decimation
			int decimationFactor = 1;
			// Preview decimation applies only to non-presentation draws with preview on; otherwise
			// the factor stays 1 and every item is drawn.
			if (!presentation && this.preview)
				decimationFactor = this.previewDecimation;

			// draw circle features
			this.LodDrawFeatures(graph, decimationFactor);
		}

		/// <summary>
		/// Each circle is a closed line of 60 segments through the table steps.
		/// </summary>
		protected override unsafe void LodDrawFeatures(Graph graph, int decimationFactor)
		{
			DataExtents extents = graph.GraphControl.DataExtentsSettings;
			this.DrawItems(graph, decimationFactor, (device, feature) =>
			{
				CircleFeature circle = (CircleFeature)feature;
				System.Numerics.Vector3[] points = new System.Numerics.Vector3[60];
				for (int k = 0; k < 60; k++)
				{
					// This depends on the tables still being allocated. Each point is the center
					// plus the radius times a table entry, mapped to local coordinates by the data
					// extents.
					points[k] = extents.Local(circle.X + circle.Radius * this.panX[k], circle.Y + circle.Radius * this.panY[k], circle.Z);
				}
				this.DrawLine(graph, device, points, true, circle.LineColor, circle.LineSize, circle.FixedSize, circle.LineStyle, circle.LineStyleScale);
			});
		}

		internal override void OnLostDevice()
		{

		}

		internal override void OnResetDevice(Graph graph)
		{

		}

		private unsafe void Dispose_u()
		{
			if (!this.disposed_)
			{
				this.disposed_ = true;
				NativeModule.FreeArray(this.panX);
				NativeModule.FreeArray(this.panY);
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The finalizer path uses Dispose_u, which frees the native tables without touching
			// the managed Tag reference.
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
				try
				{
					this.Dispose_u();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
}
