using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Saves a PDFium document into a stream through FPDF_SaveAsCopy.
/// </summary>
internal static class PdfiumSaver
{
    public static unsafe bool Save(nint document, Stream output, uint flags)
    {
        var target = GCHandle.Alloc(output);
        try
        {
            var writer = new NativeHandleSlot
            {
                Id = 1,
                Handle = (nint)(delegate* unmanaged[Cdecl]<NativeHandleSlot*, nint, CULong, int>)&WriteBlock,
                Context = GCHandle.ToIntPtr(target),
            };
            return NativeApi.FPDF_SaveAsCopy(document, ref writer, flags);
        }
        finally
        {
            target.Free();
        }
    }

    /// <summary>PDFium's write callback: 1 when the block was written, 0 on failure.</summary>
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    private static unsafe int WriteBlock(NativeHandleSlot* writer, nint data, CULong size)
    {
        try
        {
            var stream = (Stream)GCHandle.FromIntPtr(writer->Context).Target!;
            stream.Write(new ReadOnlySpan<byte>((void*)data, checked((int)size.Value)));
            return 1;
        }
        catch
        {
            return 0;
        }
    }
}
