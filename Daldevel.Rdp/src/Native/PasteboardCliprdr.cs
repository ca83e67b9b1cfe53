/*
 * Bridges the macOS pasteboard and an RDP clipboard channel in both directions. When the local
 * pasteboard changes, a format list is built from the pasteboard types plus every format the
 * registered converters can produce from them, and server data requests are answered by reading
 * the pasteboard on the main thread, converting, and caching the result until the next local
 * change. When the server announces formats, the pasteboard gets a lazily rendered item whose
 * promised types block on a data request when read; file lists are instead fetched at once. The
 * cached client buffer, the server format mapping, renderData with dataReadyEvent, and
 * ignoreNextUpdate are state shared between the channel callbacks and the pasteboard callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using AppKit;
using Daldevel.NativeSessions;
using Foundation;
using MobileCoreServices;

namespace Daldevel.Rdp.Native
{
    internal class PasteboardCliprdr : Cliprdr
    {
        /// <summary>
        /// Names of the Windows clipboard formats handled here. Each is passed to
        /// Clipboard.RegisterFormat to get the local numeric id that the converters and format
        /// lists use.
        /// </summary>
        private const string DIB_FORMAT = "CF_DIB";
        private const string CF_TEXT = "CF_TEXT";
        private const string CF_UNICODETEXT = "CF_UNICODETEXT";
        private const string HTML_FORMAT = "HTML Format";
        private const string RICH_TEXT_FORMAT = "Rich Text Format";
        private const string FileGroupDescriptorW = "FileGroupDescriptorW";
        private const string FileContents = "FileContents";
        
        // UTI strings
        private const string public_html = "public.html";
        private const string public_rtf = "public.rtf";
        private const string public_tiff = "public.tiff";
        private const string public_utf8 = "public.utf8-plain-text";
        private const string public_utf16 = "public.utf16-plain-text";
        private const string public_utf16_external = "public.utf16-external-plain-text";
        private const string public_file_url = "public.file-url";

        // NSPasteboard Types
        // https://developer.apple.com/documentation/appkit/nspasteboard/pasteboardtype?language=objc
        private const string NSFilenamesPboardType = "NSFilenamesPboardType";
        
        /// <summary>
        /// Format name that SendFormatList looks for after custom UTIs are mapped back to names.
        /// OnServerFormatList adds it as the UTI com.daldevel.rdp.dev-serverfilelist whenever a
        /// file list is offered. Traced through CfFormatStringForUti, that UTI turns back into
        /// exactly this string.
        /// </summary>
        private const string ServerFileListSentinal = "DEV_SERVERFILELIST";
        /// <summary>
        /// Pasteboard type built from the legacy NSFilenamesPboardType tag. It is registered as a
        /// second file-list source and target next to NSFilenamesPboardType, and it is the only
        /// type declared when server files are placed on the pasteboard.
        /// </summary>
        private readonly string dynamicFileList = UTType.CreatePreferredIdentifier(UTType.TagClassNSPboardType, "NSFilenamesPboardType", UTType.Data);
        
        /// <summary>
        /// Signaled by OnServerFormatDataResponse and waited on by the thread that sent the
        /// matching format data request. Each requester resets it before sending, so a Set left
        /// over from an earlier response does not satisfy a new wait.
        /// </summary>
        private readonly ManualResetEventSlim dataReadyEvent = new ManualResetEventSlim();
        private readonly Clipboard clipboard;
        /// <summary>
        /// Local format ids read from the pasteboard in the last SendFormatList call.
        /// OnServerFormatDataRequest checks against this list to decide which source formats can
        /// answer a request.
        /// </summary>
        private readonly List<uint> clientFormats = new List<uint>();

        /// <summary>
        /// Pasteboard change count last seen. UpdateClipboard compares against it to decide whether
        /// a notification means new local content.
        /// </summary>
        private uint changeCount;
        /// <summary>
        /// Converted client data kept between server data requests. It is replaced only through the
        /// CurrentClientClipBuffer setter, which disposes the previous buffer.
        /// </summary>
        private ClipboardBuffer currentClientClipBuffer = ClipboardBuffer.Empty();
        private ClipboardFormatters formatters = new();
        /// <summary>
        /// Pending file transfers for server files currently on the pasteboard.
        /// OnServerFileContentsResponse routes streamed responses to them by stream id.
        /// </summary>
        private PasteboardFileRequestContainer currentServerFiles;
        /// <summary>
        /// Set just before the client writes server formats to the pasteboard, so the change
        /// notification that write causes is not sent back to the server as a new copy.
        /// </summary>
        private bool ignoreNextUpdate;

        /// <summary>
        /// Data provider for the promised pasteboard item. Only one exists at a time; it is
        /// unhooked and disposed before a new server format list is published.
        /// </summary>
        private PasteboardItemProvider provider;
        /// <summary>
        /// Raw bytes of the latest server format data response. It is filled on the channel thread
        /// and read by whichever thread waited on dataReadyEvent.
        /// </summary>
        private ClipboardBuffer renderData = ClipboardBuffer.Empty();
        /// <summary>
        /// Pairs of server format id (From) and local registered id (To) for the server's last
        /// format list. Standard formats map to themselves; named formats map to a local id
        /// registered from the name.
        /// </summary>
        private ClipboardFormatterKey[] serverFormats = Array.Empty<ClipboardFormatterKey>();
        /// <summary>
        /// Tick count when server formats were last written to the pasteboard. A render soon after
        /// this counts as automated in Provider_OnRenderClipboard.
        /// </summary>
        private long pasteboardWrittenAt;
        /// <summary>
        /// Tick count of the last automated render that timed out. A later render within the
        /// threshold also gets the short timeout.
        /// </summary>
        private long lastAutomatedTimeoutAt;

        /// <summary>
        /// Ids below CF_MAX are the predefined Windows formats; anything at or above it is a
        /// registered name whose id is only meaningful locally.
        /// </summary>
        private bool IsCfStandardFormat(uint formatId)
        {
            return formatId < (uint)CliprdrFormatID.CF_MAX;
        }

        /// <summary>
        /// Pasteboard types with this prefix carry Windows format names that have no native UTI,
        /// such as com.daldevel.rdp.cf-unicodetext.
        /// </summary>
        private bool IsCustomUti(string uti)
        {
            return uti.StartsWith("com.daldevel.rdp.");
        }

        /// <summary>
        /// Inverse of UtiStringForCfFormat: keeps the text after the last dot, turns dashes into
        /// underscores and upper-cases it. For example, com.daldevel.rdp.cf-unicodetext gives
        /// CF_UNICODETEXT.
        /// </summary>
        private string CfFormatStringForUti(string uti)
        {
            var format = uti.Substring(uti.LastIndexOf('.') + 1);
            return format.Replace('-', '_').ToUpper();
        }

        /// <summary>
        /// Builds the custom UTI for a Windows format name: underscores become dashes and the text
        /// is lower-cased before the prefix is added. For example, CF_TEXT gives
        /// com.daldevel.rdp.cf-text.
        /// </summary>
        private string UtiStringForCfFormat(string cfFormat)
        {
            var format = cfFormat.Replace('_', '-').ToLower();
            return UtiString(format);
        }

        private string UtiString(string format)
        {
            return "com.daldevel.rdp." + format;
        }

        /// <summary>
        /// Setting this disposes the buffer it replaces, and a null value becomes an empty buffer,
        /// so readers can check HasData without a null test.
        /// </summary>
        private ClipboardBuffer CurrentClientClipBuffer
        {
            get
            {
                return currentClientClipBuffer;
            }

            set
            {
                currentClientClipBuffer?.Dispose();
                currentClientClipBuffer = value ?? ClipboardBuffer.Empty();
            }
        }

        /// <summary>
        /// Source format id that the cached CurrentClientClipBuffer was read from; 0 means nothing
        /// is cached.
        /// </summary>
        private uint CurrentClientClipFormat
        {
            get; set;
        }

        internal Clipboard Clipboard => clipboard;

        internal ManualResetEventSlim DataReadyEvent => dataReadyEvent;

        /// <summary>
        /// Process-wide pasteboard monitor shared by every instance. Handlers are added to and
        /// removed from its OnPasteboardChanged event.
        /// </summary>
        internal PasteboardMonitor Monitor => PasteboardMonitor.Instance;

        /// <summary>
        /// Snapshots the monitor's change count so the first later notification is compared against
        /// the state at construction. Converters are registered up front according to the enabled
        /// format settings.
        /// </summary>
        public PasteboardCliprdr(IntPtr cliprdr, CliprdrSettings settings)
            : base(cliprdr, settings)
        {
            changeCount = Monitor.ChangeCount;
            clipboard = new Clipboard();
            RegisterFormatters(settings);
        }

        /// <summary>
        /// Sent on monitor ready and on every local pasteboard change. It clears the cached client
        /// data first, so a server request after a new copy always reads the pasteboard again.
        /// </summary>
        private void SendFormatList()
        {
            // reset the current buffer
            CurrentClientClipFormat = 0;
            CurrentClientClipBuffer = null;
            
            clientFormats.Clear();
            var formats = Enumerable.Empty<uint>();

            // Only reading the pasteboard happens on the main thread. The LINQ query is deferred,
            // so the filtering, the custom UTI mapping and the RegisterFormat calls run later,
            // when AddRange enumerates formats on the calling thread.
            MainThread.InvokeOnMainThread(() =>
            {
                // With an empty pasteboard a failure is raised and formats stays empty, yet
                // execution goes on, so an empty format list is still sent to the server.
                if (!Monitor.Pasteboard.PasteboardItems.Any())
                {
                    RaiseOnClipboardOperationFailed(ClipboardOperation.ClientCopy, ClipboardFailureEventArgs.FailureReason.NoData);
                    return;
                }

                // Null and empty types are dropped, and so is every type starting with "dyn".
                var utis = Monitor.Pasteboard.Types.Where(uti => !string.IsNullOrEmpty(uti) && !uti.StartsWith("dyn"));
                
                // map custom types to CF_*** formats
                utis = utis.Select(uti => IsCustomUti(uti) ? CfFormatStringForUti(uti) : uti);

                // The sentinel shows that this pasteboard content was placed here from a server
                // file list. In that case the NSFilenamesPboardType entry is dropped from the
                // names to advertise, while the sentinel name itself stays in the sequence.
                if (utis.Contains(ServerFileListSentinal))
                {
                    // we obviously don't want to advertise NSFilenamesPboardType as a format.
                    // we'll use this format to determine what is in the pasteboard, but it should not be
                    // included in the format list.
                    utis = utis.Where(x => x != NSFilenamesPboardType);
                }

                // Format ids of 0 are filtered out, so a type that cannot be registered is not
                // advertised.
                formats = utis.Select(type => Clipboard.RegisterFormat(type)).Where(id => id != 0);
            });

            // add the CF_FORMATS that can be produced from the supported scratch types
            clientFormats.AddRange(formats);

            // Only predefined formats are advertised as they are. Registered non-standard ids
            // reach the server only through the formats that converters produce from them.
            var hostFormats = clientFormats.Where(id => IsCfStandardFormat(id));

            // the scratch types can be promoted to their converted CF_FORMATS.
            var pacFormats = clientFormats.SelectMany(clientFormat => formatters.GetConversionsFrom(clientFormat));
            
            // Distinct drops overlaps, for example CF_UNICODETEXT present natively and also
            // produced from public.utf8-plain-text.
            var uniqueFormats = hostFormats.Concat(pacFormats).Distinct().ToList();

            // if both text types are available, only CF_UNICODETEXT is advertised.
            if (uniqueFormats.Contains((uint)CliprdrFormatID.CF_UNICODETEXT) && uniqueFormats.Contains((uint)CliprdrFormatID.CF_TEXT))
                uniqueFormats.Remove((uint)CliprdrFormatID.CF_TEXT);

            // FileGroupDescriptorW is a clipboard descriptor
            if (uniqueFormats.Contains(clipboard.RegisterFormat(FileGroupDescriptorW)))
                uniqueFormats.Add(clipboard.RegisterFormat(FileContents));

            // A channel failure and any other exception are both turned into ClientCopy failure
            // events rather than being rethrown to the caller.
            try
            {
                // Clipboard.GetFormatNamePtr is handed over so the base class can attach names to
                // the registered, non-standard ids.
                SendFormatList(uniqueFormats, Clipboard.GetFormatNamePtr);
            }
            catch (ChannelException)
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ClientCopy, ClipboardFailureEventArgs.FailureReason.ChannelError);
            }
            catch
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ClientCopy, ClipboardFailureEventArgs.FailureReason.Unknown);
            }
        }

        /// <summary>
        /// Each registration is a directed edge from a source format to a target format. Edges in
        /// both directions let the same converter serve client copies and server copies. Both
        /// CF_DIB and CF_DIBV5 lead to TIFF, while TIFF leads back only to CF_DIB.
        /// </summary>
        private void RegisterFormatters(CliprdrSettings settings)
        {
            if (settings.SupportPlainText)
            {
                RegisterFormatter(CF_TEXT, public_utf8, ToUtf8);
                RegisterFormatter(public_utf8, CF_TEXT, ToCfText);
            }

            if (settings.SupportUnicodeText)
            {
                RegisterFormatter(CF_TEXT, public_utf16, ToUtf16);
                RegisterFormatter(CF_UNICODETEXT, public_utf8, ToUtf8);
                RegisterFormatter(CF_UNICODETEXT, public_utf16, ToUtf16);
                RegisterFormatter(public_utf8, CF_UNICODETEXT, ToCfUnicodeText);
                RegisterFormatter(public_utf16_external, CF_UNICODETEXT, ToCfUnicodeText);
            }

            if (settings.SupportRichText)
            {
                RegisterFormatter(public_rtf, RICH_TEXT_FORMAT, ToRichText);
                RegisterFormatter(RICH_TEXT_FORMAT, public_rtf, ToRichText);
            }

            if (settings.SupportHtml)
            {
                RegisterFormatter(HTML_FORMAT, public_html, ToHtml);
                RegisterFormatter(public_html, HTML_FORMAT, ToHtml);
            }

            if (settings.SupportBitmap)
            {
                RegisterFormatter(DIB_FORMAT, public_tiff, ToTiff);       // CF_DIB -> public.tiff
                RegisterFormatter((uint)CliprdrFormatID.CF_DIBV5, public_tiff, ToTiff); // CF_DIBV5 -> public.tiff
                RegisterFormatter(public_tiff, DIB_FORMAT, ToDib);        // public.tiff -> CF_DIB
            }

            if (settings.SupportFileTransfer)
            {
                RegisterFormatter(FileGroupDescriptorW, NSFilenamesPboardType, ToFilenames);
                RegisterFormatter(FileGroupDescriptorW, dynamicFileList, ToFilenames);
                RegisterFormatter(NSFilenamesPboardType, FileGroupDescriptorW, ToFileGroupDescriptor);
                RegisterFormatter(dynamicFileList, FileGroupDescriptorW, ToFileGroupDescriptor);
            }
        }

        /// <summary>
        /// Registers both names and skips the edge when either id is 0. A format that fails to
        /// register therefore never shows up in the conversions.
        /// </summary>
        private void RegisterFormatter(string from, string to, ConversionFunction formatter)
        {
            var fromId = Clipboard.RegisterFormat(from);
            var toId = Clipboard.RegisterFormat(to);

            if (fromId > 0 && toId > 0)
            {
                formatters.SetConversionFunction(fromId, toId, formatter);
            }
        }

        /// <summary>
        /// Overload for a source that is already a numeric id, used for CF_DIBV5, which has no name
        /// constant here.
        /// </summary>
        private void RegisterFormatter(uint fromId, string to, ConversionFunction formatter)
        {
            var toId = Clipboard.RegisterFormat(to);

            if (fromId > 0 && toId > 0)
            {
                formatters.SetConversionFunction(fromId, toId, formatter);
            }
        }

        // public.utf8-plain-text
        private unsafe ClipboardBuffer ToUtf8(uint from, IntPtr srcData, uint size)
        {
            // An unsupported source format leaves this empty buffer as the result, which callers
            // treat as a failed conversion.
            var clipboardBuffer = ClipboardBuffer.Empty();
            var data = new Span<byte>(srcData.ToPointer(), (int)size);
            string result = null;

            if (from == (uint)CliprdrFormatID.CF_UNICODETEXT)
            {
                // CF_UNICODETEXT arrives as UTF-16LE, so Encoding.Unicode decodes it.
                result = Encoding.Unicode.GetString(data).TrimFromZero();
            } 
            else if (from == (uint)CliprdrFormatID.CF_TEXT)
            {
                result = Encoding.UTF8.GetString(data).TrimFromZero();
            }

            if (result != null)
            {
                // Windows line endings become LF and no terminator is added. For example, "a\r\nb"
                // becomes the 3 bytes 61 0A 62.
                result = result.Replace("\r\n", "\n");
                var byteCount = Encoding.UTF8.GetByteCount(result);
                clipboardBuffer = ClipboardBuffer.WithLength((uint)byteCount);
                Marshal.Copy(Encoding.UTF8.GetBytes(result), 0, clipboardBuffer.Handle, byteCount);
            }

            return clipboardBuffer;
        }

        // public.utf16-plain-text
        private unsafe ClipboardBuffer ToUtf16(uint from, IntPtr srcData, uint size)
        {
            var clipboardBuffer = ClipboardBuffer.Empty();
            var data = new Span<byte>(srcData.ToPointer(), (int)size);
            string result = null;

            if (from == (uint)CliprdrFormatID.CF_UNICODETEXT)
            {
                result = Encoding.Unicode.GetString(data).TrimFromZero();
            } 
            else if (from == (uint)CliprdrFormatID.CF_TEXT)
            {
                result = Encoding.UTF8.GetString(data).TrimFromZero();
            }

            if (result != null)
            {
                // Same normalisation as ToUtf8, but the result is encoded as UTF-16LE without a
                // terminator. For example, "a\r\nb" becomes "a\nb", which is 6 bytes.
                result = result.Replace("\r\n", "\n");
                var byteCount = Encoding.Unicode.GetByteCount(result);
                clipboardBuffer = ClipboardBuffer.WithLength((uint)byteCount);
                Marshal.Copy(Encoding.Unicode.GetBytes(result), 0, clipboardBuffer.Handle, byteCount);
            }
            return clipboardBuffer;
        }

        // public.utf8-plain-text
        // CF_TEXT        
        private unsafe ClipboardBuffer ToCfText(uint from, IntPtr srcData, uint size)
        {
            // Converts only from public.utf8-plain-text. Any other source gives an empty buffer.
            ClipboardBuffer clipboardBuffer = ClipboardBuffer.Empty();
            Span<byte> data = new Span<byte>(srcData.ToPointer(), (int)size);
            string result = null;

            if (from == clipboard.GetFormatId(public_utf8))
            {
                result = Encoding.UTF8.GetString(data).TrimFromZero();
            }

            if (result != null)
            {
                // LF becomes CRLF and a single zero byte is appended. For example, "a\nb" becomes
                // "a\r\nb", 4 bytes plus the terminator, a 5-byte buffer.
                result = result.Replace("\n", "\r\n");
                var byteCount = Encoding.UTF8.GetByteCount(result);
                clipboardBuffer = ClipboardBuffer.WithLength((uint)byteCount + 1);
                Marshal.Copy(Encoding.UTF8.GetBytes(result), 0, clipboardBuffer.Handle, byteCount);
                Marshal.WriteByte(clipboardBuffer.Handle, byteCount, 0);
            }

            return clipboardBuffer;
        }

        // public.utf8-plain-text
        // CF_UNICODETEXT        
        private unsafe ClipboardBuffer ToCfUnicodeText(uint from, IntPtr srcData, uint size)
        {
            ClipboardBuffer clipboardBuffer = ClipboardBuffer.Empty();
            Span<byte> data = new Span<byte>(srcData.ToPointer(), (int)size);
            string result = null;

            // Both source checks are independent ifs. The external UTF-16 flavour is decoded with
            // Encoding.Unicode, so a leading FF FE byte order mark survives as a U+FEFF character.
            if (from == clipboard.GetFormatId(public_utf16_external))
            {
                result = Encoding.Unicode.GetString(data).TrimFromZero();
            } 
            
            if (from == clipboard.GetFormatId(public_utf8))
            {
                result = Encoding.UTF8.GetString(data).TrimFromZero();
            }

            if (result != null)
            {
                result = result.Replace("\n", "\r\n");
                var byteCount = Encoding.Unicode.GetByteCount(result);
                var bytes = Encoding.Unicode.GetBytes(result);
                var bytesOffset = 0;

                // A U+FEFF kept from the decoded input encodes back to FF FE. Those two bytes are
                // skipped so the server receives plain text without a byte order mark.
                if (bytes.Length >= 2 && bytes[0] == 0xff && bytes[1] == 0xfe)
                {
                    bytesOffset = 2;
                }

                // For example, "a\nb" becomes "a\r\nb", which is 8 bytes. A two-byte zero
                // terminator is added, giving a 10-byte buffer; with a leading byte order mark the
                // encoded length is 10 and the final copy is still 8 bytes.
                var finalByteCount = byteCount - bytesOffset;

                clipboardBuffer = ClipboardBuffer.WithLength((uint)finalByteCount + 2);
                Marshal.Copy(bytes, bytesOffset, clipboardBuffer.Handle, finalByteCount);
                // add the null terminator for unicode
                Marshal.WriteByte(clipboardBuffer.Handle, finalByteCount, 0);
                Marshal.WriteByte(clipboardBuffer.Handle, finalByteCount+1, 0);
            }

            return clipboardBuffer;
        }

        // public.rtf
        // Rich Text Format
        private unsafe ClipboardBuffer ToRichText(uint from, IntPtr srcData, uint size)
        {
            // The same code serves both directions; the RTF bytes are passed through unchanged
            // apart from making sure a trailing zero byte exists.
            ClipboardBuffer clipboardBuffer = ClipboardBuffer.Empty();
            if (from == clipboard.GetFormatId(public_rtf) || from == clipboard.GetFormatId(RICH_TEXT_FORMAT))
            {
                var data = new Span<byte>(srcData.ToPointer(), (int)size);

                // we need to make sure the null terminator is included
                if (data[(int)size - 1] != 0)
                {
                    size += 1;
                }

                // For example, 10 input bytes ending in a non-zero byte give an 11-byte buffer
                // whose byte 10 is written as 0. Input that already ends in 0 keeps its size, and
                // that final 0 is written again.
                clipboardBuffer = ClipboardBuffer.WithLength(size);
                srcData.CopyTo(clipboardBuffer.Handle, (int)size, data.Length);
                Marshal.WriteByte(clipboardBuffer.Handle, (int)size - 1, 0);
            }

            return clipboardBuffer;
        }

        // public.html
        // HTML Format
        private unsafe ClipboardBuffer ToHtml(uint from, IntPtr srcData, uint size)
        {
            ClipboardBuffer clipboardBuffer = ClipboardBuffer.Empty();
            Span<byte> data = new Span<byte>(srcData.ToPointer(), (int)size);
            // From HTML Format, only the StartHtml to EndHtml slice named in the CF_HTML header is
            // kept. From public.html, the markup is wrapped by CfHtmlFormat.Create.
            if (from == clipboard.GetFormatId(HTML_FORMAT))
            {
                if (CfHtmlFormat.TryFromBytes(srcData, size, out var cfHtmlFormat))
                {
                    var startHtml = (long)cfHtmlFormat.StartHtml;
                    var endHtml = (long)cfHtmlFormat.EndHtml;
                    // The offsets come from the server's data, so they are checked against the
                    // buffer before slicing. For example, StartHtml 100 and EndHtml 150 in a
                    // 200-byte buffer give a 50-byte slice; EndHtml 250 is rejected with a warning
                    // and an empty result.
                    if (startHtml < 0 || endHtml < startHtml || endHtml > size)
                    {
                        NativeRdp.WLog_WARN(Tag, $"HTML: fragment offsets {startHtml}-{endHtml} exceed data size {size}");
                        return clipboardBuffer;
                    }

                    var htmlData = new Span<byte>(IntPtr.Add(srcData, (int)startHtml).ToPointer(), (int)(endHtml - startHtml));
                    string result = Encoding.UTF8.GetString(htmlData);
                    // The extracted fragment gets LF line endings and one trailing zero byte,
                    // matching the shape ToCfText uses for text.
                    result = result.Replace("\r\n", "\n");
                    var byteCount = Encoding.UTF8.GetByteCount(result);
                    clipboardBuffer = ClipboardBuffer.WithLength((uint)byteCount + 1);
                    Marshal.Copy(Encoding.UTF8.GetBytes(result), 0, clipboardBuffer.Handle, byteCount);
                    Marshal.WriteByte(clipboardBuffer.Handle, byteCount, 0);
                }
            } 
            else if (from == clipboard.GetFormatId(public_html))
            {
                var result = CfHtmlFormat.Create(Encoding.UTF8.GetString(data).TrimFromZero());
                var byteCount = Encoding.UTF8.GetByteCount(result);
                clipboardBuffer = ClipboardBuffer.WithLength((uint)byteCount + 1);
                Marshal.Copy(Encoding.UTF8.GetBytes(result), 0, clipboardBuffer.Handle, byteCount);
                Marshal.WriteByte(clipboardBuffer.Handle, byteCount, 0);
            }
            return clipboardBuffer;
        }

        // NSFilenamesPboardType
        // FileGroupDescriptorW
        private unsafe ClipboardBuffer ToFileGroupDescriptor(uint from, IntPtr pSrcData, uint size)
        {
            // Builds the FileGroupDescriptorW payload sent to the server from a local file list.
            // The returned list buffer also records each local path by index, for
            // OnServerFileContentsRequest.
            var result = ClipboardBufferFileList.Empty();

            // SupportFileTransfer comes from the base class. When it is off, the empty list is
            // returned and no files are exposed.
            if (!SupportFileTransfer)
            {
                NativeRdp.WLog_DBG(Tag, "file transfer is not enabled by either client or server");
                return result;
            }

            if (from != clipboard.GetFormatId(NSFilenamesPboardType) && 
                from != clipboard.GetFormatId(dynamicFileList))
            {
                return result;
            }

            // the client should either receive pasteboard contents with the UTI NSFilenamesPboardType or filePromiseUTI
            // here we convert any file uri strings to client file descriptors

            var fileDropList = new List<string>();

            try
            {
                // The file list is read as XML, and every string element under an array element is
                // taken as a path. Any parse error is logged and gives an empty list.
                var data = new Span<byte>(pSrcData.ToPointer(), (int)size);
                var xmlString = Encoding.UTF8.GetString(data);
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml(xmlString);

                fileDropList.AddRange(doc.SelectNodes("//array/string").Cast<System.Xml.XmlNode>().Select(node => node.InnerText));
            } 
            catch (Exception e)
            {
                NativeRdp.WLog_DBG(Tag, $"failed to parse file list {e}");
                return result;
            }

            // Directories are expanded here, so the count below can be larger than the number of
            // dropped paths.
            var fileListContainer = ProcessFileDropList(fileDropList);

            // Layout: a 4-byte item count followed by packed CLIPRDR_FILEDESCRIPTOR structs. For
            // example, 3 entries take 4 + 3 × sizeof(CLIPRDR_FILEDESCRIPTOR) bytes.
            result = ClipboardBufferFileList.WithLength((uint)(Marshal.SizeOf<uint>() + Marshal.SizeOf<CLIPRDR_FILEDESCRIPTOR>() * fileListContainer.Count));

            // send the entire list of CLIPRDR_FILEDESCRIPTORs
            Marshal.WriteInt32(result.Handle, fileListContainer.Count);
            foreach (var item in fileListContainer)
            {
                // The local path is stored at the same index as its descriptor, because the server
                // later asks for contents by listIndex.
                result.Add(item.file);
                var offset = Marshal.SizeOf<uint>() + fileListContainer.IndexOf(item) * Marshal.SizeOf<CLIPRDR_FILEDESCRIPTOR>();
                Marshal.StructureToPtr(item.fileDescriptor, IntPtr.Add(result.Handle, offset), false);
            }
            return result;
        }

        // FileGroupDescriptorW
        // NSFilenamesPboardType
        private ClipboardBuffer ToFilenames(uint from, IntPtr pSrcData, uint size)
        {
            // Converts a server FileGroupDescriptorW into a ClipboardBufferFileRequest. That
            // buffer carries the pasteboard file data and the container that streams file contents
            // from the server.
            var result = ClipboardBuffer.Empty();

            if (!SupportFileTransfer)
            {
                NativeRdp.WLog_DBG(Tag, "file transfer is not enabled by either client or server");
                return result;
            }

            // the client should either receive pasteboard contents with the UTI NSFilenamesPboardType or filePromiseUTI
            // here we convert any file uri strings to client file descriptors
            if (from != clipboard.GetFormatId(FileGroupDescriptorW))
            {
                return result;
            }

            // The instance is passed in so the created file requests can issue file contents
            // requests on this channel.
            if (!ClipboardBufferFileRequest.TryFromFileGroupDescriptor(pSrcData, size, this, out var fileRequest))
            {
                NativeRdp.WLog_DBG(Tag, $"failed to create clipboard buffer from FileGroupDescriptorW");
                return result;
            }

            return fileRequest;
        }

        // CF_DIB
        private ClipboardBuffer ToDib(uint from, IntPtr pSrcData, uint size)
        {
            // Converts TIFF to CF_DIB by letting AppKit encode a BMP file, then dropping its
            // BITMAPFILEHEADER to leave a packed DIB.
            ClipboardBuffer result = ClipboardBuffer.Empty();

            if (from == clipboard.GetFormatId(public_tiff))
            {
                // The NSData wraps the caller's memory without copying it and without taking
                // ownership. The source pointer must stay valid until this using block ends.
                using (var tiffData = NSData.FromBytesNoCopy(pSrcData, size, false))
                {
                    // The image work runs on the main thread. result is captured by the delegate
                    // and read after InvokeOnMainThread returns.
                    MainThread.InvokeOnMainThread(() =>
                    {
                        using (var bitmapRep = new NSBitmapImageRep(tiffData))
                        {
                            using (var dibData = bitmapRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Bmp))
                            {
                                // skip BITMAPFILEHEADER
                                if ((int)dibData.Length < Marshal.SizeOf<BITMAPFILEHEADER>())
                                {
                                    return;
                                }

                                // The remaining bytes, starting at the BITMAPINFOHEADER, are
                                // copied out before dibData is disposed.
                                result = ClipboardBuffer.CopyFrom(IntPtr.Add(dibData.Bytes, Marshal.SizeOf<BITMAPFILEHEADER>()),
                                    (uint)dibData.Length - (uint)Marshal.SizeOf<BITMAPFILEHEADER>());
                            }
                        }
                    });
                }
            }

            return result;
        }

        // public.tiff
        // CF_DIB / CF_DIBV5
        private ClipboardBuffer ToTiff(uint from, IntPtr pSrcData, uint size)
        {
            // Converts a packed DIB to TIFF: a BITMAPFILEHEADER is built in front of the DIB so
            // AppKit can read it as a BMP file, and the TIFF representation is then taken from the
            // image.
            var result = ClipboardBuffer.Empty();

            if (from == (uint)CliprdrFormatID.CF_DIB || from == (uint)CliprdrFormatID.CF_DIBV5)
            {
                // validate we at least have enough data buffered for the BITMAPINFOHEADER.
                // we will make no assumptions about the size of the data and rely on the
                // BITMAPINFOHEADER to validate the size of the data.
                if (size < Marshal.SizeOf(typeof(BITMAPINFOHEADER)))
                {
                    // Too short to hold even a BITMAPINFOHEADER, so the header is not read at all.
                    return ClipboardBuffer.Empty();
                }

                // marshal the BITMAPINFOHEADER from the input buffer.
                var dibHeader = Marshal.PtrToStructure<BITMAPINFOHEADER>(pSrcData);

                // validate the size of the BITMAPINFOHEADER.
                // only support BITMAPINFOHEADER and larger headers a well-formed DIB header will
                // have a biSize valued equal to the number of bytes required for the DIB header.
                if (dibHeader.biSize < Marshal.SizeOf(typeof(BITMAPINFOHEADER))
                    || dibHeader.biSize > size)
                {
                   // biSize must cover at least a BITMAPINFOHEADER and fit inside the data. Larger
                   // V4 or V5 headers pass, and their size then counts toward the pixel offset.
                   NativeRdp.WLog_WARN(Tag, $"DIB->TIFF: unsupported/invalid header size {dibHeader.biSize} (data {size} bytes)");
                   return ClipboardBuffer.Empty();
                }

                // compute the offset to the packed pixel data

                // the first part of this calculation starts with the size of the DIB header.
                // the header may have been extended with extra fields.

                // this part of the size excludes any optional palette or color mask
                // and points to the first byte after the header
                var biSize = dibHeader.biSize;

                // there are two requirements to consider, plus a special case
                // 1. if a compression mode is set indicating color masks (BI_BITFIELDS, BI_ALPHABITFIELDS)
                //    are used, then we need to add the size of the masks
                // 2. if the header size is equal to the BITMAPINFOHEADER size and the bit count
                //    is high enough to use those masks (>8bpp), then we also need to add the size of the masks
                // 3. if the palette contains colors, then we need to add the number of entries
                //    multiplied by the size individual color table entry rather than
                //    calculate the max number of entries based on the bit count

                var packedDibSize = (int)biSize;
                // The pixel data starts after the header plus any masks and palette. For example,
                // a 40-byte header at 32 bpp with BI_BITFIELDS and biClrUsed 0 adds 12 bytes of
                // masks, giving 52, before the file header size is added below.
                packedDibSize += GetPixelOffsetForPackedDib(dibHeader);

                // compute the size of the final bitmap as the size of the input buffer added with the
                // size of the BITMAPFILEHEADER we will be prepending
                var bitmapFileSize = size + (uint)Marshal.SizeOf<BITMAPFILEHEADER>();

                // compute the offset of the packed pixel data as the size of the packed dib data
                // added with the size of the bitmap header that will be prepended to the bitmap
                packedDibSize += Marshal.SizeOf<BITMAPFILEHEADER>();

                // 0x4D42 is stored little-endian as the bytes 'B' 'M'. bfOffBits is measured from
                // the start of the file, so it includes the file header.
                var fileHeader = new BITMAPFILEHEADER()
                {
                    bfType = 0x4D42, // 'BM'
                    bfSize = bitmapFileSize,
                    bfOffBits = (uint)packedDibSize
                };

                NativeRdp.WLog_DBG(Tag,
                    $"DIB({from})->TIFF: dataLen={size} biSize={dibHeader.biSize} " +
                    $"dimensions={dibHeader.biWidth}x{dibHeader.biHeight} planes={dibHeader.biPlanes} " +
                    $"bpp={dibHeader.biBitCount} compression={dibHeader.biCompression} " +
                    $"sizeImage={dibHeader.biSizeImage} clrUsed={dibHeader.biClrUsed} " +
                    $"bfOffBits={fileHeader.bfOffBits} bmpFileSize={bitmapFileSize}");

                // this is a sanity check to ensure that the offset of the pixel data
                // is not greater than the size of the bitmap data
                // likely there are some pixels at that offset if the file is non-zero length
                if (fileHeader.bfOffBits > bitmapFileSize)
                {
                   // An offset past the end would point the decoder beyond the buffer, so the DIB
                   // is rejected before any memory is allocated.
                   NativeRdp.WLog_WARN(Tag, $"DIB->TIFF: computed pixel offset {fileHeader.bfOffBits} exceeds bitmap size {bitmapFileSize}");
                   return ClipboardBuffer.Empty();
                }

                // copy the DIB data into a new buffer with room enough for the added BITMAPFILEHEADER
                var pBitmapData = Marshal.AllocHGlobal((int)bitmapFileSize);

                // with the caller's DIB data copied into the new buffer, the BITMAPFILEHEADER can be prepended
                // wrap the new buffer in an NSData object
                // create an NSBitmapImageRep with the NSData
                // extract the TIFF representation from the NSBitmapImageRep
                // copy the TIFF into the result ClipboardBuffer
                try
                {
                    // The file header goes first, and the caller's DIB bytes follow right after
                    // it, in one contiguous buffer of bitmapFileSize bytes.
                    Marshal.StructureToPtr(fileHeader, pBitmapData, false);
                    pSrcData.CopyTo(IntPtr.Add(pBitmapData, Marshal.SizeOf<BITMAPFILEHEADER>()), (int)size, (int)size);

                    // The NSData does not free the unmanaged buffer. The using blocks end before
                    // the finally block runs, so the AppKit objects are released before
                    // FreeHGlobal.
                    using (var data = NSData.FromBytesNoCopy(pBitmapData, (uint)bitmapFileSize, false))
                    using (var rep = new NSBitmapImageRep(data))
                    {
                        using (var tiff = rep.TiffRepresentation)
                        {
                            // A null or empty TIFF is treated as a failure rather than being put
                            // on the pasteboard.
                            if (tiff == null || tiff.Length == 0)
                            {
                               NativeRdp.WLog_WARN(Tag, "CF_DIB->TIFF: NSBitmapImageRep produced no TIFF representation");
                               return ClipboardBuffer.Empty();
                            }

                            // The TIFF bytes are copied into a ClipboardBuffer because tiff is
                            // disposed when this block ends.
                            result = ClipboardBuffer.CopyFrom(tiff.Bytes, (uint)tiff.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                   NativeRdp.WLog_WARN(Tag,
                        $"CF_DIB->TIFF: could not build a bitmap from the DIB " +
                        $"(biSize={dibHeader.biSize} {dibHeader.biWidth}x{dibHeader.biHeight} " +
                        $"bpp={dibHeader.biBitCount} compression={dibHeader.biCompression} " +
                        $"bfOffBits={fileHeader.bfOffBits}): {e.Message}");
                   return ClipboardBuffer.Empty();
                }
                finally
                {
                    // Runs on every path after the allocation, including the early return and the
                    // exception handler, so the temporary bitmap buffer is always released.
                    Marshal.FreeHGlobal(pBitmapData);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the bytes between the end of the header and the start of the pixels, that is,
        /// color masks plus color table. For example, 8 bpp with biClrUsed 0 gives 4 &lt;&lt; 8 =
        /// 1024 bytes with 4-byte RGBQUAD entries; 24 bpp with biClrUsed 0 gives 0.
        /// </summary>
        private int GetPixelOffsetForPackedDib(BITMAPINFOHEADER header)
        {
            var offset = 0;

            // Masks follow the header only when it is exactly a BITMAPINFOHEADER. Larger headers
            // carry the masks inside biSize, which is already counted.
            if ((uint)Marshal.SizeOf(header) == header.biSize && header.biBitCount > 8)
            {
                if (header.biCompression == (uint)BmpCompression.BI_BITFIELDS)
                {
                    offset += 3 * Marshal.SizeOf(typeof(RGBQUAD));
                }
                else if (header.biCompression == (uint)BmpCompression.BI_ALPHABITFIELDS)
                {
                    offset += 4 * Marshal.SizeOf(typeof(RGBQUAD));
                }
            }

            // if palette is present, compute based on actual number of entries
            // can still have 256 entries in palette with 8bpp for instance
            if (header.biClrUsed > 0U)
            {
                offset += (int)header.biClrUsed * Marshal.SizeOf(typeof(RGBQUAD));
            }
            // per MSDN, if biClrUsed == 0, then we have the maximum number of colors available for the bit depth
            else if (header.biBitCount <= 8)
            {
                // With biClrUsed 0 and a depth of 8 bpp or less, the table holds 2^biBitCount
                // entries, so the entry size is shifted left by the bit count.
                offset += Marshal.SizeOf(typeof(RGBQUAD)) << header.biBitCount;
            }

            return offset;
        }

        /// <summary>
        /// Returns false rather than throwing for missing paths, unreadable attributes, invalid
        /// names and oversized files, so ProcessFileDropList can skip those entries and keep the
        /// rest.
        /// </summary>
        private bool TryCreateDescriptor(string path, string filename, out CLIPRDR_FILEDESCRIPTOR fileDescriptor)
        {
            fileDescriptor = default;
            try {
                NSFileAttributes attributes;
                var isDirectory = false;

                // FileExists fills isDirectory, which later sets the Directory attribute in the
                // descriptor.
                using (var manager = NSFileManager.DefaultManager)
                {
                    if (!manager.FileExists(path, ref isDirectory)) {
                        NativeRdp.WLog_DBG(Tag, $"path {path} does not exist");
                        return false;
                    }

                    attributes = manager.GetAttributes(path, out var error);
                    if (error != null) {
                        NativeRdp.WLog_DBG(Tag, $"failed to get attributes for {path} ({error})");
                        return false;
                    }
                }

                var size = attributes.Size.GetValueOrDefault();
                var lastWriteTime = attributes.ModificationDate.ToFILETIME();
                // The name sent to the server may be relative, such as Docs/a/b.txt. Only its last
                // component is checked by IsValidFileNameComponent.
                filename = string.IsNullOrEmpty(filename) ? path : filename;

                if (!Utilities.IsValidFileNameComponent(Path.GetFileName(filename))) {
                    NativeRdp.WLog_DBG(Tag, $"{filename} contains an invalid filename component");
                    return false;
                }

                // Without large-file support, sizes with any high 32 bits set, or a low part at or
                // above MAX_FILE_SIZE, are refused.
                if (!SupportLargeFiles)
                {
                    if (Utilities.HighDWORD(size) > 0 || Utilities.LowDWORD(size) >= MAX_FILE_SIZE) {
                        NativeRdp.WLog_DBG(Tag, $"cliprdr does not support files over 2GB");
                        return false;
                    }
                }

                // The flags tell the receiver which descriptor fields hold values: attributes,
                // size and write time, plus a request to show progress UI.
                fileDescriptor.flags = (uint)(FD_FLAGS.FD_ATTRIBUTES | FD_FLAGS.FD_FILESIZE | FD_FLAGS.FD_WRITESTIME |
                                              FD_FLAGS.FD_SHOWPROGRESSUI);
                fileDescriptor.reserved1 = new byte[32];
                fileDescriptor.fileAttributes = (uint)(isDirectory ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal);
                fileDescriptor.reserved2 = new byte[16];
                fileDescriptor.lastWriteTime = Utilities.MakeULONG(lastWriteTime.dwLowDateTime, lastWriteTime.dwHighDateTime);
                fileDescriptor.fileSizeHigh = Utilities.HighDWORD(size);
                fileDescriptor.fileSizeLow = Utilities.LowDWORD(size);

                fileDescriptor.fileName = new byte[CliprdrConstants.CB_FILENAMEW_LENGTH];
                // The UTF-16 name is copied with at most the buffer length minus 2 bytes, so at
                // least the last two bytes of the zeroed array stay 0 and the name stays
                // terminated even when it is cut short.
                Buffer.BlockCopy(Encoding.Unicode.GetBytes(filename), 0, fileDescriptor.fileName, 0, Math.Min(Encoding.Unicode.GetByteCount(filename), fileDescriptor.fileName.Length - 2));
                return true;
            } 
            catch (Exception e)
            {
                NativeRdp.WLog_ERR(Tag, $"couldn't create a file descriptor for {path} ({e})");
                return false;
            }
        }

        /// <summary>
        /// Flattens dropped paths into descriptor entries. Each directory is followed by all of its
        /// descendants, named relative to the directory's parent so the folder structure is rebuilt
        /// on the server.
        /// </summary>
        private List<(string file, CLIPRDR_FILEDESCRIPTOR fileDescriptor)> ProcessFileDropList(IEnumerable<string> fileDropList)
        {
            var result = new List<(string file, CLIPRDR_FILEDESCRIPTOR fileDescriptor)>();

            foreach (string fileDrop in fileDropList)
            {
                try
                {
                    // An exception while handling one dropped path, such as a missing file or an
                    // unreadable directory, is logged, and the loop goes on with the next path.
                    if (File.GetAttributes(fileDrop).HasFlag(FileAttributes.Directory))
                    {
                        // only attempt to add directories that exist and are less than MAX_FILE_SIZE
                        if (TryCreateDescriptor(fileDrop, Path.GetFileName(fileDrop), out var descriptor))
                        {
                            result.Add((fileDrop, descriptor));
                        }

                        // add the subfiles after the directory
                        result.AddRange(Directory.EnumerateFileSystemEntries(fileDrop, "*.*", SearchOption.AllDirectories)
                            // only attempt to add files that exist and are less than MAX_FILE_SIZE
                            .Where(file => TryCreateDescriptor(file, Path.GetRelativePath(Directory.GetParent(fileDrop).FullName, file), out descriptor))
                            .Select(file => (file, descriptor)));
                    }
                    else
                    {
                        if (TryCreateDescriptor(fileDrop, Path.GetFileName(fileDrop), out var d))
                        {
                            result.Add((fileDrop, d));
                        }
                    }
                }
                catch (Exception e)
                {
                    NativeRdp.WLog_DBG(Tag, $"failed to process file drop list: {e}");
                }
            }

            return result;
        }

        /// <summary>
        /// Removes both event subscriptions so neither the monitor nor the provider calls back into
        /// a disposed instance, and releases the cached client, server-file and render buffers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CurrentClientClipFormat = 0;
                CurrentClientClipBuffer = null;
                currentServerFiles?.Dispose();
                currentServerFiles = null;
                clipboard.Dispose();
                if (provider != null)
                {
                    provider.OnRenderClipboard -= Provider_OnRenderClipboard;
                    provider.Dispose();
                }
                Monitor.OnPasteboardChanged -= Monitor_OnPasteboardChanged;
                renderData?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The first format list goes out when the channel reports the monitor ready. The
        /// pasteboard is not watched until the server accepts that list.
        /// </summary>
        protected override ChannelError OnMonitorReady()
        {
            SendFormatList();
            return ChannelError.Ok;
        }

        /// <summary>
        /// A rejected format list raises a ClientCopy failure and leaves the pasteboard unwatched.
        /// </summary>
        protected override void OnServerFormatListResponse(Cliprdr.MessageFlags flags)
        {
            if (flags == Cliprdr.MessageFlags.ResponseFail)
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ClientCopy, ClipboardFailureEventArgs.FailureReason.ResponseFailed);
                return;
            }

            // Removing before adding keeps exactly one subscription when the server answers
            // several format lists.
            Monitor.OnPasteboardChanged -= Monitor_OnPasteboardChanged;
            Monitor.OnPasteboardChanged += Monitor_OnPasteboardChanged;
        }

        /// <summary>
        /// Picks the local source for the requested format: the same predefined id if the
        /// pasteboard had it, otherwise the first converter source the pasteboard had that produces
        /// it. The converted bytes are cached for repeat requests.
        /// </summary>
        protected override ChannelError OnServerFormatDataRequest(CLIPRDR_FORMAT_DATA_REQUEST formatDataRequest)
        {
            var requestedFormatId = formatDataRequest.requestedFormatId;
            string type;
            uint formatId;

            // prefer a direct conversion to the requested format
            if (IsCfStandardFormat(requestedFormatId) && clientFormats.Contains(requestedFormatId))
            {
                formatId = requestedFormatId;
                // A predefined format found on the pasteboard was stored under its custom UTI, so
                // the name is mapped back, for example CF_UNICODETEXT to
                // com.daldevel.rdp.cf-unicodetext.
                type = UtiStringForCfFormat(Clipboard.GetFormatName(formatId));
            }
            else
            {
                // formatId is 0 when no registered conversion leads from a pasteboard format to
                // the requested one.
                formatId = formatters.GetConversions()
                    .Where(x => x.To == requestedFormatId)
                    .Where(x => clientFormats.Contains(x.From))
                    .Select(x => x.From)
                    .FirstOrDefault();

                type = Clipboard.GetFormatName(formatId);
            }

            // Every failure path still sends a zero-length data response, so the server's pending
            // request is answered.
            if (string.IsNullOrEmpty(type))
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ServerPaste, ClipboardFailureEventArgs.FailureReason.NoConversion);
                return (ChannelError)SendFormatDataResponse(IntPtr.Zero, 0);
            }

            // check if the clipboard has changed. the specification states that we shouldn't cache the pasteboard
            // contents from a FormatDataRequest, but many other implementations do cache in this way.
            if (CurrentClientClipFormat != formatId || !CurrentClientClipBuffer.HasData)
            {
                NSData data = null;
                // The pasteboard is read on the main thread and the result is carried out through
                // the captured data variable.
                MainThread.InvokeOnMainThread(() =>
                {
                    data = Monitor.Pasteboard.GetDataForType(type);
                });

                if (data == null || data.Length == 0)
                {
                    RaiseOnClipboardOperationFailed(ClipboardOperation.ServerPaste, ClipboardFailureEventArgs.FailureReason.NoData);
                    return (ChannelError)SendFormatDataResponse(IntPtr.Zero, 0);
                }

                CurrentClientClipFormat = formatId;

                if (formatId == requestedFormatId)
                {
                    // No conversion is needed when the source is the requested format; the bytes
                    // are taken from the NSData as they are.
                    CurrentClientClipBuffer = ClipboardBuffer.From(data.Bytes, (uint)data.Length);
                }
                else
                {
                    if (formatters.TryGetConversionFunction(formatId, requestedFormatId, out var convert))
                    {
                        CurrentClientClipBuffer = formatters.InvokeConversionFunction(formatId, data.Bytes, (uint)data.Length, convert);
                    }
                    else
                    {
                        RaiseOnClipboardOperationFailed(ClipboardOperation.ServerPaste, ClipboardFailureEventArgs.FailureReason.NoConversion);
                        return (ChannelError)SendFormatDataResponse(IntPtr.Zero, 0);
                    }
                }
            }

            try
            {
                // The handle and length of the cached buffer are sent. The buffer stays alive
                // after the call for repeat requests and for file contents requests.
                return (ChannelError)SendFormatDataResponse(CurrentClientClipBuffer.Handle, CurrentClientClipBuffer.Length);
            }
            catch (ChannelException e)
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ServerPaste, ClipboardFailureEventArgs.FailureReason.ChannelError);
                return e.Error;
            }
        }

        protected override ChannelError OnServerFormatDataResponse(CLIPRDR_FORMAT_DATA_RESPONSE formatDataResponse)
        {
            // On a failed response renderData keeps the empty buffer the requester put there, so
            // the waiter sees HasData false and reports NoData.
            if (formatDataResponse.common.msgFlags == (ushort)Cliprdr.MessageFlags.ResponseOk)
            {
                renderData = ClipboardBuffer.CopyFrom(formatDataResponse.requestedFormatData, formatDataResponse.common.dataLen);
            }

            // Set for every response, successful or not, so a waiting render thread wakes at once
            // instead of running into its timeout.
            DataReadyEvent.Set();
            return ChannelError.Ok;
        }

        /// <summary>
        /// Maps the server's formats to local ids and works out every pasteboard type they can
        /// produce. It then publishes either a lazily rendered pasteboard item or, for file lists,
        /// fetches the descriptors at once.
        /// </summary>
        protected override void OnServerFormatList(CLIPRDR_FORMAT_LIST formatList)
        {
            // Any transfer for earlier server files is dropped, because a new server format list
            // replaces that content.
            currentServerFiles?.Dispose();
            currentServerFiles = null;
            this.serverFormats = Array.Empty<ClipboardFormatterKey>();

            var serverFormats = new List<ClipboardFormatterKey>();
            
            // Each format is disposed right after its name has been registered, so the name
            // pointer is not used after this loop.
            foreach(var format in formatList.ToArray())
            {
                using (format)
                {
                    // Named formats get a local id from their name. Unnamed formats are kept only
                    // when they are predefined; other unnamed ids have no meaning locally and are
                    // skipped.
                    if (format.FormatName != IntPtr.Zero)
                    {
                        // registered formats do not directly map to a UTI string
                        // and must be registered with the destination OS
                        var id = Clipboard.RegisterFormat(format.FormatName);
                        serverFormats.Add(new ClipboardFormatterKey(format.FormatId, id));
                    }
                    else
                    {
                        if (IsCfStandardFormat(format.FormatId))
                        {
                            serverFormats.Add(new ClipboardFormatterKey(format.FormatId, format.FormatId));
                        }
                    }
                }
            }

            this.serverFormats = serverFormats.ToArray();

            // these scratch formats may not be known by the server and have no CF_ analog
            var hostFormats = serverFormats
                .Select(x => x.From);

            // the scratch types can be promoted to their converted CF_FORMATS.
            var pacFormats = this.serverFormats.SelectMany(serverFormat => formatters.GetConversionsFrom(serverFormat.To));

            var uniqueFormats = hostFormats
                .Concat(pacFormats)
                .Distinct();

            // Predefined ids become custom UTIs such as com.daldevel.rdp.cf-unicodetext. Other ids
            // use their registered name, which for converter targets is already a UTI such as
            // public.tiff. The query is deferred and runs again each time types is enumerated
            // below.
            var types = uniqueFormats
                .Distinct()
                .Select(clientFormat => IsCfStandardFormat(clientFormat) 
                ? UtiStringForCfFormat(Clipboard.GetFormatName(clientFormat))
                : Clipboard.GetFormatName(clientFormat))
                .Where(x => !string.IsNullOrEmpty(x));
            
            // The sentinel UTI is com.daldevel.rdp.dev-serverfilelist. It appears in the
            // pasteboard type list when file types are offered, and SendFormatList uses it to drop
            // NSFilenamesPboardType from the formats it advertises.
            if (types.Any(x => x == NSFilenamesPboardType || x == dynamicFileList))
            {
                // make sure there is something in the pasteboard flavors that will let the Monitor know to request file uris
                types = types.Append(UtiStringForCfFormat(ServerFileListSentinal));
            }

            // destroy our current pasteboard
            // this is required to their previous data types stop being promised
            if (provider != null)
            {
                provider.OnRenderClipboard -= Provider_OnRenderClipboard;
                provider.Dispose();
                provider = null;
            }

            // With nothing to promise, a ServerCopy failure is raised and no format list response
            // is sent.
            if (!types.Any())
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ServerCopy, ClipboardFailureEventArgs.FailureReason.NoConversion);
                return;
            }

            SendFormatListResponse(true);

            if (!types.Contains(NSFilenamesPboardType) && !types.Contains(dynamicFileList))
            {
                // Runs asynchronously on the main thread. Clearing the pasteboard and then writing
                // one item bumps the change count, which ignoreNextUpdate makes UpdateClipboard
                // skip once.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Monitor.Pasteboard.ClearContents();
                    changeCount = (uint)Monitor.Pasteboard.ChangeCount;

                    // prevent pasteboard updates while we are writing to it
                    ignoreNextUpdate = true;

                    provider = new();
                    provider.OnRenderClipboard += Provider_OnRenderClipboard;
                    var pasteboardItem = new NSPasteboardItem();
                    // The item promises all the types without holding data. AppKit asks the
                    // provider for one type when a reader needs it, which leads to
                    // Provider_OnRenderClipboard.
                    pasteboardItem.SetDataProviderForTypes(provider, types.ToArray());

                    if (Settings.UseTransientPasteboardMarker)
                    {
                        // mark this pasteboard item as transient, so it doesn't show up in the clipboard history managers (honor system)
                        // see more: http://nspasteboard.org/
                        pasteboardItem.SetDataForType(new NSData(), "org.nspasteboard.TransientType");
                    }
                    // Recorded just before the write, so a render request arriving within
                    // AutomatedRenderThreshold afterwards is treated as automated.
                    pasteboardWrittenAt = Environment.TickCount64;
                    Monitor.Pasteboard.WriteObjects(new NSPasteboardItem[] { pasteboardItem });
                });
            }
            else
            {
                // File lists are not rendered lazily. renderData is emptied and the event reset
                // before the request, so only the response to this request can satisfy the wait.
                renderData?.Dispose();
                renderData = ClipboardBuffer.Empty();
                dataReadyEvent.Reset();
                // Picks the server format that maps to the local FileGroupDescriptorW id; its
                // server id is what the request must carry.
                var formatMapping = this.serverFormats.First(serverFormat => serverFormat.To == clipboard.RegisterFormat(FileGroupDescriptorW));
                // Runs on a worker thread because it blocks for up to RenderTimeout waiting on
                // OnServerFormatDataResponse.
                Task.Run(() => {
                    var stopWatch = Stopwatch.StartNew();
                    SendFormatDataRequest(formatMapping.From);
                    if (!dataReadyEvent.Wait(Settings.RenderTimeout))
                    {
                        RaiseOnClipboardOperationFailed(ClipboardOperation.ServerCopy, ClipboardFailureEventArgs.FailureReason.Timeout);
                        return;
                    }

                    if (!renderData.HasData)
                    {
                        RaiseOnClipboardOperationFailed(ClipboardOperation.ServerCopy, ClipboardFailureEventArgs.FailureReason.NoData);
                        return;
                    }

                    NativeRdp.WLog_DBG(Tag, $"Got {renderData.Length} bytes in {stopWatch.ElapsedMilliseconds}ms");
                    stopWatch.Restart();

                    ClipboardBuffer fileRequestDescriptors = default;

                    try
                    {
                        // The server descriptor list is turned into a ClipboardBufferFileRequest,
                        // whose container tracks the per-file transfers.
                        fileRequestDescriptors = ToFilenames(clipboard.RegisterFormat(FileGroupDescriptorW), renderData.Handle, renderData.Length);
                        if (fileRequestDescriptors.HasData && fileRequestDescriptors is ClipboardBufferFileRequest fileRequest)
                        {
                            var fileRequestContainer = fileRequest.FileRequestContainer;
                            // Stored before Init so OnServerFileContentsResponse can find the
                            // container's requests by stream id.
                            currentServerFiles = fileRequestContainer;
                            fileRequestContainer.Init();

                            MainThread.InvokeOnMainThread(() =>
                            {
                                using (var data = NSData.FromBytes(fileRequestDescriptors.Handle, (uint)fileRequestDescriptors.Length))
                                {
                                    // DeclareTypes returns the new change count. Giving it to the
                                    // monitor keeps this write from being reported as a local
                                    // copy.
                                    Monitor.ChangeCount = (uint)Monitor.Pasteboard.DeclareTypes(new string[] { dynamicFileList }, null);
                                    Monitor.Pasteboard.SetDataForType(data, dynamicFileList);
                                }
                            });
                        }
                        else
                        {
                            RaiseOnClipboardOperationFailed(ClipboardOperation.ClientPaste, ClipboardFailureEventArgs.FailureReason.ConversionFailed);
                            return;
                        }
                    }
                    finally
                    {
                        // Runs on every path after the request succeeds, releasing the descriptor
                        // buffer and the raw response.
                        fileRequestDescriptors?.Dispose();
                        renderData?.Dispose();
                        stopWatch.Stop();
                        NativeRdp.WLog_DBG(Tag, $"Rendered in {stopWatch.ElapsedMilliseconds}ms");
                    }
                });
            }
        }

        /// <summary>
        /// Serves the server's reads of client files. The cached client buffer must be the file
        /// list built by ToFileGroupDescriptor, and listIndex selects a local path from it.
        /// </summary>
        protected override ChannelError OnServerFileContentsRequest(CLIPRDR_FILE_CONTENTS_REQUEST fileContentsRequest)
        {
            if (CurrentClientClipBuffer is not ClipboardBufferFileList fileList)
            {
                return (ChannelError)SendFileContentsResponseError(fileContentsRequest.streamId);
            }

            // listIndex comes from the server and is checked against the list before indexing.
            if (fileContentsRequest.listIndex >= fileList.Count())
            {
                NativeRdp.WLog_DBG(Tag, $"Server requested file at index {fileContentsRequest.listIndex} is out-of-bounds");
                return (ChannelError)SendFileContentsResponseError(fileContentsRequest.streamId);
            }

            var filename = fileList[(int)fileContentsRequest.listIndex];
            var response = new CLIPRDR_FILE_CONTENTS_RESPONSE
            {
                common = new()
                {
                    msgType = (short)Cliprdr.MessageType.CB_FILECONTENTS_RESPONSE,
                    msgFlags = (short)Cliprdr.MessageFlags.ResponseOk,
                },
                streamId = fileContentsRequest.streamId,
            };

            using (var manager = NSFileManager.DefaultManager)
            {
                // A size request is answered with the file's current size as 8 bytes from an
                // unmanaged buffer, freed once the response has been sent.
                if ((fileContentsRequest.dwFlags & (uint)CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_SIZE) == (uint)CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_SIZE)
                {
                    var attributes = manager.GetAttributes(filename, out var error);
                    if (error != null)
                    {
                        NativeRdp.WLog_DBG(Tag, $"Failed to get attributes for {filename} ({error})");
                        return (ChannelError)SendFileContentsResponseError(fileContentsRequest.streamId);
                    }

                    var responseBuffer = Marshal.AllocHGlobal(Marshal.SizeOf<ulong>());
                    Marshal.WriteInt64(responseBuffer, (long)attributes.Size.GetValueOrDefault());
                    response.cbRequested = (uint)Marshal.SizeOf<ulong>();
                    response.requestedData = responseBuffer;

                    try
                    {
                        return (ChannelError)SendFileContentsResponse(response);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(responseBuffer);
                    }
                }

                // A range request reads up to cbRequested bytes from the 64-bit offset built from
                // the position's low and high words. The response may be shorter near the end of
                // the file.
                if ((fileContentsRequest.dwFlags & (uint)CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_RANGE) == (uint)CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_RANGE)
                {
                    using (var handle = NSFileHandle.OpenRead(filename))
                    {
                        if (handle == null)
                        {
                            NativeRdp.WLog_DBG(Tag, $"Failed to get handle for {filename}");
                            return (ChannelError)SendFileContentsResponseError(fileContentsRequest.streamId);
                        }

                        var offset = Utilities.MakeULONG(fileContentsRequest.nPositionLow, fileContentsRequest.nPositionHigh);
                        handle.Seek(offset, out var e);
                        if (e != null)
                        {
                            NativeRdp.WLog_WARN(Tag, $"Failed to seek handle ({e})");
                            return (ChannelError)SendFileContentsResponseError(fileContentsRequest.streamId);
                        }

                        using (var data = handle.Read(fileContentsRequest.cbRequested, ref e))
                        {
                            if (e != null)
                            {
                                NativeRdp.WLog_WARN(Tag, $"Failed to read from handle ({e})");
                                return (ChannelError)SendFileContentsResponseError(fileContentsRequest.streamId);
                            }

                            response.cbRequested = (uint)data.Length;
                            // The pointer refers to the NSData's bytes, so the response is sent
                            // inside the using block, before data is disposed.
                            response.requestedData = (IntPtr)data.Bytes;

                            return (ChannelError)SendFileContentsResponse(response);
                        }
                    }
                    // end using
                }

                // Requests carrying neither flag get no response, and NoMemory is returned.
                return ChannelError.NoMemory;
            }
        }

        protected override ChannelError OnServerFileContentsResponse(CLIPRDR_FILE_CONTENTS_RESPONSE fileContentsResponse)
        {
            // Responses are matched to the pending transfer by stream id. With no server files on
            // the pasteboard, or an unknown stream id, NoMemory is returned.
            var contentsRequest = currentServerFiles?.Requests.FirstOrDefault(x => x.StreamId == fileContentsResponse.streamId);
            if (contentsRequest == null)
            {
                return ChannelError.NoMemory;
            }

            return contentsRequest.OnFileContentsResponse(fileContentsResponse);
        }

        /// <summary>
        /// Called when a pasteboard reader needs one promised type. It requests the matching server
        /// format, blocks until the response arrives or the timeout passes, converts the bytes and
        /// stores them on the pasteboard under the requested type.
        /// </summary>
        private void Provider_OnRenderClipboard(string type)
        {
            // Earlier server files and render data are released first, because this render
            // replaces what the pasteboard will hold.
            currentServerFiles?.Dispose();
            currentServerFiles = null;
            renderData?.Dispose();
            renderData = ClipboardBuffer.Empty();

            // Custom UTIs are turned back into format names so the local id can be looked up, for
            // example com.daldevel.rdp.cf-text to CF_TEXT.
            if (IsCustomUti(type))
            {
                type = CfFormatStringForUti(type);
            }

            var formatId = clipboard.GetFormatId(type);
            ClipboardFormatterKey conversionPair;

            // prefer a direct conversion
            if (serverFormats.Any((ClipboardFormatterKey serverFormat) => serverFormat.From == formatId))
            {
                conversionPair = serverFormats.First((ClipboardFormatterKey serverFormat) => serverFormat.From == formatId);
            }
            else
            {
                var conversions = formatters.GetConversionsTo(formatId);
                conversionPair = serverFormats.Where((ClipboardFormatterKey serverFormat) => conversions.Contains(serverFormat.To)).FirstOrDefault();
            }

            // The default pair from FirstOrDefault carries None as From, meaning no server format
            // can supply this type.
            if (conversionPair.From == (uint)CliprdrFormatID.None)
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ClientPaste, ClipboardFailureEventArgs.FailureReason.NoConversion);
                return;
            }

            // Reset before sending, so a Set left from an earlier response cannot end the wait
            // early.
            dataReadyEvent.Reset();
            var stopWatch = Stopwatch.StartNew();
            try
            {
                SendFormatDataRequest(conversionPair.From);
            }
            catch
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ClientPaste, ClipboardFailureEventArgs.FailureReason.NoConversion);
                return;
            }
            finally
            {
                stopWatch.Stop();
            }

            // if we're in an automated render, we need to limit the time we wait to avoid making the clipboard slow for all other users!
            // once we hit the timeout here, the next time we attempt it, we must wait for a shorter timespan.
            // if automated renders previously timed out within Settings.AutomatedRenderThreshold, we will use the abbreviated timeout.
            // otherwise, someone has copied something to the pasteboard, and we want to refute the delayed render. in this case, we use the normal timeout.
            var now = Environment.TickCount64;
            long automatedThresholdMs = (long)Settings.AutomatedRenderThreshold.TotalMilliseconds;
            // Example: with a 2000 ms threshold, a write at tick 10000 and a render at tick 10500,
            // 500 < 2000, so the render counts as automated and uses AutomatedRenderTimeout. A
            // timeout then refreshes lastAutomatedTimeoutAt, so later renders within the threshold
            // stay automated.
            bool isAutomatedRender = Settings.AutomatedRenderDetection && (now - pasteboardWrittenAt < automatedThresholdMs || now - lastAutomatedTimeoutAt < automatedThresholdMs);
            var timeout = isAutomatedRender ? Settings.AutomatedRenderTimeout : Settings.RenderTimeout;
            if (!dataReadyEvent.Wait(timeout))
            {
                // An automated render that times out only records the time and raises no failure
                // event; a user-driven render raises a Timeout failure.
                if (isAutomatedRender)
                {
                    lastAutomatedTimeoutAt = Environment.TickCount64;
                }
                else
                {
                    RaiseOnClipboardOperationFailed(ClipboardOperation.ClientPaste, ClipboardFailureEventArgs.FailureReason.Timeout); 
                }

                return;
            }

            if (!renderData.HasData)
            {
                RaiseOnClipboardOperationFailed(ClipboardOperation.ClientPaste, ClipboardFailureEventArgs.FailureReason.NoData);
                return;
            }

            NativeRdp.WLog_DBG(Tag, $"Got {renderData.Length} bytes in {stopWatch.ElapsedMilliseconds}ms");
            var convertedFormat = ClipboardBuffer.Empty();
            stopWatch.Restart();

            try
            {
                // If the chosen server format already is the requested local format, the bytes are
                // copied as they are; otherwise the converter from the server's local id to the
                // requested id is used.
                if (formatId == conversionPair.To)
                {
                    convertedFormat = ClipboardBuffer.From(renderData.Handle, renderData.Length);
                }
                else
                {
                    if (formatters.TryGetConversionFunction(conversionPair.To, formatId, out var convert))
                    {
                        convertedFormat = formatters.InvokeConversionFunction(conversionPair.To, renderData.Handle, renderData.Length, convert); 
                    }
                }

                // A predefined format was promised under its custom UTI, so the name is mapped
                // back before storing, for example CF_TEXT to com.daldevel.rdp.cf-text.
                if (IsCfStandardFormat(formatId))
                {
                    type = UtiStringForCfFormat(type);
                }

                // An empty conversion result is reported as ConversionFailed, and nothing is
                // written for this type.
                if (convertedFormat.HasData)
                {
                    using (var data = NSData.FromBytes(convertedFormat.Handle, (uint)convertedFormat.Length))
                    {
                        Monitor.Pasteboard.SetDataForType(data, type);
                    }
                }
                else
                {
                    RaiseOnClipboardOperationFailed(ClipboardOperation.ClientPaste, ClipboardFailureEventArgs.FailureReason.ConversionFailed);
                    return;
                }

            }
            catch (Exception e)
            {
                NativeRdp.WLog_ERR(Tag, $"Failed to render clipboard format {type}: {e}");
                RaiseOnClipboardOperationFailed(ClipboardOperation.ClientPaste, ClipboardFailureEventArgs.FailureReason.ConversionFailed);
                return;
            }
            finally
            {
                // Runs on every path after the response arrives, so the converted and raw buffers
                // are released whether or not the data reached the pasteboard.
                convertedFormat?.Dispose();
                renderData?.Dispose();
                stopWatch.Stop();
                NativeRdp.WLog_DBG(Tag, $"Rendered in {stopWatch.ElapsedMilliseconds}ms");
            }
        }

        /// <summary>
        /// Sends a new format list only when the change count moved and the change was not the
        /// client's own write. For example, after the client's write changed the count from 7 to 8,
        /// a notification carrying 8 is skipped once, the flag is cleared and 8 is recorded.
        /// </summary>
        private void UpdateClipboard(uint currentChangeCount)
        {
            if (currentChangeCount != changeCount && !ignoreNextUpdate)
            {
                SendFormatList();
            }

            // Cleared and recorded on every notification, so the skip covers exactly one
            // notification and later comparisons start from the newest count.
            ignoreNextUpdate = false;
            changeCount = currentChangeCount;
        }

        private void Monitor_OnPasteboardChanged(uint changeCount)
        {
            UpdateClipboard(changeCount);
        }
    }
}
