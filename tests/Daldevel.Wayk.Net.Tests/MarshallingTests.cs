using System.Runtime.InteropServices;
using Daldevel.Wayk.Native;
using Daldevel.Wayk.Net;

namespace Daldevel.Wayk.Net.Tests;

/// <summary>
/// What runs without libDaldevelWayk: the helpers that carry arguments to it and the status codes
/// it answers with.
/// </summary>
public class MarshallingTests
{
    [Fact]
    public void Utf8StringsCrossNulTerminatedAndReadBack()
    {
        using var native = new NativeUtf8String("héllo");
        Assert.Equal(6, native.Length);
        Assert.Equal(0, Marshal.ReadByte(native.Handle, native.Length));
        Assert.Equal("héllo", WaykMarshaller.GetUtf8String(native));

        using var empty = new NativeUtf8String("");
        Assert.Equal("", WaykMarshaller.GetUtf8String(empty));
        using var none = new NativeUtf8String(null);
        Assert.Equal(IntPtr.Zero, (IntPtr)none);
        Assert.Null(WaykMarshaller.GetUtf8String(none));

        native.Dispose();
        Assert.Equal(IntPtr.Zero, native.Handle);
    }

    [Fact]
    public void StructuresAndGuidsConvertBothWays()
    {
        Assert.Null(WaykMarshaller.PtrToStructure<NativeNowInputActionDef>(IntPtr.Zero));
        var block = Marshal.AllocHGlobal(Marshal.SizeOf<NativeNowInputActionDef>());
        try
        {
            Marshal.StructureToPtr(new NativeNowInputActionDef { code = (NowInputAction)5, flags = (NowInputActionFlags)1 }, block, false);
            var def = WaykMarshaller.PtrToStructure<NativeNowInputActionDef>(block).Value;
            Assert.Equal((NowInputAction)5, def.code);
            Assert.Equal((NowInputActionFlags)1, def.flags);
        }
        finally
        {
            Marshal.FreeHGlobal(block);
        }

        var guid = new Guid("00112233-4455-6677-8899-aabbccddeeff");
        var native = guid.ToGUID();
        Assert.Equal(0x00112233u, native.data1);
        Assert.Equal(0x4455, native.data2);
        Assert.Equal(new byte[] { 0x88, 0x99, 0xaa, 0xbb, 0xcc, 0xdd, 0xee, 0xff }, native.data4);
        Assert.Equal(guid, native.ToGuid());
    }

    [Fact]
    public void ClipboardMessageUnionLoadsWithEachVariantAtItsNativeOffsets()
    {
        Assert.Equal(67592, Marshal.SizeOf<NowClipboardMsg>());
        Assert.Equal(67592, Marshal.SizeOf<NowClipboardFormatListReqMsg>());
        Assert.Equal(4, (int)Marshal.OffsetOf<NowClipboardFormatList>("items"));

        var msg = new NowClipboardMsg();
        msg.formatDataRsp = new NowClipboardFormatDataRspMsg { subtype = 4, flags = 1, sequenceId = 9, formatId = 13, formatSize = 5, formatData = (IntPtr)0x1234 };
        Assert.Equal(4, msg.header.subtype);
        Assert.Equal(9, msg.formatDataReq.sequenceId);

        var size = Marshal.SizeOf<NowClipboardMsg>();
        var block = Marshal.AllocHGlobal(size);
        var copy = Marshal.AllocHGlobal(size);
        try
        {
            msg.formatListReq.subtype = 1;
            msg.formatListReq.formats.count = 1;
            Marshal.StructureToPtr(msg, block, false);
            var def = new NowClipboardFormatDef { id = 7, name = new NowString256 { len = 4, str = new byte[256] } };
            "Text"u8.CopyTo(def.name.str);
            Marshal.StructureToPtr(def, block + 8, false);

            Marshal.StructureToPtr(Marshal.PtrToStructure<NowClipboardMsg>(block), copy, false);
            var list = Marshal.PtrToStructure<NowClipboardFormatListReqMsg>(copy);
            Assert.Equal(1, list.subtype);
            Assert.Equal(1, list.formats.count);
            var first = Marshal.PtrToStructure<NowClipboardFormatDef>(copy + 8);
            Assert.Equal(7u, first.id);
            Assert.Equal("Text", (string)first.name);
        }
        finally
        {
            Marshal.FreeHGlobal(block);
            Marshal.FreeHGlobal(copy);
        }
    }

    [Fact]
    public void TypedParametersArePackedBackToBack()
    {
        var parameters = new NowMultiTypedParameter(new NowTypedParameter[] { 7, "hé", (IntPtr)0x1234, 0xFFFFFFFFu });
        var ptr = parameters.Ptr;

        Assert.Equal(7, Marshal.ReadInt32(ptr, 0));
        Assert.Equal("hé", WaykMarshaller.GetUtf8String(Marshal.ReadIntPtr(ptr, 4)));
        Assert.Equal((IntPtr)0x1234, Marshal.ReadIntPtr(ptr, 4 + IntPtr.Size));
        Assert.Equal(-1, Marshal.ReadInt32(ptr, 4 + 2 * IntPtr.Size));

        parameters.Dispose();
        parameters.Dispose();
        Assert.Throws<Exception>(() => parameters.Ptr);
    }

    [Fact]
    public void StatusCodesSplitIntoLevelTypeAndCode()
    {
        var auth = new NowStatus(NowStatus.NSTATUS_AUTH_TIMEOUT);
        Assert.Equal(0x80170001u, NowStatus.NSTATUS_AUTH_TIMEOUT);
        Assert.Equal(NowStatus.NSTATUS_ERROR, auth.Level);
        Assert.Equal(NowStatus.NSTATUS_AUTH_TYPE, auth.Type);
        Assert.Equal(1, auth.Code);
        Assert.False(NowStatus.Succeeded(NowStatus.NSTATUS_AUTH_TIMEOUT));

        var disconnect = new NowStatus(NowStatus.NSTATUS_DISCONNECT_BY_REMOTE_USER);
        Assert.Equal(0x00010002u, NowStatus.NSTATUS_DISCONNECT_BY_REMOTE_USER);
        Assert.Equal(NowStatus.NSTATUS_DISCONNECT_TYPE, disconnect.Type);
        Assert.True(NowStatus.Succeeded(NowStatus.NSTATUS_DISCONNECT_BY_REMOTE_USER));
    }
}
