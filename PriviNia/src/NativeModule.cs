using System;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;
using Direct3D;

/// <summary>
/// The native module's entry points: raw memory, the in-place set-up of the native blocks, and the
/// matrix helpers, which are handed to the D3DX stand-in.
/// </summary>
internal static unsafe class NativeModule
{
    internal static void* Allocate(uint size)
    {
        return (void*)Marshal.AllocHGlobal((int)size);
    }

    internal static void* AllocateArray(uint size)
    {
        return (void*)Marshal.AllocHGlobal((int)size);
    }

    internal static void Free(void* memory)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    internal static void FreeArray(float* memory)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    internal static void Sleep(uint milliseconds)
    {
        Thread.Sleep((int)milliseconds);
    }

    internal static NativeCamera* Construct(NativeCamera* camera)
    {
        *camera = default(NativeCamera);
        return camera;
    }

    internal static NativeBlock* Construct(NativeBlock* block)
    {
        *block = default(NativeBlock);
        return block;
    }

    internal static TextureHandle* Construct(TextureHandle* texture)
    {
        *texture = default(TextureHandle);
        return texture;
    }

    internal static void Destruct(NativeCamera* camera)
    {
    }

    internal static void Destruct(NativeBlock* block)
    {
    }

    internal static void Destruct(TextureHandle* texture)
    {
    }

    internal static void MatrixPerspectiveFovRH(CullingBuffer* o, float fovY, float aspect, float zn, float zf)
    {
        *(Matrix4x4*)o = D3DX.MatrixPerspectiveFovRH(fovY, aspect, zn, zf);
    }

    internal static void MatrixOrthoRH(CullingBuffer* o, float w, float h, float zn, float zf)
    {
        *(Matrix4x4*)o = D3DX.MatrixOrthoRH(w, h, zn, zf);
    }

    internal static void MatrixLookAtRH(CullingBuffer* o, NativeViewMatrix* eye, NativeViewMatrix* at, NativeViewMatrix* up)
    {
        *(Matrix4x4*)o = D3DX.MatrixLookAtRH(*(Vector3*)eye, *(Vector3*)at, *(Vector3*)up);
    }

    internal static Matrix4x4Handle* _new_world_transform()
    {
        Matrix4x4Handle* matrix = (Matrix4x4Handle*)Marshal.AllocHGlobal(sizeof(Matrix4x4Handle));
        *(Matrix4x4*)matrix = Matrix4x4.Identity;
        return matrix;
    }

    internal static void _delete_world_transform(Matrix4x4Handle* matrix)
    {
        Marshal.FreeHGlobal((IntPtr)matrix);
    }
}

/// <summary>
/// The camera block: eye − centre at +0, look-at − centre at +12, view z at +24, up at +36, right
/// at +48, and the world, view and projection matrices at +156, +220 and +284.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 348)]
internal struct NativeCamera { }

/// <summary>
/// A 4×4 float matrix, laid out as Matrix4x4; so is Matrix4x4Handle.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct CullingBuffer { }

[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct Matrix4x4Handle { }

/// <summary>
/// Three floats: a point or a direction.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct NativeViewMatrix { }

/// <summary>
/// Holds the device's native pointer.
/// </summary>
internal struct NativeDevice
{
    internal nint NativePointer;
}

/// <summary>
/// The begin pointer, an int at +0, and the end pointer, an int at +4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeRange { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct NativeBlock { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct TextureHandle { }

// The handle types that no code reads.
internal struct DeviceInfo { }
internal struct NativeRenderState { }
internal struct NativeVertexBuffer { }
internal struct NativeIndexBuffer { }
internal struct NativeTexture { }
internal struct NativeShader { }
internal struct NativeSurface { }
internal struct NativeGraph { }
