using System;
using System.Numerics;
using System.Runtime.InteropServices;

namespace PriviNia
{
	public partial class Camera : IDisposable
	{
		internal unsafe NativeCamera* nativeCamera;

		private GraphCtrl owner;

		private float nearPlaneZ;

		private float farPlaneZ;

		private float fovAngle;

		private ProjectionType projection;

		private ViewingSide viewSide;

		private float xRange;

		private float yRange;

		private int width;

		private int height;

		/// <summary>
		/// If the call on the 348-byte block throws, constructed stays false and only then is the
		/// block passed to NativeModule.Free. Projection and viewing side come from the owner's
		/// CameraSettings when set; otherwise they are perspective from the top.
		/// </summary>
		internal unsafe Camera(GraphCtrl graphCtrl, double eyeX, double eyeY, double eyeZ, double lookAtX, double lookAtY, double lookAtZ, int viewWidth, int viewHeight, float viewXRange, float viewYRange)
		{
			owner = graphCtrl;
			NativeCamera* memory = (NativeCamera*)NativeModule.Allocate(348u);
			bool constructed = false;
			NativeCamera* created;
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
			nativeCamera = created;
			if (graphCtrl.CameraSettings != null)
			{
				this.projection = graphCtrl.CameraSettings.projection;
				this.viewSide = graphCtrl.CameraSettings.viewSide;
			}
			else
			{
				this.projection = ProjectionType.ThreeD_Perspective;
				this.viewSide = ViewingSide.Top;
			}
			// These defaults lie inside the ranges the setters accept.
			nearPlaneZ = 0.1f;
			farPlaneZ = 100000f;
			fovAngle = 45f;
			xRange = viewXRange;
			yRange = viewYRange;
			width = viewWidth;
			height = viewHeight;
			*(float*)((byte*)nativeCamera + 36) = 0f;
			*(float*)((byte*)nativeCamera + 40) = 1f;
			*(float*)((byte*)nativeCamera + 44) = 0f;
			// The up vector (0, 1, 0) is written at offset 36 just above. All three matrices are
			// reset before SetView.
			SetIdentity(WorldMatrixPtr());
			SetIdentity(ViewMatrixPtr());
			SetIdentity(ProjMatrixPtr());
			SetView(eyeX, eyeY, eyeZ, lookAtX, lookAtY, lookAtZ);
		}

		/// <summary>
		/// Indices 0, 5, 10 and 15 (index % 5 == 0) are the diagonal of a 16-float row-major
		/// matrix.
		/// </summary>
		private static unsafe void SetIdentity(CullingBuffer* matrix)
		{
			float* element = (float*)matrix;
			for (int index = 0; index < 16; index++)
			{
				element[index] = (index % 5 == 0) ? 1f : 0f;
			}
		}

		/// <summary>
		/// The pointer is nulled, so a second call makes no NativeModule calls.
		/// </summary>
		private unsafe void ReleaseNative()
		{
			NativeCamera* camera = nativeCamera;
			if (camera != null)
			{
				NativeModule.Destruct(camera);
				NativeModule.Free(camera);
			}
			nativeCamera = null;
		}

		/// <summary>
		/// Does nothing until the owner has a Device, and width and height must be nonzero.
		/// Perspective turns degrees into radians, so 45 × 0.017453292 ≈ 0.785. For orthographic,
		/// the axis with more world units per pixel sets the size and the other follows the aspect.
		/// At 800×400 pixels with both ranges 10, the ratios are 0.0125 and 0.025, so 20 and 10 are
		/// passed. Depth is fixed at ±100000 whatever the near and far planes are.
		/// </summary>
		internal unsafe void ApplyProjection()
		{
			if (owner.Device != null)
			{
				if (this.projection == ProjectionType.ThreeD_Perspective)
				{
					NativeModule.MatrixPerspectiveFovRH((CullingBuffer*)((byte*)nativeCamera + 284), fovAngle * 0.017453292f, (float)((double)width / (double)height), nearPlaneZ, farPlaneZ);
					return;
				}
				int viewWidth = width;
				int viewHeight = height;
				double aspect = (double)viewWidth / (double)viewHeight;
				double xRatio = (double)xRange / (double)viewWidth;
				double yRatio = (double)yRange / (double)viewHeight;
				if (xRatio > yRatio)
				{
					NativeModule.MatrixOrthoRH((CullingBuffer*)((byte*)nativeCamera + 284), xRange, (float)(xRange / aspect), -100000f, 100000f);
					return;
				}
				NativeModule.MatrixOrthoRH((CullingBuffer*)((byte*)nativeCamera + 284), (float)(yRange * aspect), yRange, -100000f, 100000f);
			}
		}

