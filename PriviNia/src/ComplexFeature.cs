/*
 * Abstract feature that adds an optional world transform and blending settings, both null until
 * set, and clears its tag on disposal before Feature's own cleanup.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace PriviNia
{
	public abstract class ComplexFeature : Feature
	{
		protected WorldTransform worldTransform;

		protected Blending blending;

		public ComplexFeature()
		{
			// If the field setup throws, the finally block runs base disposal on the partly built
			// object.
			bool initialized = false;
			try
			{
				worldTransform = null;
				blending = null;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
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

		private void ClearTag()
		{
			this.Tag = null;
		}

		/// <summary>
		/// base.Dispose(true) sits in a finally block, so the base cleanup runs even if clearing
		/// the tag throws; with disposing false, the call passes straight to the base.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ClearTag();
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
