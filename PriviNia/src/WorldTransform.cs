/*
 * Owns a native 4x4 matrix that NativeModule creates and deletes. Alongside it, it keeps a managed
 * integer positioning value and an x, y, z position. Clear resets the native matrix to identity by
 * writing straight into native memory, and sets the managed fields back to zero. Call Clear only
 * before Dispose, because Dispose nulls the handle.
 */
using System;

namespace PriviNia
{
    public class WorldTransform : IDisposable
    {
        unsafe internal Matrix4x4Handle* MatrixHandle;
        private int positioning;
        private float x;
        private float y;
        private float z;
        unsafe public WorldTransform()
        {
            this.MatrixHandle = NativeModule._new_world_transform();
            this.positioning = 0;
            this.x = 0f;
            this.y = 0f;
            this.z = 0f;
        }

        private unsafe void _Dispose()
        {
            NativeModule._delete_world_transform(MatrixHandle);
            // Nulling the pointer after the native delete leaves no stale address on the object.
            MatrixHandle = null;
        }

        unsafe public void Clear()
        {
            // The handle is read as 16 contiguous floats. Indices 0, 5, 10 and 15 are the
            // diagonal, so setting them to 1 and the other twelve to 0 gives the identity in
            // either row- or column-major layout.
            float* matrix = (float*)this.MatrixHandle;
            matrix[14] = 0f;
            matrix[13] = 0f;
            matrix[12] = 0f;
            matrix[11] = 0f;
            matrix[9] = 0f;
            matrix[8] = 0f;
            matrix[7] = 0f;
            matrix[6] = 0f;
            matrix[4] = 0f;
            matrix[3] = 0f;
            matrix[2] = 0f;
            matrix[1] = 0f;
            matrix[15] = 1f;
            matrix[10] = 1f;
            matrix[5] = 1f;
            matrix[0] = 1f;
            this.positioning = 0;
            this.x = 0f;
            this.y = 0f;
            this.z = 0f;
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