		public ProjectionType Projection
		{
			get
			{
				return projection;
			}
			set
			{
				projection = value;
			}
		}

		public ViewingSide ViewSide
		{
			get
			{
				return viewSide;
			}
			set
			{
				viewSide = value;
			}
		}

		public float NearPlaneZ
		{
			get
			{
				return nearPlaneZ;
			}
			// A value outside 0.01–10 is ignored without error. FarPlaneZ (1–1E+06) and FovAngle
			// (10–120) work the same way.
			set
			{
				if (value >= 0.01f && value <= 10f)
				{
					nearPlaneZ = value;
				}
			}
		}

		public float FarPlaneZ
		{
			get
			{
				return farPlaneZ;
			}
			set
			{
				if (value >= 1f && value <= 1E+06f)
				{
					farPlaneZ = value;
				}
			}
		}

		public float FovAngle
		{
			get
			{
				return fovAngle;
			}
			set
			{
				if (value >= 10f && value <= 120.0)
				{
					fovAngle = value;
				}
			}
		}

		/// <summary>
		/// Each returned value is the stored float at offset 0, 4 or 8 plus DataExtentsSettings g,
		/// h or i.
		/// </summary>
		public unsafe void GetEye(out double pEyeX, out double pEyeY, out double pEyeZ)
		{
			pEyeX = owner.DataExtentsSettings.CentreX + *(float*)nativeCamera;
			pEyeY = owner.DataExtentsSettings.CentreY + *(float*)((byte*)nativeCamera + 4);
			pEyeZ = owner.DataExtentsSettings.CentreZ + *(float*)((byte*)nativeCamera + 8);
		}

		public unsafe void GetLookAt(out double pLookAtX, out double pLookAtY, out double pLookAtZ)
		{
			pLookAtX = owner.DataExtentsSettings.CentreX + *(float*)((byte*)nativeCamera + 12);
			pLookAtY = owner.DataExtentsSettings.CentreY + *(float*)((byte*)nativeCamera + 16);
			pLookAtZ = owner.DataExtentsSettings.CentreZ + *(float*)((byte*)nativeCamera + 20);
		}

		/// <summary>
		/// This is the eye-to-lookAt distance, so the g, h, i offsets cancel. Eye (0, 0, 0) and
		/// lookAt (3, 4, 0) give 5.
		/// </summary>
		public unsafe float Range
		{
			get
			{
				byte* camera = (byte*)nativeCamera;
				float deltaX = *(float*)(camera + 12) - *(float*)camera;
				float deltaY = *(float*)(camera + 16) - *(float*)(camera + 4);
				float deltaZ = *(float*)(camera + 20) - *(float*)(camera + 8);
				double dy = (double)deltaY;
				double dx = (double)deltaX;
				double dz = (double)deltaZ;
				return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
			}
		}

		public float XRange
		{
			get
			{
				return xRange;
			}
			set
			{
				xRange = value;
			}
		}

