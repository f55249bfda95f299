/*
 * Renders cones by turning each one into 60 side triangles, plus 60 base-disk triangles when
 * DrawBase is set. The triangles are drawn through a temporary TriangleFeatureSet that shares this
 * set's texture, transform and blending. Draw skips hidden, deleted or device-lost sets, then
 * takes either the base level-of-detail path or DrawCones, which chooses a decimation step.
 * LodDrawFeatures walks the selected items and skips those the camera rejects when clipping is on.
 * It feeds each remaining cone through Prepare, draws all the triangles in one call and disposes
 * the temporary set.
 */
using System;

namespace PriviNia
{
	public class ConeFeatureSet : FeatureSet
	{
		/// <summary>
		/// Texture and scale handed to every temporary triangle set built in LodDrawFeatures.
		/// </summary>
		private Texture _Texture;
		private float _TextureScale;

		public ConeFeatureSet(Texture texture, float textureScale)
		: base()
		{
			try
			{
				this.Preview = true;
				this.Visible = true;
				this.Deleted = false;
				this.Clip = true;

				this._Texture = texture;
				this._TextureScale = textureScale;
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

		internal override void Draw(bool presentation, Graph graph)
		{
			// if feature set is deleted, return
			if (!this.Visible || this.Deleted || graph.InDeviceLostMode())
				return;
			// if lod is required
			if (this.LOD)
				this.LodDraw(presentation, graph);
			else
				this.DrawCones(presentation, graph);
		}

		public void DrawCones(bool presentation, Graph graph)
		{
			// if no items return
			if (this.items.Count == 0)
				return;

			// configure decimation
			int decimationFactor = 1;
			// Decimation applies only when not presenting and preview is on. With a factor of 3,
			// the loop in LodDrawFeatures visits items 0, 3, 6 and so on.
			if (!presentation && this.preview)
				decimationFactor = this.previewDecimation;

			// draw cone features
			this.LodDrawFeatures(graph, decimationFactor);			
		}

		/// <summary>
		/// Adds one cone's triangles to the given set without drawing them: 120 triangles with
		/// DrawBase set, otherwise 60.
		/// </summary>
		public void Prepare(TriangleFeatureSet triangleFeatureSet, ConeFeature cone)
		{
			for (int longSegmentCounter = 0; longSegmentCounter < 60; ++longSegmentCounter)
			{
				// rotate around z axis
				double angleAroundZStart = longSegmentCounter * (6.283185307179586d / 60.0d);
				Vertex3d vertexBaseStart = new Vertex3d(cone.XCenterBase + Math.Cos(angleAroundZStart) * (double)cone.Radius, cone.YCenterBase + Math.Sin(angleAroundZStart) * (double)cone.Radius, cone.ZCenterBase);
				Vertex3d vertexTop = new Vertex3d(cone.XCenterBase, cone.YCenterBase, cone.ZCenterBase + (double)cone.ZHeight);
		 
				// The end of segment 59 lands on 2π, which closes the ring where segment 0 begins.
				double angleAroundZEnd = angleAroundZStart + 6.283185307179586d / 60.0d;
				Vertex3d vertexBaseEnd = new Vertex3d(cone.XCenterBase + Math.Cos(angleAroundZEnd) * (double)cone.Radius, cone.YCenterBase + Math.Sin(angleAroundZEnd) * (double)cone.Radius, cone.ZCenterBase);

				Vector3d vector0 = new Vector3d(vertexBaseStart.X - vertexTop.X, vertexBaseStart.Y - vertexTop.Y, vertexBaseStart.Z - vertexTop.Z);
				Vector3d vector1 = new Vector3d(vertexBaseEnd.X - vertexTop.X, vertexBaseEnd.Y - vertexTop.Y, vertexBaseEnd.Z - vertexTop.Z);


				// The normal is the cross product of the two edges running from the apex to the
				// base points. All three vertices share it, so each side triangle gets one normal.
				Vector3d normal = Vector3d.Cross(vector0, vector1, true);


				// Base u equals the radius times the angle over 2π, so radius 2 at angle π/2 gives
				// u = 0.5. The apex sits at v = 1 and the base points at v = 0.
				TextureCoord texture0 = new TextureCoord((float)(cone.Radius * angleAroundZStart / 6.283185307179586d), 0);
				TextureCoord texture1 = new TextureCoord((float)((angleAroundZStart + angleAroundZEnd) * 0.5), 1);
				TextureCoord texture2 = new TextureCoord((float)(cone.Radius * angleAroundZEnd / 6.283185307179586d), 0);
				System.Drawing.Color color0 = cone.Color;
				System.Drawing.Color color1 = cone.Color;
				System.Drawing.Color color2 = cone.Color;
						
				// prepare triangle feature
				TriangleFeature triangleFeature = new TriangleFeature(vertexBaseStart, vertexTop, vertexBaseEnd, normal, normal, normal, color0, color1, color2, texture0, texture1, texture2, null, 1.0f);
				triangleFeatureSet.Items.Add(triangleFeature);
			}

			// if required, draw base disk
			if (cone.DrawBase)
			{
				// prepare disk segments
				for (int longSegmentCounter = 0; longSegmentCounter < 60; ++longSegmentCounter)
				{
					// rotate around z axis
					double angleAroundZStart = longSegmentCounter * (6.283185307179586d / 60.0d);
					Vertex3d vertexBaseStart = new Vertex3d(cone.XCenterBase + Math.Cos(angleAroundZStart) * (double)cone.Radius, cone.YCenterBase + Math.Sin(angleAroundZStart) * (double)cone.Radius, cone.ZCenterBase);
					Vertex3d vertexCenter = new Vertex3d(cone.XCenterBase, cone.YCenterBase, cone.ZCenterBase);

					double angleAroundZEnd = angleAroundZStart + 6.283185307179586d / 60.0d;
					Vertex3d vertexBaseEnd = new Vertex3d(cone.XCenterBase + Math.Cos(angleAroundZEnd) * (double)cone.Radius, cone.YCenterBase + Math.Sin(angleAroundZEnd) * (double)cone.Radius, cone.ZCenterBase);


					// Disk triangles face straight down along -Z, away from the cone, which rises
					// along +Z.
					Vector3d normal = new Vector3d(0, 0, -1);

					TextureCoord texture0 = new TextureCoord((float)(cone.Radius * angleAroundZStart / 6.283185307179586d), 0);
					TextureCoord texture1 = new TextureCoord((float)((angleAroundZStart + angleAroundZEnd) * 0.5), 1);
					TextureCoord texture2 = new TextureCoord((float)(cone.Radius * angleAroundZEnd / 6.283185307179586d), 0);
					System.Drawing.Color color0 = cone.Color;
					System.Drawing.Color color1 = cone.Color;
					System.Drawing.Color color2 = cone.Color;

					// prepare triangle feature
					TriangleFeature triangleFeature = new TriangleFeature(vertexBaseStart, vertexCenter, vertexBaseEnd, normal, normal, normal, color0, color1, color2, texture0, texture1, texture2, null, 1.0f);
					triangleFeatureSet.Items.Add(triangleFeature);
				}
			}
		}

		protected override void LodDrawFeatures(Graph graph, int decimationFactor)
		{
			// With LOD on but no items selected there is nothing to draw, so no temporary set is
			// built.
			if (this.LOD && this.lodFeatureItemsCount == 0)
				return;

			TriangleFeatureSet triangleFeatureSet = new TriangleFeatureSet(this._Texture, this._TextureScale);
			triangleFeatureSet.Clip = false;
			triangleFeatureSet.LOD = false;
			triangleFeatureSet.Preview = false;
			triangleFeatureSet.Visible = this.visible;
			triangleFeatureSet.Deleted = this.deleted;
			triangleFeatureSet.Transform = this.worldTransform;
			triangleFeatureSet.BlendSettings = this.blending;

			Camera camera = graph.GraphControl.CameraSettings;

			int itemsCount = 0;
			if (this.LOD)
				itemsCount = this.lodFeatureItemsCount;
			else
				itemsCount = this.items.Count;

			// i steps by the decimation factor. Under LOD it indexes lodFeatureItems, which gives
			// a position in items.
			for (int i = 0; i < itemsCount; i = i + decimationFactor)
			{
				int fIndex = i;
				if (this.LOD)
					fIndex = this.lodFeatureItems[i];

				ConeFeature cone = (PriviNia.ConeFeature)this.items[fIndex];

				// Clipping drops cones the camera reports as not visible before any triangles are
				// generated for them.
				if (this.clip && !camera.IsVisible(cone))
					continue;

				this.Prepare(triangleFeatureSet, cone);
			}

			// The triangle set is drawn as a presentation and disposed at once, so it lasts only
			// for this call.
			triangleFeatureSet.Draw(true, graph);
			triangleFeatureSet.Dispose();
			triangleFeatureSet = null;
		}

		public Texture Tx
		{
			get
			{
				return this._Texture;
			}
			set
			{
				this._Texture = value;
			}
		}
		public float TextureScale
		{
			get
			{
				return this._TextureScale;
			}
			set
			{
				this._TextureScale = value;
			}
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
