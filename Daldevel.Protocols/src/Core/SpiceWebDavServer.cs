/*
 * Serves a directory tree over a subset of WebDAV, working on raw bytes rather than a socket. A
 * caller pushes received bytes into FeedData, which buffers them until one whole request (headers
 * plus a Content-Length body) is present, then returns the encoded response, or null while more
 * bytes are needed. ProcessRequest parses the request line and dispatches on the method to a
 * handler. Each handler maps the URL onto a path under the root through ResolvePath, acts on the
 * file system and encodes its reply, mostly through BuildResponse. The receive buffer and its fill
 * count are the only state carried between calls.
 */
using System.Text;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Simple WebDAV server providing read-write file sharing.
/// </summary>
internal class SpiceWebDavServer
{
    /// <summary>
    /// Stored in absolute, normalized form once, so ResolvePath can check paths against it by
    /// string prefix.
    /// </summary>
    private readonly string rootPath;
    /// <summary>
    /// Called with a format string and its arguments, for example the method and raw URL of each
    /// request.
    /// </summary>
    private readonly Action<string, object[]> log;
    /// <summary>
    /// Holds bytes not yet consumed across FeedData calls; it starts at 64 KiB and is replaced by a
    /// larger array whenever incoming data would not fit.
    /// </summary>
    private byte[] requestBuffer = new byte[65536];
    /// <summary>
    /// Number of valid bytes at the start of requestBuffer; bytes beyond it are stale.
    /// </summary>
    private int requestBufferLength;

    public SpiceWebDavServer(string rootPath, Action<string, object[]> log)
    {
        // A relative root is resolved against the process's current directory at construction
        // time.
        this.rootPath = Path.GetFullPath(rootPath);
        this.log = log;
    }

    /// <summary>
    /// Appends data and answers at most one request per call; if the buffer now holds two complete
    /// requests, the second stays buffered until the next call.
    /// </summary>
    public byte[]? FeedData(ReadOnlySpan<byte> data)
    {
        if (requestBufferLength + data.Length > requestBuffer.Length)
        {
            // Grows to double the size or to exactly what is needed, whichever is larger: with
            // 60000 bytes held in a 65536-byte buffer and 10000 arriving, the new size is 131072.
            var newBuffer = new byte[Math.Max(requestBuffer.Length * 2, requestBufferLength + data.Length)];
            Buffer.BlockCopy(requestBuffer, 0, newBuffer, 0, requestBufferLength);
            requestBuffer = newBuffer;
        }

        data.CopyTo(requestBuffer.AsSpan(requestBufferLength));
        requestBufferLength += data.Length;

        // The header block is rescanned from the start on every call; headerEnd is the index of
        // the blank-line CRLFCRLF, so headers plus terminator take headerEnd + 4 bytes.
        var headerEnd = FindHeaderEnd(requestBuffer, requestBufferLength);
        if (headerEnd < 0)
            return null;

        var contentLength = GetContentLength(requestBuffer, headerEnd);
        // A negative length, or one whose total would exceed the largest array size, leaves no way
        // to find where the request ends, so all buffered bytes are discarded along with the 400
        // reply.
        if (contentLength < 0 || contentLength > Array.MaxLength - headerEnd - 4)
        {
            requestBufferLength = 0;
            return BuildResponse(400, "Bad Request", "text/plain", "Requête invalide"u8);
        }

        // For example, headerEnd 100 and Content-Length 50 give 104 header bytes plus the body,
        // 154 in all.
        var totalRequestLength = headerEnd + 4 + contentLength;

        if (requestBufferLength < totalRequestLength)
            return null;

        // The span views requestBuffer directly, so ProcessRequest must be finished with it before
        // the leftover bytes are shifted over it below.
        var request = new ReadOnlySpan<byte>(requestBuffer, 0, totalRequestLength);
        var response = ProcessRequest(request, headerEnd);

        // Bytes past this request (the start of a pipelined next one) move to the front so the
        // next call sees them at offset 0.
        var remaining = requestBufferLength - totalRequestLength;
        if (remaining > 0)
            Buffer.BlockCopy(requestBuffer, totalRequestLength, requestBuffer, 0, remaining);
        requestBufferLength = remaining;

        return response;
    }