		public float YRange
		{
			get
			{
				return yRange;
			}
			set
			{
				yRange = value;
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		/// <summary>
		/// After NativeModule.MatrixLookAtRH fills the matrix at 220, its first three columns are copied back, with a
		/// row stride of 16 bytes. Column 0 goes to 48, column 1 to the UpVectorPtr slot at 36 and
		/// column 2 to 24.
		/// </summary>
		private unsafe void UpdateViewMatrix()
		{
			byte* camera = (byte*)nativeCamera;
			NativeModule.MatrixLookAtRH((CullingBuffer*)(camera + 220), (NativeViewMatrix*)camera, (NativeViewMatrix*)(camera + 12), (NativeViewMatrix*)(camera + 36));
			*(float*)((byte*)nativeCamera + 48) = *(float*)((byte*)nativeCamera + 220);
			*(float*)((byte*)nativeCamera + 52) = *(float*)((byte*)nativeCamera + 236);
			*(float*)((byte*)nativeCamera + 56) = *(float*)((byte*)nativeCamera + 252);
			*(float*)((byte*)nativeCamera + 36) = *(float*)((byte*)nativeCamera + 224);
			*(float*)((byte*)nativeCamera + 40) = *(float*)((byte*)nativeCamera + 240);
			*(float*)((byte*)nativeCamera + 44) = *(float*)((byte*)nativeCamera + 256);
			*(float*)((byte*)nativeCamera + 24) = *(float*)((byte*)nativeCamera + 228);
			*(float*)((byte*)nativeCamera + 28) = *(float*)((byte*)nativeCamera + 244);
			*(float*)((byte*)nativeCamera + 32) = *(float*)((byte*)nativeCamera + 260);
		}

		/// <summary>
		/// Stores the eye and the look-at point relative to the data centre and rebuilds the view.
		/// </summary>
		internal unsafe void SetView(double eyeX, double eyeY, double eyeZ, double atX, double atY, double atZ)
		{
			DataExtents extents = owner.DataExtentsSettings;
			*(Vector3*)nativeCamera = extents.Local(eyeX, eyeY, eyeZ);
			*(Vector3*)((byte*)nativeCamera + 12) = extents.Local(atX, atY, atZ);
			UpdateViewMatrix();
		}

		/// <summary>
		/// False only when all eight corners of the feature's box lie beyond the same side of the
		/// view volume: -w &lt; x &lt; w, -w &lt; y &lt; w, 0 &lt; z &lt; w.
		/// </summary>
		internal unsafe bool IsVisible(Feature feature)
		{
			double[] box = new double[6];
			feature.GetMinMaxXYZ(out box[0], out box[1], out box[2], out box[3], out box[4], out box[5]);
			Matrix4x4 transform = *(Matrix4x4*)WorldMatrixPtr() * *(Matrix4x4*)ViewMatrixPtr() * *(Matrix4x4*)ProjMatrixPtr();
			int[] outside = new int[6];
			for (int corner = 0; corner < 8; corner++)
			{
				Vector3 point = owner.DataExtentsSettings.Local(box[(corner & 1) * 3], box[1 + (corner >> 1 & 1) * 3], box[2 + (corner >> 2) * 3]);
				Vector4 clip = Vector4.Transform(new Vector4(point, 1f), transform);
				outside[0] += clip.X <= -clip.W ? 1 : 0;
				outside[1] += clip.X >= clip.W ? 1 : 0;
				outside[2] += clip.Y <= -clip.W ? 1 : 0;
				outside[3] += clip.Y >= clip.W ? 1 : 0;
				outside[4] += clip.Z <= 0f ? 1 : 0;
				outside[5] += clip.Z >= clip.W ? 1 : 0;
			}
			return Array.IndexOf(outside, 8) < 0;
		}

		/// <summary>
		/// Moves or turns the camera by amount (world units, or radians for the turns, by the
		/// right-hand rule). Moves shift the eye and the look-at point together; Dolly goes along
		/// view z (eye − look-at), so a negative amount is forward. Zoom moves the eye alone and
		/// keeps the range at least 1E-03. Roll turns the up vector about view z, Yaw and Pitch
		/// turn the look-at point about the eye, and the orbits turn the eye about the look-at
		/// point, around world +Z or the right vector.
		/// </summary>
		internal unsafe void Move(CameraMotion motion, float amount)
		{
			byte* camera = (byte*)nativeCamera;
			Vector3* eye = (Vector3*)camera;
			Vector3* at = (Vector3*)(camera + 12);
			Vector3* up = (Vector3*)(camera + 36);
			Vector3 viewZ = *(Vector3*)(camera + 24);
			Vector3 right = *(Vector3*)(camera + 48);
			Vector3 shift = Vector3.Zero;
			switch (motion)
			{
				case CameraMotion.MoveX:
					shift = Vector3.UnitX * amount;
					break;
				case CameraMotion.MoveY:
					shift = Vector3.UnitY * amount;
					break;
				case CameraMotion.MoveZ:
					shift = Vector3.UnitZ * amount;
					break;
				case CameraMotion.Dolly:
					shift = viewZ * amount;
					break;
				case CameraMotion.Truck:
					shift = right * amount;
					break;
				case CameraMotion.Pedestal:
					shift = *up * amount;
					break;
				case CameraMotion.Zoom:
					*eye += viewZ * (Math.Max(Range + amount, 1E-03f) - Range);
					break;
				case CameraMotion.Roll:
					*up = Turn(*up, viewZ, amount);
					break;
				case CameraMotion.Yaw:
					*at = *eye + Turn(*at - *eye, *up, amount);
					break;
				case CameraMotion.Pitch:
					*at = *eye + Turn(*at - *eye, right, amount);
					*up = Turn(*up, right, amount);
					break;
				case CameraMotion.OrbitHorizontal:
					*eye = *at + Turn(*eye - *at, Vector3.UnitZ, amount);
					*up = Turn(*up, Vector3.UnitZ, amount);
					break;
				case CameraMotion.OrbitVertical:
					*eye = *at + Turn(*eye - *at, right, amount);
					*up = Turn(*up, right, amount);
					break;
			}
			*eye += shift;
			*at += shift;
			UpdateViewMatrix();
		}

		private static Vector3 Turn(Vector3 vector, Vector3 axis, float angle)
		{
			return Vector3.Transform(vector, Quaternion.CreateFromAxisAngle(axis, angle));
		}

		/// <summary>
		/// The key is the distance from the bounding-box centre to the eye, divided by scale,
		/// truncated and never negative. A centre 10 units away with scale 0.5 gives 20.
		/// </summary>
		internal unsafe int ComputeSortKey(Feature feature, float scale)
		{
			double xMin;
			double yMin;
			double zMin;
			double xMax;
			double yMax;
			double zMax;
			feature.GetMinMaxXYZ(out xMin, out yMin, out zMin, out xMax, out yMax, out zMax);
			double centerX = (xMin + xMax) * 0.5;
			double deltaX = centerX - owner.DataExtentsSettings.CentreX - *(float*)nativeCamera;
			double centerY = (yMin + yMax) * 0.5;
			double deltaY = centerY - owner.DataExtentsSettings.CentreY - *(float*)((byte*)nativeCamera + 4);
			double centerZ = (zMin + zMax) * 0.5;
			double deltaZ = centerZ - owner.DataExtentsSettings.CentreZ - *(float*)((byte*)nativeCamera + 8);
			int key = (int)(Math.Sqrt(deltaY * deltaY + deltaX * deltaX + deltaZ * deltaZ) / (double)scale);
			if (key < 0)
			{
				key = 0;
			}
			return key;
		}

		/// <summary>
		/// Each matrix is 64 bytes, at 156, 220 and 284. 284 + 64 = 348 is the size passed in the
		/// constructor.
		/// </summary>
		internal unsafe CullingBuffer* WorldMatrixPtr()
		{
			return (CullingBuffer*)((byte*)nativeCamera + 156);
		}

		internal unsafe CullingBuffer* ViewMatrixPtr()
		{
			return (CullingBuffer*)((byte*)nativeCamera + 220);
		}

		internal unsafe CullingBuffer* ProjMatrixPtr()
		{
			return (CullingBuffer*)((byte*)nativeCamera + 284);
		}

		internal unsafe NativeViewMatrix* UpVectorPtr()
		{
			return (NativeViewMatrix*)((byte*)nativeCamera + 36);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
