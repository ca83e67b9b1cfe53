using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// One HTTP/1.1 connection to the WebDAV server, kept open between requests and opened again
    /// when the server closes it. Each request returns the status code as text ("207", ...).
    /// </summary>
    internal class WebDavChannel
    {
        private const int CONTINUE_WAIT = 1000;

        private readonly Upper upper;

        private readonly WebDav.Context context;

        private Connection connection;

        private Stream stream;

        private readonly WorkBuffer input = new(8000);

        public WebDavChannel(Upper upper, WebDav.Context context)
        {
            this.upper = upper;
            this.context = context;
        }

        #region Requests

        public async Task<string> RequestCopyMoveAsync(bool isCopy, string sourcePath, string destPath, bool isOverwrite)
        {
            string headers = $"Destination: {this.Url(destPath)}\r\nOverwrite: {(isOverwrite ? 'T' : 'F')}\r\n";
            return (await this.RequestAsync(isCopy ? "COPY" : "MOVE", sourcePath, headers, null)).Code;
        }

        public async Task<string> RequestDeleteAsync(string path, bool isDirectory)
        {
            return (await this.RequestAsync("DELETE", Collection(path, isDirectory), string.Empty, null)).Code;
        }

        public async Task<(string, ListItem[])> RequestEvaluateDirAsync(string path)
        {
            return await this.PropfindAsync(Collection(path, true), 1, true);
        }

        public async Task<(string, ListItem)> RequestEvaluateItemAsync(string path)
        {
            (string code, ListItem[] items) = await this.PropfindAsync(path, 0, false);
            return (code, items.FirstOrDefault() ?? new ListItem());
        }

        public async Task<bool> RequestExistAsync(string path, bool isDirectory)
        {
            (string code, _) = await this.PropfindAsync(Collection(path, isDirectory), 0, false);
            return code[0] == '2';
        }

        /// <summary>
        /// Writes the body to stream; offset and length ask for a range when length is not 0.
        /// </summary>
        public async Task<string> RequestGetAsync(Stream target, string path, long offset, long length)
        {
            string headers = length > 0 ? $"Range: bytes={offset}-{offset + length - 1}\r\n" : string.Empty;
            await this.SendAsync("GET", path, headers, null);
            (string code, Dictionary<string, string> replyHeaders) = await this.ReadStatusAsync();
            await this.ReadBodyAsync(replyHeaders, code[0] == '2' ? target : null);
            return code;
        }

        public async Task<(string, ListItem[])> RequestListDirAsync(TransferList transfer)
        {
            (string code, ListItem[] items) = await this.PropfindAsync(Collection(transfer.destPath, true), 1, true);
            if (!transfer.isShowHidden)
            {
                items = items.Where(i => !i.FileName.StartsWith('.')).ToArray();
            }

            return (code, items);
        }

        public async Task<string> RequestMakeDirAsync(string path)
        {
            return (await this.RequestAsync("MKCOL", path, string.Empty, null)).Code;
        }

        /// <summary>
        /// Sends the PUT header and returns the server's first answer: "100" when the body is to
        /// follow through WriteAsync and WaitPutResponseAsync, or a final status. A server that
        /// doesn't answer 100 Continue within a second is sent the body all the same. Without
        /// overwrite an existing file makes the server answer 412.
        /// </summary>
        public async Task<string> RequestPutAsync(string path, long size, bool isOverwrite)
        {
            string headers = $"Content-Length: {size}\r\nExpect: 100-continue\r\n" + (isOverwrite ? string.Empty : "If-None-Match: *\r\n");
            await this.SendAsync("PUT", path, headers, null);

            using CancellationTokenSource wait = CancellationTokenSource.CreateLinkedTokenSource(this.upper.Cancel.Token);
            wait.CancelAfter(CONTINUE_WAIT);
            try
            {
                while (true)
                {
                    await this.FillAsync(wait.Token);
                    if (this.IndexOfHeaderEnd() >= 0)
                    {
                        break;
                    }
                }
            }
            catch (OperationCanceledException) when (!this.upper.Cancel.IsCancellationRequested)
            {
                return "100";
            }

            (string code, Dictionary<string, string> replyHeaders) = await this.ReadStatusAsync(false);
            if (code[0] != '1')
            {
                await this.ReadBodyAsync(replyHeaders, null);
            }

            return code;
        }

        public async Task<string> RequestRenameAsync(string sourcePath, string destPath, bool isDirectory, bool isOverwrite)
        {
            return await this.RequestCopyMoveAsync(false, Collection(sourcePath, isDirectory), Collection(destPath, isDirectory), isOverwrite);
        }

        public async Task<string> RequestStatAsync(string path, bool isDirectory)
        {
            return (await this.PropfindAsync(Collection(path, isDirectory), 0, false)).Item1;
        }

        public async Task<string> WaitPutResponseAsync()
        {
            (string code, Dictionary<string, string> replyHeaders) = await this.ReadStatusAsync(false);
            await this.ReadBodyAsync(replyHeaders, null);
            return code;
        }

        public async Task WriteAsync(WorkBuffer buffer)
        {
            await this.stream.WriteAsync(buffer.Memory, this.upper.Cancel.Token);
        }

        #endregion

        #region HTTP

        private static string Collection(string path, bool isDirectory)
        {
            return isDirectory && !path.EndsWith('/') ? path + "/" : path;
        }

        private string Url(string path)
        {
            return this.context.rootUrl + Escape(this.Full(path));
        }

        /// <summary>
        /// The session's paths are below the configured resource path, if any.
        /// </summary>
        private string Full(string path)
        {
            return (this.upper.String(StringId.WEBDAV_RESOURCE_PATH) ?? string.Empty).TrimEnd('/') + path;
        }

        private static string Escape(string path)
        {
            return string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
        }

        private async Task<(string Code, Dictionary<string, string> Headers, byte[] Body)> RequestAsync(string method, string path, string headers, byte[] body)
        {
            await this.SendAsync(method, path, headers, body);
            (string code, Dictionary<string, string> replyHeaders) = await this.ReadStatusAsync();
            MemoryStream content = new();
            await this.ReadBodyAsync(replyHeaders, content);
            return (code, replyHeaders, content.ToArray());
        }

        private async Task<(string, ListItem[])> PropfindAsync(string path, int depth, bool isSkipSelf)
        {
            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><D:propfind xmlns:D=\"DAV:\"><D:prop>"
                + "<D:resourcetype/><D:getcontentlength/><D:getlastmodified/></D:prop></D:propfind>");
            string headers = $"Depth: {depth}\r\nContent-Type: application/xml; charset=utf-8\r\n";
            (string code, _, byte[] reply) = await this.RequestAsync("PROPFIND", path, headers, body);
            if (code[0] != '2')
            {
                return (code, Array.Empty<ListItem>());
            }

            return (code, ParseMultiStatus(reply, this.Full(path), isSkipSelf));
        }

        /// <summary>
        /// The entries of a 207 Multi-Status answer; with isSkipSelf the entry of the requested
        /// collection itself is left out.
        /// </summary>
        private static ListItem[] ParseMultiStatus(byte[] reply, string path, bool isSkipSelf)
        {
            XmlDocument document = new();
            document.LoadXml(Encoding.UTF8.GetString(reply));
            XmlNamespaceManager ns = new(document.NameTable);
            ns.AddNamespace("D", "DAV:");
            string self = Uri.UnescapeDataString(path).TrimEnd('/');
            List<ListItem> items = new();
            foreach (XmlNode response in document.SelectNodes("//D:response", ns)!)
            {
                string href = Uri.UnescapeDataString(response.SelectSingleNode("D:href", ns)?.InnerText ?? string.Empty);
                if (Uri.TryCreate(href, UriKind.Absolute, out Uri absolute))
                {
                    href = Uri.UnescapeDataString(absolute.AbsolutePath);
                }

                href = href.TrimEnd('/');
                if (isSkipSelf && href == self)
                {
                    continue;
                }

                ListItem item = new()
                {
                    FileName = href.Substring(href.LastIndexOf('/') + 1),
                    IsDirectory = response.SelectSingleNode(".//D:resourcetype/D:collection", ns) != null,
                };
                if (long.TryParse(response.SelectSingleNode(".//D:getcontentlength", ns)?.InnerText, out long size))
                {
                    item.Size = size;
                }

                if (DateTime.TryParse(response.SelectSingleNode(".//D:getlastmodified", ns)?.InnerText, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime modify))
                {
                    item.Modify = modify;
                }

                items.Add(item);
            }

            return items.ToArray();
        }

        private async Task ConnectAsync()
        {
            this.connection?.Close();
            this.input.Clear();
            this.connection = new TcpConnection();
            await this.connection.ConnectAsync(this.context.host, this.context.port, NetworkFamilyHint.IPV_ANY, this.upper.Cancel.Token);
            this.stream = this.connection.Stream;
        }

        private async Task SendAsync(string method, string path, string headers, byte[] body)
        {
            if (this.connection == null || !this.connection.Connected)
            {
                await this.ConnectAsync();
            }

            if (this.context.authorizationLevel == HttpAuthorization.BASIC && this.context.basicAuthData == null)
            {
                string user = this.upper.String(StringId.USER);
                if (!string.IsNullOrEmpty(user))
                {
                    string auth = Helper.HttpAuthBasicData(user, this.upper.String(StringId.PASSWORD) ?? string.Empty);
                    this.context.basicAuthData = Encoding.ASCII.GetBytes($"Authorization: Basic {auth}\r\n");
                }
            }

            string requestLine = $"{method} {Escape(this.Full(path))} HTTP/1.1";
            if (!this.context.isNoCommandReplyLog)
            {
                this.upper.LogCommand(requestLine);
            }

            WorkBuffer request = new(500);
            request.AppendUtf8(requestLine + "\r\n" + this.context.hostHeader + headers);
            if (this.context.basicAuthData != null)
            {
                request.Append(this.context.basicAuthData);
            }

            if (body != null)
            {
                request.AppendUtf8($"Content-Length: {body.Length}\r\n");
            }

            request.AppendUtf8("\r\n");
            if (body != null)
            {
                request.Append(body);
            }

            try
            {
                await this.stream.WriteAsync(request.Memory, this.upper.Cancel.Token);
            }
            catch (IOException)
            {
                // The server closed the kept connection: the request goes again on a new one.
                await this.ConnectAsync();
                await this.stream.WriteAsync(request.Memory, this.upper.Cancel.Token);
            }
        }

        private async Task FillAsync(CancellationToken token)
        {
            int count = await this.stream.ReadAsync(this.input.AvailableMemory(), token);
            if (count == 0)
            {
                throw new IOException("Connection closed by the server");
            }

            this.input.AvailableCommit(count);
        }

        private int IndexOfHeaderEnd()
        {
            return this.input.ReadOnlySpan.IndexOf("\r\n\r\n"u8);
        }

        /// <summary>
        /// Reads a status line and its headers. Interim 1xx answers other than the one asked for
        /// are skipped unless isSkipInterim is false.
        /// </summary>
        private async Task<(string, Dictionary<string, string>)> ReadStatusAsync(bool isSkipInterim = true)
        {
            while (true)
            {
                int end;
                while ((end = this.IndexOfHeaderEnd()) < 0)
                {
                    await this.FillAsync(this.upper.Cancel.Token);
                }

                string[] lines = Encoding.UTF8.GetString(this.input.ReadOnlySpan.Slice(0, end)).Split("\r\n");
                this.input.Delete(0, end + 4);
                if (!this.context.isNoCommandReplyLog)
                {
                    this.upper.LogReply(lines[0]);
                }

                string[] status = lines[0].Split(' ', 3);
                if (status.Length < 2 || !status[0].StartsWith("HTTP/", StringComparison.Ordinal))
                {
                    throw new InvalidDataException("Invalid HTTP reply: " + lines[0]);
                }

                Dictionary<string, string> headers = new(StringComparer.OrdinalIgnoreCase);
                foreach (string line in lines.Skip(1))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }

                if (status[1][0] == '1' && isSkipInterim)
                {
                    continue;
                }

                return (status[1], headers);
            }
        }

        /// <summary>
        /// Reads a body sized by Content-Length or sent chunked into target, or drops it when
        /// target is null. A reply that has neither ends with the connection.
        /// </summary>
        private async Task ReadBodyAsync(Dictionary<string, string> headers, Stream target)
        {
            if (headers.TryGetValue("Transfer-Encoding", out string encoding) && encoding.Contains("chunked", StringComparison.OrdinalIgnoreCase))
            {
                while (true)
                {
                    int lineEnd;
                    while ((lineEnd = this.input.ReadOnlySpan.IndexOf("\r\n"u8)) < 0)
                    {
                        await this.FillAsync(this.upper.Cancel.Token);
                    }

                    string sizeText = Encoding.ASCII.GetString(this.input.ReadOnlySpan.Slice(0, lineEnd)).Split(';')[0].Trim();
                    this.input.Delete(0, lineEnd + 2);
                    long size = long.Parse(sizeText, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    await this.CopyAsync(size + 2, target, 2);
                    if (size == 0)
                    {
                        return;
                    }
                }
            }

            if (headers.TryGetValue("Content-Length", out string lengthText))
            {
                await this.CopyAsync(long.Parse(lengthText, CultureInfo.InvariantCulture), target, 0);
                return;
            }

            if (headers.TryGetValue("Connection", out string connectionHeader) && connectionHeader.Equals("close", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    while (true)
                    {
                        await this.CopyAsync(this.input.Size, target, 0);
                        await this.FillAsync(this.upper.Cancel.Token);
                    }
                }
                catch (IOException)
                {
                    this.connection.Close();
                    this.connection = null;
                }
            }
        }

        /// <summary>
        /// Moves count bytes of the body to target; the last trailer bytes (a chunk's CRLF) are
        /// dropped.
        /// </summary>
        private async Task CopyAsync(long count, Stream target, int trailer)
        {
            long left = count;
            while (left > 0)
            {
                if (this.input.Size == 0)
                {
                    await this.FillAsync(this.upper.Cancel.Token);
                }

                int take = (int)Math.Min(left, this.input.Size);
                int data = (int)Math.Max(0, Math.Min(take, left - trailer));
                if (target != null && data > 0)
                {
                    await target.WriteAsync(this.input.Memory.Slice(0, data), this.upper.Cancel.Token);
                }

                this.input.Delete(0, take);
                left -= take;
            }
        }

        #endregion
    }
}
