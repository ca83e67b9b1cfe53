/*
 * Turns HTML text from a reader into a sequence of text, tag, comment and doctype tokens, one per
 * TryRead call. TryRead reads one character and dispatches: '<' goes to the tag, comment and
 * doctype readers, and anything else goes to ReadText, which decodes entities through ReadEntity.
 * Every reader builds its output in one shared pooled char buffer. GetCurrentContent then copies
 * that buffer into a new array and resets it for the next token. Void elements such as br and img
 * become self-closing tags, so callers need not expect a matching close tag.
 */
using System;
using System.Buffers;
using System.IO;
using System.Runtime.CompilerServices;
using Avalonia.Controls.Documents.Serialization.Html;

/// <summary>
/// HTML tokenizer operating on a sequential text reader.
/// <para>
/// Produces a stream of <see cref="HtmlToken"/> values. Character entities in text tokens
/// are decoded; tag tokens contain raw tag text for on-demand attribute parsing.
/// </para>
/// <para>
/// Callers drive parsing by calling <see cref="TryRead"/>, enabling streaming
/// construction without building an intermediate token list.
/// </para>
/// <para>
/// Entity reference length is capped at <see cref="MaxEntityLength"/>.
/// </para>
/// </summary>
internal sealed class HtmlTokenizer : IDisposable
{
    /// <summary>
    /// Initial size requested from the shared pool; the pool may hand back a larger array, and Grow
    /// doubles from whatever length was actually rented.
    /// </summary>
    private const int ReadChunkSize = 512;
    private readonly TextReader _reader;
    private readonly bool _ownsReader;
    /// <summary>
    /// Scratch buffer reused by every token; only the first _bufferPos chars are meaningful.
    /// </summary>
    private char[] _buffer;
    private int _bufferPos;
    private bool _disposed;
    /// <summary>
    /// Set once Read returns -1; after that TryRead returns false without touching the reader
    /// again.
    /// </summary>
    private bool _eof;
    /// <summary>
    /// At most 10 chars after '&amp;' are gathered, so a long run such as "&amp;abcdefghijklmnop"
    /// is looked up only as "abcdefghij", and the rest is read as plain text.
    /// </summary>
    private const int MaxEntityLength = 10;

    /// <summary>
    /// Creates a tokenizer reading from a stream.
    /// </summary>
    public HtmlTokenizer(Stream stream, bool leaveOpen = false)
        : this(new StreamReader(stream, System.Text.Encoding.UTF8,
               detectEncodingFromByteOrderMarks: true, bufferSize: 4096, leaveOpen: leaveOpen),
               ownsReader: false)
    {
    }

    /// <summary>
    /// Creates a tokenizer reading from a string.
    /// </summary>
    public HtmlTokenizer(string html)
        : this(new StringReader(html), ownsReader: false)
    {
    }

    private HtmlTokenizer(TextReader reader, bool ownsReader)
    {
        _reader = reader;
        _ownsReader = ownsReader;
        _buffer = ArrayPool<char>.Shared.Rent(ReadChunkSize);
        _bufferPos = 0;
    }

    /// <summary>
    /// Disposes the reader and returns pooled buffers.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;

