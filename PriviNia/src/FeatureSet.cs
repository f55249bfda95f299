/*
 * Holds the base state of a drawable set of features: display flags, level-of-detail (LOD)
 * distances, a world transform, blending and a tag, with the items themselves in a list. Each
 * frame, LodDraw sorts the visible, undeleted items into near, far and very far index lists by
 * their squared distance from the camera eye, then calls three virtual draw hooks. Derived sets
 * implement Draw and can use DrawItems, DrawLine, Blend and ArcPoints to turn those lists into
 * device calls. The LOD lists exist only after LOD has been set true. Disposal releases the items
 * and all lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Direct3D;

namespace PriviNia
{
	public abstract partial class FeatureSet : IDisposable
	{
		/// <summary>
		/// The LOD lists hold indexes into this list, so adding, removing or reordering items
		/// between LodDraw and DrawItems makes those indexes point at other features.
		/// </summary>
		protected List<Feature> items;

		protected bool preview;

		/// <summary>
		/// Step between visited items in non-presentation drawing while preview is on; 10 by
		/// default, and 0 or less means every item is visited.
		/// </summary>
		protected int previewDecimation;

		protected bool visible;

		protected bool deleted;

		protected bool clip;

		protected bool lod;

		/// <summary>
		/// The three LOD bounds are squared before being compared, so only their magnitude counts:
		/// -10 behaves like 10.
		/// </summary>
		protected float lodFarDistance;

		protected float lodVeryFarDistance;

		protected float lodTooFarDistance;

		protected float lodPointSize;

		protected WorldTransform worldTransform;

		protected Blending blending;

		protected object tag;

		/// <summary>
		/// Index lists filled by each LodDraw call; each count field below mirrors its list's
		/// Count, and all three are reset whenever the lists are released.
		/// </summary>
		protected List<int> lodFeatureItems;

		protected List<int> lodFarFeatureItems;

		protected List<int> lodVeryFarFeatureItems;

		protected int lodFeatureItemsCount;

		protected int lodFarFeatureItemsCount;

		protected int lodVeryFarFeatureItemsCount;

		public List<Feature> Items
		{
			get
			{
				return items;
			}
		}

		public bool Preview
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return preview;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				preview = value;
			}
		}

		public int PreviewDecimation
		{
			get
			{
				return previewDecimation;
			}
			set
			{
				previewDecimation = value;
			}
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

		public bool Clip
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return clip;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				clip = value;
			}
		}

		public bool LOD
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return lod;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				lod = value;
				// Any assignment, even of the current value, drops the three lists; true rebuilds
				// them empty, while false leaves them null, which makes LodDraw draw nothing.
				AllocateLodItems();
			}
		}

		public float LodFarDistance
		{
			get
			{
				return lodFarDistance;
			}
			set
			{
				lodFarDistance = value;
			}
		}

		public float LodVeryFarDistance
		{
			get
			{
				return lodVeryFarDistance;
			}
			set
			{
				lodVeryFarDistance = value;
			}
		}

		public float LodTooFarDistance
		{
			get
			{
				return lodTooFarDistance;
			}
			set
			{
				lodTooFarDistance = value;
			}
		}

		public float LodPointSize
		{
			get
			{
				return lodPointSize;
			}
			set
			{
				lodPointSize = value;
			}
		}

		public WorldTransform Transform
		{
			get
			{
				return worldTransform;
			}
			set
			{
				worldTransform = value;
			}
		}

		public Blending BlendSettings
		{
			get
			{
				return blending;
			}
			set
			{
				blending = value;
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
		/// With lod false no LOD lists exist yet; with preview on and decimation 10, a
		/// non-presentation LodDraw visits items 0, 10, 20 and so on; a null worldTransform makes
		/// DrawItems use the identity matrix.
		/// </summary>
		internal FeatureSet()
		{
			visible = true;
			deleted = false;
			preview = true;
			previewDecimation = 10;
			clip = true;
			lod = false;
			lodFarDistance = 0f;
			lodVeryFarDistance = 0f;
			lodTooFarDistance = 0f;
			lodPointSize = 1f;
			worldTransform = null;
			tag = null;
			items = new List<Feature>();
		}

		/// <summary>
		/// Disposes every item that implements IDisposable, then drops the item list, the LOD
		/// lists, their counts and the tag; the set cannot draw afterwards because items is null.
		/// </summary>
		private void ReleaseAll()
		{
			tag = null;
			int index = 0;
			if (0 < items.Count)
			{
				do
				{
					IDisposable disposable = items[index] as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
					index++;
				}
				while (index < items.Count);
			}
			IDisposable disposable2 = items as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
			items = null;
			IDisposable disposable3 = lodFeatureItems as IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
			lodFeatureItems = null;
			IDisposable disposable4 = lodFarFeatureItems as IDisposable;
			if (disposable4 != null)
			{
				disposable4.Dispose();
			}
			lodFarFeatureItems = null;
			IDisposable disposable5 = lodVeryFarFeatureItems as IDisposable;
			if (disposable5 != null)
			{
				disposable5.Dispose();
			}
			lodVeryFarFeatureItems = null;
			this.lodFeatureItemsCount = 0;
			this.lodFarFeatureItemsCount = 0;
			this.lodVeryFarFeatureItemsCount = 0;
		}

		internal void ReleaseLodItems()
		{
			IDisposable disposable = lodFeatureItems as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			lodFeatureItems = null;
			IDisposable disposable2 = lodFarFeatureItems as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
			lodFarFeatureItems = null;
			IDisposable disposable3 = lodVeryFarFeatureItems as IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
			lodVeryFarFeatureItems = null;
			this.lodFeatureItemsCount = 0;
			this.lodFarFeatureItemsCount = 0;
			this.lodVeryFarFeatureItemsCount = 0;
		}

		/// <summary>
		/// Capacity is only a starting size taken from the current item count; the lists still grow
		/// if more items are added later.
		/// </summary>
		private void AllocateLodItems()
		{
			ReleaseLodItems();
			if (lod)
			{
				lodFeatureItems = new List<int>();
				lodFeatureItems.Capacity = items.Count;
				lodFarFeatureItems = new List<int>();
				lodFarFeatureItems.Capacity = items.Count;
				lodVeryFarFeatureItems = new List<int>();
				lodVeryFarFeatureItems.Capacity = items.Count;
			}
		}

		internal abstract void OnLostDevice();

		internal abstract void OnResetDevice(Graph graph);

		internal abstract void Draw([MarshalAs(UnmanagedType.U1)] bool presentation, Graph graph);

		/// <summary>
		/// Rebuilds the three buckets from scratch on each call, then draws very far, far and near,
		/// in that order; if any list is unallocated nothing is drawn.
		/// </summary>
		protected void LodDraw([MarshalAs(UnmanagedType.U1)] bool presentation, Graph graph)
		{
			lodFeatureItemsCount = 0;
			lodFarFeatureItemsCount = 0;
			lodVeryFarFeatureItemsCount = 0;
			List<int> list = lodFeatureItems;
			if (list != null && lodFarFeatureItems != null && lodVeryFarFeatureItems != null)
			{
				list.Clear();
				lodFarFeatureItems.Clear();
				lodVeryFarFeatureItems.Clear();
				double eyeX;
				double eyeY;
				double eyeZ;
				graph.CameraSettings.GetEye(out eyeX, out eyeY, out eyeZ);
				double farDistance = lodFarDistance;
				double farDistanceSquared = farDistance * farDistance;
				double veryFarDistance = lodVeryFarDistance;
				double veryFarDistanceSquared = veryFarDistance * veryFarDistance;
				double tooFarDistance = lodTooFarDistance;
				double tooFarDistanceSquared = tooFarDistance * tooFarDistance;
				int step = 1;
				if (!presentation && preview && previewDecimation > 0)
				{
					step = previewDecimation;
				}
				int index = 0;
				if (0 < items.Count)
				{
					do
					{
						Feature feature = items[index];
						if (feature.Visible && !feature.Deleted)
						{
							double x;
							double y;
							double z;
							int color;
							feature.GetLodXYZColor(out x, out y, out z, out color);
							double dx = x - eyeX;
							double dy = y - eyeY;
							double dz = z - eyeZ;
							// Example with far 10, very far 20 and too far 30: an item at distance
							// 15 gives 225, above 100 but not above 400, so it goes to the far
							// list; at 25 it gives 625 and goes very far; at 35 it gives 1225,
							// above 900, and is skipped.
							double distanceSquared = dy * dy + dx * dx + dz * dz;
							bool useLod = lod;
							// With lod false, every visible, undeleted item lands in the near
							// list. With lod true and all three bounds left at 0, any item not
							// exactly at the eye is skipped, so the bounds need to be set with far
							// ≤ very far ≤ too far.
							if (!useLod || !(distanceSquared > tooFarDistanceSquared))
							{
								if (useLod && distanceSquared > veryFarDistanceSquared)
								{
									lodVeryFarFeatureItems.Add(index);
									lodVeryFarFeatureItemsCount++;
								}
								else if (useLod && distanceSquared > farDistanceSquared)
								{
									lodFarFeatureItems.Add(index);
									lodFarFeatureItemsCount++;
								}
								else
								{
									lodFeatureItems.Add(index);
									lodFeatureItemsCount++;
								}
							}
						}
						// Stepping passes over items without testing them, so with step 10 only
						// items 0, 10, 20 and so on are even considered.
						index = step + index;
					}
					while (index < items.Count);
				}
				LodDrawVeryFarFeatures(graph);
				LodDrawFarFeatures(graph);
				LodDrawFeatures(graph, 1);
			}
		}

		protected virtual void LodDrawFeatures(Graph graph, int decimationFactor)
		{
		}

		protected virtual void LodDrawFarFeatures(Graph graph)
		{
		}

		protected virtual void LodDrawVeryFarFeatures(Graph graph)
		{
		}

		/// <summary>
		/// Draws the items LodDrawFeatures walks: the near list when LOD is set, else every item,
		/// stepping by step.
		/// </summary>
		internal void DrawItems(Graph graph, int step, Action<Direct3DDevice, Feature> draw)
		{
			// In the LOD case the loop runs over positions in lodFeatureItems, so step thins the
			// near bucket again, on top of any preview step LodDraw used.
			if (lod)
				DrawItems(graph, lodFeatureItemsCount, step, lodFeatureItems, draw);
			else
				DrawItems(graph, items.Count, step, null, draw);
		}

		/// <summary>
		/// Draws items[list[0]], items[list[step]], ... while below count; a null list means the
		/// index itself. Hidden and deleted items are skipped, and with Clip those out of view.
		/// The device's World is the set's Transform meanwhile.
		/// </summary>
		internal unsafe void DrawItems(Graph graph, int count, int step, List<int> list, Action<Direct3DDevice, Feature> draw)
		{
			Direct3DDevice device = Direct3DDevice.FromPointer((IntPtr)graph.GraphControl.Device);
			Camera camera = graph.CameraSettings;
			// MatrixHandle is read as a pointer to a Matrix4x4, and that matrix is copied into
			// World.
			device.World = worldTransform != null ? *(Matrix4x4*)worldTransform.MatrixHandle : Matrix4x4.Identity;
			for (int i = 0; i < count; i += step)
			{
				// With a list, i is a position in it and list[i] is the item index, so count must
				// not exceed the list's length.
				Feature feature = items[list == null ? i : list[i]];
				if (feature.Visible && !feature.Deleted && (!clip || camera.IsVisible(feature)))
				{
					draw(device, feature);
				}
			}
			// World goes back to identity so that later draws are not moved by this set's
			// transform.
			device.World = Matrix4x4.Identity;
		}

		/// <summary>
		/// The colour as drawn: its alpha is kept only while blending is enabled.
		/// </summary>
		internal Color Blend(Color color)
		{
			return blending != null && blending.Enabled ? color : Color.FromArgb(255, color);
		}

		/// <summary>
		/// Draws the line through the points, back to the first when closed, in a feature's line
		/// style. A fixed size is in pixels; otherwise it is in world units, measured along the
		/// camera's right vector at each segment's midpoint, and at least 1 px.
		/// </summary>
		internal unsafe void DrawLine(Graph graph, Direct3DDevice device, Vector3[] points, bool closed, Color color, float size, bool fixedSize, LineStyleEnum style, float styleScale)
		{
			Vector3 right = *(Vector3*)((byte*)graph.CameraSettings.nativeCamera + 48);
			// Example: 4 points closed give 4 segments, the last one wrapping from points[3] to
			// points[0] through the modulo; 2 points closed give 1 segment; a single point gives 0
			// and an empty array gives -1, so the loop draws nothing.
			int segments = closed && points.Length > 2 ? points.Length : points.Length - 1;
			for (int k = 0; k < segments; k++)
			{
				Vector3 a = points[k], b = points[(k + 1) % points.Length];
				float width = size;
				if (!fixedSize)
				{
					PointF p, q;
					Vector3 middle = (a + b) * 0.5f;
					// If either projection fails, the width falls back to 1; otherwise it is the
					// screen distance, e.g. p (100, 100) and q (103, 104) give 5 px.
					width = device.Project(middle, out p) && device.Project(middle + right * size, out q) ? Math.Max(1f, (float)Math.Sqrt((q.X - p.X) * (q.X - p.X) + (q.Y - p.Y) * (q.Y - p.Y))) : 1f;
				}
				// LineStyleEnum numbers its styles as DashStyle does, Solid 0 to DashDotDot 4.
				device.DrawLine(a, b, Blend(color), width, (DashStyle)style, styleScale);
			}
		}

		/// <summary>
		/// The points of an elliptical arc around (x, y, z): (a·cos θ, b·sin θ) turned by
		/// rotationDeg about Z, θ counter-clockwise from +X from startDeg over sweepDeg, in steps
		/// of at most 6°.
		/// </summary>
		internal static Vector3[] ArcPoints(Graph graph, double x, double y, double z, double a, double b, double startDeg, double sweepDeg, double rotationDeg)
		{
			// Example: a 90° sweep gives 15 steps and 16 points; -20° gives ceil(3.33) = 4 steps;
			// a 0° sweep still gives 1 step, so two equal points.
			int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweepDeg) / 6.0));
			double rotation = rotationDeg * Math.PI / 180.0, cos = Math.Cos(rotation), sin = Math.Sin(rotation);
			Vector3[] points = new Vector3[steps + 1];
			for (int k = 0; k <= steps; k++)
			{
				// The angle is interpolated linearly, so k = 0 gives startDeg and k = steps gives
				// startDeg + sweepDeg; a negative sweep runs clockwise.
				double theta = (startDeg + sweepDeg * k / steps) * Math.PI / 180.0;
				double u = a * Math.Cos(theta), v = b * Math.Sin(theta);
				// The rotated offset is added to the centre in data coordinates and the result
				// passed through DataExtentsSettings.Local; z is kept as given.
				points[k] = graph.GraphControl.DataExtentsSettings.Local(x + u * cos - v * sin, y + u * sin + v * cos, z);
			}
			return points;
		}

		/// <summary>
		/// Only the disposing path releases anything; Dispose(false) does nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseAll();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