    private byte[] ProcessRequest(ReadOnlySpan<byte> request, int headerEnd)
    {
        // The request line ends at the first CR; everything before it is decoded as text.
        var requestLineEnd = request.IndexOf((byte)'\r');
        if (requestLineEnd < 0)
            return BuildResponse(400, "Bad Request", "text/plain", "Requête invalide"u8);

        var firstLine = Encoding.UTF8.GetString(request[..requestLineEnd]);
        var parts = firstLine.Split(' ');
        if (parts.Length < 2)
            return BuildResponse(400, "Bad Request", "text/plain", "Requête invalide"u8);

        var method = parts[0];
        // The target is kept exactly as sent, still percent-encoded; handlers decode it through
        // ResolvePath.
        var urlPath = parts[1];
        // The decoded text includes the request line and the terminating blank line, and header
        // lookups search all of it.
        var headers = Encoding.UTF8.GetString(request[..(headerEnd + 4)]);

        ReadOnlySpan<byte> body = ReadOnlySpan<byte>.Empty;
        var bodyStart = headerEnd + 4;
        if (bodyStart < request.Length)
            body = request[bodyStart..];

        log("[WebDAV] {0} {1}", [method, urlPath]);

        // The method is matched case-insensitively; HEAD reuses the GET handler with the body left
        // out.
        return method.ToUpperInvariant() switch
        {
            "OPTIONS" => HandleOptions(),
            "PROPFIND" => HandlePropfind(urlPath, headers),
            "GET" => HandleGet(urlPath, true),
            "HEAD" => HandleGet(urlPath, false),
            "PUT" => HandlePut(urlPath, body),
            "MKCOL" => HandleMkcol(urlPath),
            "DELETE" => HandleDelete(urlPath),
            "MOVE" => HandleMove(urlPath, headers),
            _ => BuildResponse(405, "Method Not Allowed", "text/plain", Encoding.UTF8.GetBytes("Méthode non prise en charge : " + method))
        };
    }

    private byte[] HandleOptions()
    {
        // Lists the methods the switch above dispatches and announces DAV compliance classes 1 and
        // 2.
        var response = "HTTP/1.1 200 OK\r\n" +
                       "Allow: OPTIONS, PROPFIND, GET, HEAD, PUT, DELETE, MKCOL, MOVE\r\n" +
                       "DAV: 1, 2\r\n" +
                       "Content-Length: 0\r\n\r\n";
        return Encoding.UTF8.GetBytes(response);
    }