        // After the first return the buffer is replaced by an empty array, so the pooled array is
        // never returned twice.
        if (_buffer.Length > 0)
        {
            ArrayPool<char>.Shared.Return(_buffer);
            _buffer = [];
        }
        // Both public constructors pass ownsReader false, so the reader is disposed here; for a
        // stream, the StreamReader's leaveOpen flag decides whether the stream itself is closed.
        if (!_ownsReader)
            _reader!.Dispose();
    }

    /// <summary>
    /// Attempts to read the next token.
    /// </summary>
    public bool TryRead(out HtmlToken token)
    {
        if (_disposed || _eof)
        {
            token = default;
            return false;
        }

        while (true)
        {
            var next = _reader!.Read();
            if (next < 0)
            {
                _eof = true;
                token = default;
                return false;
            }

            // Empty tags and text runs that decode to nothing yield no token; reading continues.
            if (next == (int)'<' ? ReadAfterLessThanSign(out token) : ReadText((char)next, out token))
                return true;
        }
    }

    /// <summary>
    /// Collects characters up to the next '&lt;' or end of input without consuming the '&lt;', so
    /// the next TryRead starts on it. Returns false when entity handling produced nothing, for
    /// example a numeric entity beyond 0x10FFFF.
    /// </summary>
    private bool ReadText(char first, out HtmlToken token)
    {
        _bufferPos = 0;

        if (first == '&')
            ReadEntity();
        else
            Append(first);

        while (true)
        {
            var peek = _reader!.Peek();
            if (peek < 0 || peek == (int)'<')
                break;

            _reader.Read();

            if (peek == (int)'&')
                ReadEntity();
            else
                Append((char)peek);
        }

        if (_bufferPos == 0)
        {
            token = default;
            return false;
        }

        token = new HtmlToken(HtmlTokenKind.Text, GetCurrentContent());
        return true;
    }

    /// <summary>
    /// The '&lt;' is already consumed. Everything up to the next '&gt;' becomes tag content with
    /// the leading '/' and a trailing "/&gt;" removed, so "&lt;a href=x/&gt;" gives SelfClosingTag
    /// "a href=x".
    /// </summary>
    private bool ReadAfterLessThanSign(out HtmlToken token)
    {
        var peek = _reader!.Peek();

        if (peek == (int)'!')
        {
            _reader.Read();
            return ReadCommentOrDoctype(out token);
        }

        _bufferPos = 0;

        var closing = false;
        var selfClosing = false;

        if (peek == (int)'/')
        {
            closing = true;
            _reader.Read();
        }

        while (true)
        {
            var next = _reader.Read();
            if (next < 0 || next == (int)'>')
                break;

            // A '/' not directly before '>' is kept as content, so slashes inside attribute values
            // survive.
            if (next == (int)'/' && _reader.Peek() == (int)'>')
            {
                selfClosing = true;
                _reader.Read();
                break;
            }

            Append((char)next);
        }

        // "<>" and "</>" leave nothing in the buffer; no token is produced and TryRead keeps
        // reading.
        if (_bufferPos == 0)
        {
            token = default;
            return false;
        }

        var kind = closing ? HtmlTokenKind.CloseTag :
                   selfClosing ? HtmlTokenKind.SelfClosingTag : HtmlTokenKind.OpenTag;

        var contentSpan = _buffer.AsSpan(0, _bufferPos);
        // Only open tags are promoted; "</br>" remains a CloseTag.
        if (kind == HtmlTokenKind.OpenTag && IsVoidElement(contentSpan))
            kind = HtmlTokenKind.SelfClosingTag;

        token = new HtmlToken(kind, GetCurrentContent());
        return true;
    }

    private bool ReadCommentOrDoctype(out HtmlToken token)
    {
        // "<!-" followed by anything but a second '-' is not a comment; those chars are returned
        // verbatim as text, e.g. "<!-x" yields text "<!-x".
        if (_reader!.Peek() == (int)'-')
        {
            _reader.Read();
            var last = _reader.Read();
            if (last == (int)'-')
            {
                return ReadComment(out token);
            }

            _bufferPos = 0;
            Append('<');
            Append('!');
            Append('-');
            if (last >= 0)
                Append((char)last);
            token = new HtmlToken(HtmlTokenKind.Text, GetCurrentContent());
            return true;
        }

        // Any other "<!" form, including CDATA-like content, is returned as a Doctype token
        // holding everything up to '>'.
        _bufferPos = 0;
        while (true)
        {
            var next = _reader.Read();
            if (next < 0 || next == (int)'>')
                break;
            Append((char)next);
        }
        token = new HtmlToken(HtmlTokenKind.Doctype, GetCurrentContent());
        return true;
    }

    /// <summary>
    /// Reads until a '&gt;' preceded by at least two dashes, or until end of input, so an
    /// unterminated comment swallows the rest of the document. A '&gt;' after fewer dashes is kept
    /// as content.
    /// </summary>
    private bool ReadComment(out HtmlToken token)
    {
        _bufferPos = 0;
        var dashCount = 0;

        while (true)
        {
            var next = _reader!.Read();
            if (next < 0)
                break;

            if (next == (int)'-')
            {
                dashCount++;
            }
            else if (next == (int)'>' && dashCount >= 2)
            {
                // Removes the closing dashes already appended: for " a -->" dashCount is 2, two
                // chars are dropped, and the content becomes " a ". For four dashes only two are
                // removed here, and the check below drops the other pair.
                _bufferPos = Math.Max(0, _bufferPos - (dashCount - (dashCount > 2 ? dashCount - 2 : 0)));
                if (_bufferPos >= 2 && _buffer[_bufferPos - 1] == '-' && _buffer[_bufferPos - 2] == '-')
                    _bufferPos -= 2;
                break;
            }
            else
            {
                dashCount = 0;
            }

            Append((char)next);
        }

        token = new HtmlToken(HtmlTokenKind.Comment, GetCurrentContent());
        return true;
    }

    private void ReadEntity()
    {
        // Only a peek stops the loop at '<', '&', whitespace or end, so that char is left for the
        // caller; a ';' is consumed and ends the reference.
        Span<char> entityBuf = stackalloc char[MaxEntityLength];
        var entityLen = 0;
        var hasSemicolon = false;

        while (entityLen < MaxEntityLength)
        {
            var next = _reader!.Peek();
            if (next < 0 || next == (int)'<' || next == (int)'&' || IsWhitespace((char)next))
                break;

            _reader.Read();

            if (next == (int)';')
            {
                hasSemicolon = true;
                break;
            }

            entityBuf[entityLen++] = (char)next;
        }

        var entitySpan = entityBuf[..entityLen];
        if (TryDecodeNamedEntity(entitySpan, out var decoded))
        {
            Append(decoded);
            return;
        }

        // "&#x1F600;" gives 0x1F600, above 0xFFFF, so it is split into the surrogate pair D83D
        // DE00.
        if (entitySpan.Length > 1 && entitySpan[0] == '#' &&
            TryParseNumericEntity(entitySpan[1..], out var codePoint))
        {
            if (codePoint <= 0xFFFF)
            {
                Append((char)codePoint);
            }
            else if (codePoint <= 0x10FFFF)
            {
                codePoint -= 0x10000;
                Append((char)(0xD800 + (codePoint >> 10)));
                Append((char)(0xDC00 + (codePoint & 0x3FF)));
            }
            return;
        }

        // Unrecognised references are written back unchanged, including the ';' if one was
        // consumed, e.g. "&foo;" stays "&foo;".
        Append('&');
        for (var i = 0; i < entityLen; i++)
            Append(entityBuf[i]);
        if (hasSemicolon)
            Append(';');
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool IsWhitespace(char c) => c is '\t' or '\n' or '\f' or '\r' or ' ';

    private static bool TryDecodeNamedEntity(ReadOnlySpan<char> name, out char result)
    {
        result = '\0';

        // Names compare case-insensitively, so "&AMP;" also decodes to '&'.
        if (name.Equals("amp".AsSpan(), StringComparison.OrdinalIgnoreCase)) { result = '&'; return true; }
        if (name.Equals("lt".AsSpan(), StringComparison.OrdinalIgnoreCase)) { result = '<'; return true; }
        if (name.Equals("gt".AsSpan(), StringComparison.OrdinalIgnoreCase)) { result = '>'; return true; }
        if (name.Equals("quot".AsSpan(), StringComparison.OrdinalIgnoreCase)) { result = '"'; return true; }
        if (name.Equals("apos".AsSpan(), StringComparison.OrdinalIgnoreCase)) { result = '\''; return true; }
        if (name.Equals("nbsp".AsSpan(), StringComparison.OrdinalIgnoreCase)) { result = '\u00A0'; return true; }

        return false;
    }

    private static bool TryParseNumericEntity(ReadOnlySpan<char> digits, out int codePoint)
    {
        codePoint = 0;
        if (digits.Length == 0)
            return false;

        // Hex is capped at 6 digits and decimal at 7, so the accumulated value cannot overflow
        // int; "&#x41;" parses to 0x41.
        if (digits[0] == 'x' || digits[0] == 'X')
        {
            var hexDigits = digits[1..];
            if (hexDigits.Length == 0 || hexDigits.Length > 6)
                return false;

            foreach (var c in hexDigits)
            {
                var v = HexDigitValue(c);
                if (v < 0)
                    return false;
                codePoint = (codePoint << 4) | v;
            }
            return true;
        }

        if (digits.Length > 7)
            return false;

        foreach (var c in digits)
        {
            if (c is < '0' or > '9')
                return false;
            codePoint = (codePoint * 10) + (c - '0');
        }

        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int HexDigitValue(char c) => c switch
    {
        >= '0' and <= '9' => c - '0',
        >= 'a' and <= 'f' => c - 'a' + 10,
        >= 'A' and <= 'F' => c - 'A' + 10,
        _ => -1
    };

    /// <summary>
    /// The name ends at the first space, tab, CR or LF, so "img src=a" matches "img".
    /// </summary>
    private static bool IsVoidElement(ReadOnlySpan<char> content)
    {
        var nameEnd = 0;
        while (nameEnd < content.Length
               && content[nameEnd] != ' ' && content[nameEnd] != '\t'
               && content[nameEnd] != '\r' && content[nameEnd] != '\n')
        {
            nameEnd++;
        }

        var name = content[..nameEnd];

        return name.Equals("br".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || name.Equals("hr".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || name.Equals("img".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || name.Equals("input".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || name.Equals("meta".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || name.Equals("link".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || name.Equals("col".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || name.Equals("wbr".AsSpan(), StringComparison.OrdinalIgnoreCase);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void Append(char c)
    {
        if (_bufferPos >= _buffer.Length)
            Grow();
        _buffer[_bufferPos++] = c;
    }

    /// <summary>
    /// Pooled arrays are not cleared on return, and the copy covers only the filled prefix.
    /// </summary>
    private void Grow()
    {
        var newSize = _buffer.Length * 2;
        var newBuffer = ArrayPool<char>.Shared.Rent(newSize);
        _buffer.AsSpan(.._bufferPos).CopyTo(newBuffer);
        ArrayPool<char>.Shared.Return(_buffer);
        _buffer = newBuffer;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private ReadOnlyMemory<char> GetCurrentContent()
    {
        if (_bufferPos == 0)
            return ReadOnlyMemory<char>.Empty;

        // Copies into a fresh array so the token stays valid after the shared buffer is reused or
        // returned. Resetting _bufferPos also readies the buffer for the next token.
        var result = new char[_bufferPos];
        _buffer.AsSpan(0, _bufferPos).CopyTo(result);
        _bufferPos = 0;
        return result;
    }
}

/// <summary>
/// A single token from HTML tokenization.
/// </summary>
/// <param name="Kind">Token type.</param>
/// <param name="Value">Text/tag content.</param>
internal readonly record struct HtmlToken(HtmlTokenKind Kind, ReadOnlyMemory<char> Value)
{
}
