using System.Runtime.InteropServices;
using Daldevel.Rdp.Native;

namespace Daldevel.Rdp.Tests;

/// <summary>
/// The clipboard channel's own rules, driven through its function table as the engine drives it.
/// </summary>
public class ClipboardChannelTests
{
    private const int ServerCapabilities = 2, ClientCapabilities = 3, MonitorReady = 4, ClientFormatList = 6, ServerFormatList = 7,
        ServerFormatListResponse = 9, Slots = 24;

    private sealed class Channel : Cliprdr
    {
        public Channel(nint table) : base(table, new CliprdrSettings()) { }

        public int MonitorReadyCalls;
        public List<(uint id, string name)> ServerFormats;

        public void Send(uint[] formats, Func<uint, nint> names) => SendFormatList(formats, names);

        protected override ChannelError OnMonitorReady()
        {
            MonitorReadyCalls++;
            return ChannelError.Ok;
        }

        protected override void OnServerFormatList(CLIPRDR_FORMAT_LIST formatList)
        {
            ServerFormats = formatList.ToArray().Select(f => (f.FormatId, f.FormatName.FromCString())).ToList();
        }

        protected override ChannelError OnServerFormatDataRequest(CLIPRDR_FORMAT_DATA_REQUEST request) => ChannelError.Ok;

        protected override ChannelError OnServerFormatDataResponse(CLIPRDR_FORMAT_DATA_RESPONSE response) => ChannelError.Ok;
    }

    private static CLIPRDR_CAPABILITIES ServerCaps(nint generalSet) => new() { cCapabilitiesSets = 1, capabilitySets = generalSet };

    [Fact]
    public void ClientAdvertisesOnlyTheCapabilitiesTheServerHas()
    {
        using var table = new FunctionTable(Slots);
        var sentFlags = new List<uint>();
        table.Set<Cliprdr.Capabilities>(ClientCapabilities, (_, pdu) =>
        {
            var caps = Marshal.PtrToStructure<CLIPRDR_CAPABILITIES>(pdu);
            sentFlags.Add(Marshal.PtrToStructure<CLIPRDR_GENERAL_CAPABILITY_SET>(caps.capabilitySets).generalFlags);
            return 0;
        });
        var channel = new Channel(table.Handle);

        // long names, file streams without paths and locking; no huge files
        var general = new CLIPRDR_GENERAL_CAPABILITY_SET { capabilitySetType = 1, capabilitySetLength = 12, version = 2, generalFlags = 0x2 | 0x4 | 0x8 | 0x10 };
        var generalPtr = Marshal.AllocHGlobal(Marshal.SizeOf(general));
        Marshal.StructureToPtr(general, generalPtr, false);
        table.Call(ServerCapabilities, ServerCaps(generalPtr));
        Marshal.FreeHGlobal(generalPtr);

        Assert.Equal(0u, table.Call(MonitorReady, new CLIPRDR_MONITOR_READY()));
        Assert.Equal(new[] { 0x2u | 0x4 | 0x8 }, sentFlags);
        Assert.Equal(1, channel.MonitorReadyCalls);

        // a server that sent no capabilities gets none
        using var bare = new FunctionTable(Slots);
        bare.Set<Cliprdr.Capabilities>(ClientCapabilities, (_, pdu) =>
        {
            sentFlags.Add(Marshal.PtrToStructure<CLIPRDR_GENERAL_CAPABILITY_SET>(Marshal.PtrToStructure<CLIPRDR_CAPABILITIES>(pdu).capabilitySets).generalFlags);
            return 0;
        });
        _ = new Channel(bare.Handle);
        bare.Call(MonitorReady, new CLIPRDR_MONITOR_READY());
        Assert.Equal(0u, sentFlags[^1]);
    }

    [Fact]
    public void FormatListsCarryNamesOnlyForRegisteredFormats()
    {
        using var table = new FunctionTable(Slots);
        var sent = new List<(uint id, string name)>();
        table.Set<Cliprdr.FormatList>(ClientFormatList, (_, pdu) =>
        {
            var list = Marshal.PtrToStructure<CLIPRDR_FORMAT_LIST>(pdu);
            sent.AddRange(list.ToArray().Select(f => (f.FormatId, f.FormatName.FromCString())));
            return 0;
        });
        var channel = new Channel(table.Handle);
        using var html = new CString("HTML Format");
        using var text = new CString("Text");

        channel.Send(new uint[] { 13, 0xC004 }, id => id == 13 ? text.Handle : html.Handle);
        Assert.Equal(new[] { (13u, (string)null), (0xC004u, "HTML Format") }, sent);

        // once the server has answered a list, a client copy may be vetoed
        channel.OnBeforeClientCopy += () => false;
        channel.Send(new uint[] { 1 }, _ => IntPtr.Zero);
        Assert.Equal(3, sent.Count);
        table.Call(ServerFormatListResponse, new CLIPRDR_FORMAT_LIST_RESPONSE());
        channel.Send(new uint[] { 1 }, _ => IntPtr.Zero);
        Assert.Equal(3, sent.Count);
    }

    [Fact]
    public void ServerFormatListReachesTheChannelUnlessVetoed()
    {
        using var table = new FunctionTable(Slots);
        var channel = new Channel(table.Handle);
        using var name = new CString("Rich Text Format");
        var formats = Marshal.AllocHGlobal(2 * Marshal.SizeOf<CLIPRDR_FORMAT>());
        Marshal.StructureToPtr(new CLIPRDR_FORMAT(13), formats, false);
        Marshal.StructureToPtr(new CLIPRDR_FORMAT(0xC00A) { formatName = name.Handle }, formats + Marshal.SizeOf<CLIPRDR_FORMAT>(), false);
        var list = new CLIPRDR_FORMAT_LIST { numFormats = 2, formats = formats };

        table.Call(ServerFormatList, list);
        Assert.Equal(new[] { (13u, (string)null), (0xC00Au, "Rich Text Format") }, channel.ServerFormats);

        channel.ServerFormats = null;
        channel.OnBeforeServerCopy += () => false;
        table.Call(ServerFormatList, list);
        Assert.Null(channel.ServerFormats);
        Marshal.FreeHGlobal(formats);
    }
}
