using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Tests;

/// <summary>
/// A channel's table of function pointers, as the engine hands it over: the tests put their own
/// functions in the client slots and call what the channel put in the server slots, each of
/// which takes the table and one PDU.
/// </summary>
internal sealed unsafe class FunctionTable : IDisposable
{
    private readonly List<Delegate> functions = new();

    public FunctionTable(int slots)
    {
        Handle = Marshal.AllocHGlobal(slots * nint.Size);
        new Span<byte>((void*)Handle, slots * nint.Size).Clear();
    }

    public nint Handle { get; }

    public void Set<T>(int slot, T function) where T : Delegate
    {
        functions.Add(function);
        Marshal.WriteIntPtr(Handle, slot * nint.Size, Marshal.GetFunctionPointerForDelegate(function));
    }

    public uint Call<TPdu>(int slot, TPdu pdu) where TPdu : struct
    {
        var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<TPdu>());
        try
        {
            Marshal.StructureToPtr(pdu, ptr, false);
            return Call(slot, ptr);
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    public uint Call(int slot, nint data)
    {
        var function = (delegate* unmanaged[Cdecl]<nint, nint, uint>)Marshal.ReadIntPtr(Handle, slot * nint.Size);
        return function(Handle, data);
    }

    public void Dispose() => Marshal.FreeHGlobal(Handle);
}