    /// <summary>
    /// Any request body is ignored and the same fixed set of properties is reported. Depth 0 lists
    /// only the target; every depth of 1 or more, infinity included, lists only the immediate
    /// children, with no recursion.
    /// </summary>
    private byte[] HandlePropfind(string urlPath, string headers)
    {
        var localPath = ResolvePath(urlPath);
        if (localPath is null)
            return BuildResponse(403, "Forbidden", "text/plain", "Accès refusé"u8);

        if (!File.Exists(localPath) && !Directory.Exists(localPath))
            return BuildResponse(404, "Not Found", "text/plain", "Ressource introuvable"u8);

        var depth = GetDepthHeader(headers);

        var sb = new StringBuilder();
        sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
        sb.Append("<D:multistatus xmlns:D=\"DAV:\">\r\n");

        if (File.Exists(localPath))
        {
            AppendFileResponse(sb, urlPath, new FileInfo(localPath));
        }
        else
        {
            AppendDirectoryResponse(sb, urlPath, new DirectoryInfo(localPath));

            if (depth >= 1)
            {
                var dir = new DirectoryInfo(localPath);
                // Trimming makes "/docs/" and "/docs" both yield "/docs/name" for children; child
                // names are percent-escaped while the parent part is reused as received.
                var basePath = urlPath.TrimEnd('/');

                try
                {
                    foreach (var subdir in dir.EnumerateDirectories())
                    {
                        var subHref = basePath + "/" + Uri.EscapeDataString(subdir.Name);
                        AppendDirectoryResponse(sb, subHref, subdir);
                    }

                    foreach (var file in dir.EnumerateFiles())
                    {
                        var fileHref = basePath + "/" + Uri.EscapeDataString(file.Name);
                        AppendFileResponse(sb, fileHref, file);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        sb.Append("</D:multistatus>\r\n");
        var body = Encoding.UTF8.GetBytes(sb.ToString());

        return BuildResponse(207, "Multi-Status", "application/xml; charset=utf-8", body);
    }

    private byte[] HandleGet(string urlPath, bool includeBody)
    {
        var localPath = ResolvePath(urlPath);
        if (localPath is null)
            return BuildResponse(403, "Forbidden", "text/plain", "Accès refusé"u8);

        // A directory requested with GET or HEAD gets its depth-1 PROPFIND listing (207) instead
        // of file content, including for HEAD.
        if (Directory.Exists(localPath))
            return HandlePropfind(urlPath, "Depth: 1\r\n");

        if (!File.Exists(localPath))
            return BuildResponse(404, "Not Found", "text/plain", "Fichier introuvable"u8);

        try
        {
            // HEAD skips reading the file, yet Content-Length still reports the size on disk from
            // FileInfo.
            var fileData = includeBody ? File.ReadAllBytes(localPath) : Array.Empty<byte>();
            var fileInfo = new FileInfo(localPath);
            var contentType = GuessContentType(localPath);

            // The "R" format writes the date in the RFC 1123 form HTTP expects.
            var header = $"HTTP/1.1 200 OK\r\n" +
                         $"Content-Type: {contentType}\r\n" +
                         $"Content-Length: {fileInfo.Length}\r\n" +
                         $"Last-Modified: {File.GetLastWriteTimeUtc(localPath):R}\r\n" +
                         $"\r\n";
            var headerBytes = Encoding.UTF8.GetBytes(header);

            if (!includeBody)
                return headerBytes;

            var response = new byte[headerBytes.Length + fileData.Length];
            Buffer.BlockCopy(headerBytes, 0, response, 0, headerBytes.Length);
            Buffer.BlockCopy(fileData, 0, response, headerBytes.Length, fileData.Length);
            return response;
        }
        catch (Exception ex)
        {
            return BuildResponse(500, "Internal Server Error", "text/plain", Encoding.UTF8.GetBytes("Erreur : " + ex.Message));
        }
    }

    /// <summary>
    /// The whole body is written in one call and missing parent directories are created first. The
    /// reply is 204 when a file already existed at the path and 201 when it is new; failures such
    /// as the path being a directory become 500.
    /// </summary>
    private byte[] HandlePut(string urlPath, ReadOnlySpan<byte> body)
    {
        var localPath = ResolvePath(urlPath);
        if (localPath is null)
            return BuildResponse(403, "Forbidden", "text/plain", "Accès refusé"u8);

        try
        {
            var exists = File.Exists(localPath);
            var dir = Path.GetDirectoryName(localPath);
            if (dir is not null && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            File.WriteAllBytes(localPath, body.ToArray());

            return exists
                ? BuildResponse(204, "No Content", null, ReadOnlySpan<byte>.Empty)
                : BuildResponse(201, "Created", null, ReadOnlySpan<byte>.Empty);
        }
        catch (Exception ex)
        {
            return BuildResponse(500, "Internal Server Error", "text/plain", Encoding.UTF8.GetBytes("Erreur : " + ex.Message));
        }
    }

    private byte[] HandleMkcol(string urlPath)
    {
        var localPath = ResolvePath(urlPath);
        if (localPath is null)
            return BuildResponse(403, "Forbidden", "text/plain", "Accès refusé"u8);

        // An existing file or directory at the path gives 405 rather than being treated as
        // success.
        if (Directory.Exists(localPath) || File.Exists(localPath))
            return BuildResponse(405, "Method Not Allowed", "text/plain", "La ressource existe déjà"u8);

        try
        {
            // CreateDirectory also creates any missing intermediate directories.
            Directory.CreateDirectory(localPath);
            return BuildResponse(201, "Created", null, ReadOnlySpan<byte>.Empty);
        }
        catch (Exception ex)
        {
            return BuildResponse(500, "Internal Server Error", "text/plain", Encoding.UTF8.GetBytes("Erreur : " + ex.Message));
        }
    }

    private byte[] HandleDelete(string urlPath)
    {
        var localPath = ResolvePath(urlPath);
        if (localPath is null)
            return BuildResponse(403, "Forbidden", "text/plain", "Accès refusé"u8);

        try
        {
            if (File.Exists(localPath))
            {
                File.Delete(localPath);
                return BuildResponse(204, "No Content", null, ReadOnlySpan<byte>.Empty);
            }

            if (Directory.Exists(localPath))
            {
                // Directories are deleted recursively, contents included.
                Directory.Delete(localPath, true);
                return BuildResponse(204, "No Content", null, ReadOnlySpan<byte>.Empty);
            }

            return BuildResponse(404, "Not Found", "text/plain", "Ressource introuvable"u8);
        }
        catch (Exception ex)
        {
            return BuildResponse(500, "Internal Server Error", "text/plain", Encoding.UTF8.GetBytes("Erreur : " + ex.Message));
        }
    }

    /// <summary>
    /// Files are moved with overwrite on and missing destination parents created; directories are
    /// moved without either, so a failing Directory.Move ends in a 500. Success always answers 201.
    /// </summary>
    private byte[] HandleMove(string urlPath, string headers)
    {
        var sourcePath = ResolvePath(urlPath);
        if (sourcePath is null)
            return BuildResponse(403, "Forbidden", "text/plain", "Accès refusé"u8);

        var destHeader = GetHeaderValue(headers, "Destination");
        if (destHeader is null)
            return BuildResponse(400, "Bad Request", "text/plain", "En-tête Destination manquant"u8);

        string destUrl;
        // For an absolute Destination URL only its path is used and its host is ignored;
        // AbsolutePath stays percent-encoded, and ResolvePath decodes it once.
        if (Uri.TryCreate(destHeader, UriKind.Absolute, out var destUri))
            destUrl = destUri.AbsolutePath;
        else
            destUrl = destHeader;

        var destPath = ResolvePath(destUrl);
        if (destPath is null)
            return BuildResponse(403, "Forbidden", "text/plain", "Destination refusée"u8);

        try
        {
            if (File.Exists(sourcePath))
            {
                var dir = Path.GetDirectoryName(destPath);
                if (dir is not null && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                File.Move(sourcePath, destPath, true);
                return BuildResponse(201, "Created", null, ReadOnlySpan<byte>.Empty);
            }

            if (Directory.Exists(sourcePath))
            {
                Directory.Move(sourcePath, destPath);
                return BuildResponse(201, "Created", null, ReadOnlySpan<byte>.Empty);
            }

            return BuildResponse(404, "Not Found", "text/plain", "Ressource source introuvable"u8);
        }
        catch (Exception ex)
        {
            return BuildResponse(500, "Internal Server Error", "text/plain", Encoding.UTF8.GetBytes("Erreur : " + ex.Message));
        }
    }

    /// <summary>
    /// Decodes percent escapes, strips leading slashes so Path.Combine does not treat the value as
    /// rooted, and normalizes with GetFullPath so ".." segments collapse. With root /srv/share,
    /// "/a/../b" becomes /srv/share/b, while "/../x" becomes /srv/x and yields null.
    /// </summary>
    private string? ResolvePath(string urlPath)
    {
        var decoded = Uri.UnescapeDataString(urlPath);
        var combined = Path.GetFullPath(Path.Combine(rootPath, decoded.TrimStart('/')));

        // Requiring the separator after the root stops a sibling such as /srv/share2 from passing
        // the prefix test; the comparison is ordinal and so case-sensitive.
        var rootWithSeparator = rootPath.EndsWith(Path.DirectorySeparatorChar)
            ? rootPath
            : rootPath + Path.DirectorySeparatorChar;
        if (!combined.Equals(rootPath, StringComparison.Ordinal) &&
            !combined.StartsWith(rootWithSeparator, StringComparison.Ordinal))
            return null;

        return combined;
    }

    /// <summary>
    /// Writes the status line, an optional Content-Type, and a Content-Length taken from the body
    /// length; callers pass a null content type for empty replies.
    /// </summary>
    private static byte[] BuildResponse(int statusCode, string statusText, string? contentType, ReadOnlySpan<byte> body)
    {
        var sb = new StringBuilder();
        sb.Append($"HTTP/1.1 {statusCode} {statusText}\r\n");
        if (contentType is not null)
            sb.Append($"Content-Type: {contentType}\r\n");
        sb.Append($"Content-Length: {body.Length}\r\n");
        sb.Append("\r\n");

        var headerBytes = Encoding.UTF8.GetBytes(sb.ToString());
        var response = new byte[headerBytes.Length + body.Length];
        Buffer.BlockCopy(headerBytes, 0, response, 0, headerBytes.Length);
        body.CopyTo(response.AsSpan(headerBytes.Length));
        return response;
    }

    private static int FindHeaderEnd(byte[] buffer, int length)
    {
        // Linear scan that returns -1 when fewer than four bytes are held or no blank line is
        // found yet.
        for (var i = 0; i <= length - 4; i++)
        {
            if (buffer[i] == '\r' && buffer[i + 1] == '\n' && buffer[i + 2] == '\r' && buffer[i + 3] == '\n')
                return i;
        }
        return -1;
    }

    private static int GetContentLength(byte[] buffer, int headerEnd)
    {
        // Only the bytes before the blank line are decoded. A missing or unparsable value counts
        // as 0, so the request is taken to have no body; a signed value such as "-5" parses and is
        // rejected by FeedData.
        var headers = Encoding.UTF8.GetString(buffer, 0, headerEnd);
        var value = GetHeaderValue(headers, "Content-Length");
        if (value is not null && int.TryParse(value, out var len))
            return len;
        return 0;
    }

    private static int GetDepthHeader(string headers)
    {
        // Absent or unparsable Depth values count as 1, and "infinity" maps to int.MaxValue, which
        // the caller treats like 1.
        var value = GetHeaderValue(headers, "Depth");
        if (value is null)
            return 1;
        if (value.Equals("infinity", StringComparison.OrdinalIgnoreCase))
            return int.MaxValue;
        if (int.TryParse(value, out var depth))
            return depth;
        return 1;
    }

    private static string? GetHeaderValue(string headers, string name)
    {
        var search = name + ":";
        // Takes the first case-insensitive occurrence of the name followed by a colon; the value
        // runs to the next CR, or to the end of the text, and is trimmed.
        var idx = headers.IndexOf(search, StringComparison.OrdinalIgnoreCase);
        if (idx < 0) return null;
        var start = idx + search.Length;
        var end = headers.IndexOf('\r', start);
        if (end < 0) end = headers.Length;
        return headers[start..end].Trim();
    }

    private static void AppendDirectoryResponse(StringBuilder sb, string href, DirectoryInfo dir)
    {
        // A collection's href always ends in exactly one slash, whatever the caller passed.
        var escaped = href.TrimEnd('/') + "/";

        sb.Append("  <D:response>\r\n");
        sb.Append($"    <D:href>{EscapeXml(escaped)}</D:href>\r\n");
        sb.Append("    <D:propstat>\r\n");
        sb.Append("      <D:prop>\r\n");
        sb.Append($"        <D:displayname>{EscapeXml(dir.Name)}</D:displayname>\r\n");
        sb.Append("        <D:resourcetype><D:collection/></D:resourcetype>\r\n");
        // Last-modified uses the RFC 1123 form, while creationdate uses an ISO 8601 UTC form.
        sb.Append($"        <D:getlastmodified>{dir.LastWriteTimeUtc:R}</D:getlastmodified>\r\n");
        sb.Append($"        <D:creationdate>{dir.CreationTimeUtc:yyyy-MM-ddTHH:mm:ssZ}</D:creationdate>\r\n");
        sb.Append("      </D:prop>\r\n");
        sb.Append("      <D:status>HTTP/1.1 200 OK</D:status>\r\n");
        sb.Append("    </D:propstat>\r\n");
        sb.Append("  </D:response>\r\n");
    }

    private static void AppendFileResponse(StringBuilder sb, string href, FileInfo file)
    {
        sb.Append("  <D:response>\r\n");
        sb.Append($"    <D:href>{EscapeXml(href)}</D:href>\r\n");
        sb.Append("    <D:propstat>\r\n");
        sb.Append("      <D:prop>\r\n");
        sb.Append($"        <D:displayname>{EscapeXml(file.Name)}</D:displayname>\r\n");
        // An empty resourcetype marks a plain file; only files report length and content type.
        sb.Append("        <D:resourcetype/>\r\n");
        sb.Append($"        <D:getcontentlength>{file.Length}</D:getcontentlength>\r\n");
        sb.Append($"        <D:getcontenttype>{GuessContentType(file.FullName)}</D:getcontenttype>\r\n");
        sb.Append($"        <D:getlastmodified>{file.LastWriteTimeUtc:R}</D:getlastmodified>\r\n");
        sb.Append($"        <D:creationdate>{file.CreationTimeUtc:yyyy-MM-ddTHH:mm:ssZ}</D:creationdate>\r\n");
        sb.Append("      </D:prop>\r\n");
        sb.Append("      <D:status>HTTP/1.1 200 OK</D:status>\r\n");
        sb.Append("    </D:propstat>\r\n");
        sb.Append("  </D:response>\r\n");
    }

    private static string EscapeXml(string s)
    {
        // The ampersand is replaced first so the entities added by the later replacements are not
        // escaped twice.
        return s.Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("\"", "&quot;")
                .Replace("'", "&apos;");
    }

    private static string GuessContentType(string path)
    {
        // The extension is lower-cased before matching, so ".PNG" and ".png" agree; files with no
        // extension or an unknown one get application/octet-stream.
        var ext = Path.GetExtension(path).ToLowerInvariant();
        return ext switch
        {
            ".txt" => "text/plain",
            ".htm" or ".html" => "text/html",
            ".css" => "text/css",
            ".js" => "application/javascript",
            ".json" => "application/json",
            ".xml" => "application/xml",
            ".pdf" => "application/pdf",
            ".zip" => "application/zip",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".gif" => "image/gif",
            ".svg" => "image/svg+xml",
            ".ico" => "image/x-icon",
            ".mp3" => "audio/mpeg",
            ".mp4" => "video/mp4",
            ".doc" or ".docx" => "application/msword",
            ".xls" or ".xlsx" => "application/vnd.ms-excel",
            _ => "application/octet-stream"
        };
    }
}
