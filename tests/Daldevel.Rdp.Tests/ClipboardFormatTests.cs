using System.Runtime.InteropServices;
using System.Text;
using Daldevel.Rdp.Native;

namespace Daldevel.Rdp.Tests;

/// <summary>
/// How clipboard data is mapped between the server's formats and the Mac's.
/// </summary>
public class ClipboardFormatTests
{
    private const int ClientFileContentsRequest = 18;

    [Fact]
    public void ConversionsAreFoundFromEitherSide()
    {
        var formatters = new ClipboardFormatters();
        ConversionFunction first = (_, _, _) => ClipboardBuffer.WithLength(1);
        ConversionFunction second = (_, _, _) => ClipboardBuffer.WithLength(2);
        formatters.SetConversionFunction(1, 100, first);
        formatters.SetConversionFunction(13, 100, first);
        formatters.SetConversionFunction(13, 101, first);
        formatters.SetConversionFunction(13, 101, second);

        Assert.Equal(new uint[] { 100, 101 }, formatters.GetConversionsFrom(13).Order());
        Assert.Equal(new uint[] { 1, 13 }, formatters.GetConversionsTo(100).Order());
        Assert.Equal(3, formatters.GetConversions().Count());
        Assert.False(formatters.TryGetConversionFunction(100, 13, out _));

        Assert.True(formatters.TryGetConversionFunction(13, 101, out var convert));
        using var converted = formatters.InvokeConversionFunction(13, IntPtr.Zero, 0, convert);
        Assert.Equal(2u, converted.Length);
    }

    [Fact]
    public void HtmlFormatHeaderPointsAtTheHtmlInUtf8Bytes()
    {
        var text = CfHtmlFormat.Create("<b>café</b>");
        var bytes = Encoding.UTF8.GetBytes(text);
        var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        try
        {
            Assert.True(CfHtmlFormat.TryFromBytes(handle.AddrOfPinnedObject(), (uint)bytes.Length, out var format));
            Assert.Equal(bytes.Length, format.EndHtml);
            var html = Encoding.UTF8.GetString(bytes, format.StartHtml, format.EndHtml - format.StartHtml);
            Assert.Equal("<html><body><!--StartFragment--><b>café</b><!--EndFragment--></body></html>", html);
        }
        finally
        {
            handle.Free();
        }

        var noEnd = Encoding.UTF8.GetBytes("Version:0.9\r\nStartHTML:0000000040\r\n<html></html>");
        var pinned = GCHandle.Alloc(noEnd, GCHandleType.Pinned);
        Assert.False(CfHtmlFormat.TryFromBytes(pinned.AddrOfPinnedObject(), (uint)noEnd.Length, out _));
        pinned.Free();
    }

    private sealed class Channel : Cliprdr
    {
        public Channel(nint table) : base(table, new CliprdrSettings()) { }
        protected override ChannelError OnMonitorReady() => ChannelError.Ok;
        protected override void OnServerFormatList(CLIPRDR_FORMAT_LIST formatList) { }
        protected override ChannelError OnServerFormatDataRequest(CLIPRDR_FORMAT_DATA_REQUEST request) => ChannelError.Ok;
        protected override ChannelError OnServerFormatDataResponse(CLIPRDR_FORMAT_DATA_RESPONSE response) => ChannelError.Ok;
    }

    private static nint FileGroupDescriptor(params (string name, uint attributes, ulong? size)[] files)
    {
        var size = Marshal.SizeOf<CLIPRDR_FILEDESCRIPTOR>();
        var data = Marshal.AllocHGlobal(sizeof(uint) + files.Length * size);
        Marshal.WriteInt32(data, files.Length);
        for (var i = 0; i < files.Length; i++)
        {
            var name = new byte[520];
            Encoding.Unicode.GetBytes(files[i].name).CopyTo(name, 0);
            var descriptor = new CLIPRDR_FILEDESCRIPTOR
            {
                flags = files[i].size is null ? 0 : NativeRdp.Ffi.FD_FILESIZE,
                reserved1 = new byte[32],
                reserved2 = new byte[16],
                fileAttributes = files[i].attributes,
                fileSizeLow = (uint)(files[i].size ?? 0),
                fileName = name,
            };
            Marshal.StructureToPtr(descriptor, data + sizeof(uint) + i * size, false);
        }

        return data;
    }

    [Fact]
    public void ServerFilesAreFetchedIntoOneFolder()
    {
        var contents = new Dictionary<uint, byte[]> { [1] = "hello"u8.ToArray(), [2] = "second file"u8.ToArray() };
        using var table = new FunctionTable(24);
        PasteboardFileRequestContainer container = null;
        var requests = new List<(uint index, uint flags)>();

        // the server answers each request at once: a size, or the asked range
        table.Set<Cliprdr.FileContentsRequest>(ClientFileContentsRequest, (_, pdu) =>
        {
            var request = Marshal.PtrToStructure<CLIPRDR_FILE_CONTENTS_REQUEST>(pdu);
            requests.Add((request.listIndex, request.dwFlags));
            var file = contents[request.listIndex];
            var answer = request.dwFlags == 1 ? BitConverter.GetBytes((ulong)file.Length) : file.AsSpan((int)request.nPositionLow, (int)request.cbRequested).ToArray();
            var data = Marshal.AllocHGlobal(answer.Length);
            Marshal.Copy(answer, 0, data, answer.Length);
            container.Requests.Single(r => r.StreamId == request.streamId).OnFileContentsResponse(new CLIPRDR_FILE_CONTENTS_RESPONSE
            {
                common = new() { msgFlags = 1 },
                streamId = request.streamId,
                cbRequested = (uint)answer.Length,
                requestedData = data,
            });
            Marshal.FreeHGlobal(data);
            return 0;
        });

        var descriptors = FileGroupDescriptor(("docs", NativeRdp.Ffi.FILE_ATTRIBUTE_DIRECTORY, null), (@"docs\a.txt", 0, 5), ("b.txt", 0, null));
        Assert.True(ClipboardBufferFileRequest.TryFromFileGroupDescriptor(descriptors, 4 + 3 * 592u, new Channel(table.Handle), out var fileRequest));
        container = fileRequest.FileRequestContainer;

        var plist = new System.Xml.XmlDocument();
        plist.LoadXml(Marshal.PtrToStringUTF8(fileRequest.Handle, (int)fileRequest.Length));
        var paths = plist.SelectNodes("//array/string").Cast<System.Xml.XmlNode>().Select(n => n.InnerText).ToArray();
        Assert.Equal(new[] { Path.Combine(container.Directory, "docs"), Path.Combine(container.Directory, "b.txt") }, paths);

        Assert.True(container.Init());
        container.Dispose();
        Assert.Equal("hello", File.ReadAllText(Path.Combine(container.Directory, "docs", "a.txt")));
        Assert.Equal("second file", File.ReadAllText(Path.Combine(container.Directory, "b.txt")));
        Assert.Equal(new[] { (1u, 2u), (2u, 1u), (2u, 2u) }, requests);

        Directory.Delete(container.Directory, true);
        Marshal.FreeHGlobal(descriptors);
        fileRequest.Dispose();

        var escaping = FileGroupDescriptor((@"..\outside.txt", 0, 1));
        Assert.False(ClipboardBufferFileRequest.TryFromFileGroupDescriptor(escaping, 4 + 592, new Channel(table.Handle), out _));
        Marshal.FreeHGlobal(escaping);
    }
}
