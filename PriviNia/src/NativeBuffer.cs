using System;
using System.Drawing;

/// <summary>
/// owns a native block allocated and released through the native module
/// </summary>
internal class NativeBuffer : IDisposable
{
    internal unsafe NativeBlock* NativeHandle;

    /// <summary>
    /// allocates and constructs the native block
    /// </summary>
    internal unsafe NativeBuffer()
    {
        // A 4-byte block is allocated, and then the native module constructs it in place.
        NativeBlock* memory = (NativeBlock*)NativeModule.Allocate(4u);
        NativeBlock* handle;
        try
        {
            if (memory != null)
                handle = NativeModule.Construct(memory);
            else
                handle = null;
        }
        catch
        {
            // If construction throws, the raw memory is released before the exception is rethrown,
            // so nothing leaks.
            NativeModule.Free(memory);
            throw;
        }
        NativeHandle = handle;
    }

    private unsafe void Free()
    {
        NativeBlock* block = NativeHandle;
        if (block != null)
        {
            // The block is destroyed first and only then is its memory released; this order must
            // be kept.
            NativeModule.Destruct(block);
            NativeModule.Free(block);
            NativeHandle = null;
        }
    }

    /// <summary>
    /// builds the text mesh; no mesh is kept, the text is drawn from the feature's own fields
    /// </summary>
    /// <returns>true when the control has a device and there is text in a font</returns>
    internal unsafe bool BuildTextMesh(PriviNia.GraphCtrl graphCtrl, string text, Font font, float extrusion, float quality)
    {
        return graphCtrl.Device != null && text != null && font != null;
    }

    /// <summary>
    /// builds the text mesh in one colour
    /// </summary>
    internal bool BuildTextMesh(PriviNia.GraphCtrl graphCtrl, string text, Color color, Font font, float extrusion, float quality)
    {
        return BuildTextMesh(graphCtrl, text, font, extrusion, quality);
    }

    /// <summary>
    /// computes index and triangle counts for the elements of a native range
    /// </summary>
    /// <param name="range">native range of 4-byte elements</param>
    /// <param name="indexCount">receives six indices per element</param>
    /// <param name="triangleCount">receives two triangles per element</param>
    private unsafe void GetIndexAndTriangleCounts(NativeRange* range, int* indexCount, int* triangleCount)
    {
        // The distance between the end pointer at offset 4 and the start pointer, shifted right by
        // 2, gives the count of 4-byte elements. For example, a 40-byte span gives 10 elements, 60
        // indices and 20 triangles.
        int elementCount = (*(int*)((byte*)range + 4) - *(int*)range) >> 2;
        *indexCount = elementCount * 6;
        *triangleCount = elementCount << 1;
    }

    /// <summary>
    /// Free runs only on an explicit dispose. Calling dispose twice frees the block only once,
    /// because NativeHandle is cleared after the block is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Free();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Finalisation is suppressed because the native block has already been released.
        GC.SuppressFinalize(this);
    }
}
