using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Rtf;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Layout;
using Avalonia.Media;

#region Parse state

/// <summary>
/// Character, paragraph, list and table formatting state of the current RTF group.
/// </summary>
internal struct ParseState
{
    public const int ScanLimit = 5;
    public int NestingLevel;
    public bool Bold;
    public int FontSize;
    public int FontIndex;
    public int ColorIndex;
    public int HighlightIndex;
    public bool Italic;
    public bool Strikethrough;
    public bool Superscript;
    public bool Subscript;
    public UnderlineStyle UnderlineStyle;
    public bool Caps;
    public bool SmallCaps;
    public bool Hidden;
    public bool Outline;
    public TextAlignment Alignment;
    public int LeftIndent;
    public int RightIndent;
    public int FirstLineIndent;
    public int SpaceBefore;
    public int SpaceAfter;
    public int LineSpacing;
    public Justification Background;
    public FlowDirection FlowDirection;
    /// <summary>
    /// `ParseState` is a struct, so assigning it copies every field. The `List` fields are
    /// references, though, so a copy shares those lists with the original until one of them is
    /// replaced.
    /// </summary>
    public List<TabStop>? TabStops;
    public TabStopAlignment TabAlignment;
    public TabStopLeader TabLeader;
    public BorderSpec BorderTop;
    public BorderSpec BorderBottom;
    public BorderSpec BorderLeft;
    public BorderSpec BorderRight;
    public int? ListId;
    public int? ListLevel;
    public int? OutlineLevel;
    public int? TableRow;
    public ShadingSpec ParagraphShading;
    public BorderSide Language;
    public string FontName;
    public int? Width;
    public int? Height;
    public int? Offset;
    public int? Gap;
    public bool IsPicture;
    public int Charset;
    public int PictureWidth;
    public bool IsSymbol;
    public bool IsField;
    public bool IsFootnote;
    public bool IsVisible;
    public bool IsLocked;
    public int ListIndex;
    public TextMarkerStyle MarkerStyle;
    public int MarkerOffset;
    public int ColumnStart;
    public int ColumnCount;
    public IReadOnlyList<ListLevel>? Objects;
    public bool IsEmbedded;
    public bool IsLinked;
    public List<int>? TabPositions;
    public List<bool>? CellFlags;
    public List<bool>? RowFlags;
    public bool IsFirstCell;
    public bool IsLastCell;
    public List<int>? CellWidths;
    public int CellIndex;
    public int RowIndex;
    public List<BorderSpec>? TopBorders;
    public List<BorderSpec>? BottomBorders;
    public List<BorderSpec>? LeftBorders;
    public List<BorderSpec>? RightBorders;
    public BorderSpec CellBorderTop;
    public BorderSpec CellBorderBottom;
    public BorderSpec CellBorderLeft;
    public BorderSpec CellBorderRight;
    public BorderSide CellShading;
    public List<VerticalAlignment?>? CellVerticalAlignments;
    public VerticalAlignment? RowVerticalAlignment;
    public int CellCount;
    public List<(int, int, int, int)>? CellMargins;
    public (int, int, int, int) DefaultMargins;
    public (int?, int?, int?, int?) OverrideMargins;
    public int RowCount;
    public BorderSpec FrameBorderTop;
    public BorderSpec FrameBorderBottom;
    public BorderSpec FrameBorderLeft;
    public BorderSpec FrameBorderRight;
    public BorderSide FrameShading;
    public int FrameWidth;
    public int FrameHeight;
    public bool IsFrame;
    public bool IsFrameAbsolute;

    /// <summary>
    /// Each access builds a fresh value. Any field not set below keeps its zero, false or null
    /// default from `default(ParseState)`.
    /// </summary>
    public static ParseState Default
    {
        get
        {
            var state = default(ParseState);
            // `FontSize` is in half-points, so 24 gives 12 pt through `FontSizePoints`.
            state.FontSize = 24;
            state.UnderlineStyle = UnderlineStyle.None;
            state.Alignment = TextAlignment.Left;
            state.Background = Justification.Left;
            state.FlowDirection = FlowDirection.LeftToRight;
            state.TabAlignment = TabStopAlignment.Left;
            state.TabLeader = TabStopLeader.None;
            state.Language = BorderSide.None;
            // Set to an empty string so `FontName` is not null in the default state.
            state.FontName = "";
            state.Charset = 1;
            state.IsVisible = true;
            state.MarkerStyle = TextMarkerStyle.Disc;
            state.ColumnCount = 1;
            return state;
        }
    }

    /// <summary>
    /// Converts half-points to points, for example 24 → 12.0 and 21 → 10.5. The `2d` divisor keeps
    /// the fraction.
    /// </summary>
    public readonly double FontSizePoints => FontSize / 2d;
    /// <summary>
    /// Uses 1440 twips and 96 pixels per inch. For example, 720 twips → 0.5 in → 48 px. Dividing by
    /// `1440d` avoids integer truncation.
    /// </summary>
    public static double TwipsToPixels(int twips) => twips / 1440d * 96d;
}

namespace Avalonia.Controls.Documents.Serialization.Rtf
{
    /// <summary>
    /// Tab stop read from RTF: position in twips, alignment and leader.
    /// </summary>
    public readonly record struct RtfTabStopMetadata
    {
        public int PositionTwips { get; init; }
        public string Alignment { get; init; }
        public string Leader { get; init; }
    }
}
#endregion

#region Token & tokenizer (RtfToken, RtfTokenizer)

/// <summary>
/// A single token produced by <see cref="RtfTokenizer"/>. Holds the token kind,
/// textual content, the recognised control word and the parameter parsed from a control word.
/// </summary>
internal readonly struct RtfToken : IEquatable<RtfToken>
{
    private readonly RtfTokenKind _kind;
    private readonly ControlWord _keyword;
    private readonly string _text;
    private readonly int? _parameter;

    /// <summary>The discriminator for <see cref="RtfTokenKind"/>.</summary>
    public RtfTokenKind Kind { get { return _kind; } }
    /// <summary>The recognised control word, or the unknown value for anything else.</summary>
    public ControlWord Keyword { get { return _keyword; } }
    /// <summary>
    /// Token content. For a control word this is the
    /// textual identifier (e.g. <c>"b"</c> for <c>\b</c>); for
    /// text tokens this is the literal run.
    /// </summary>
    public string Text { get { return _text; } }
    /// <summary>
    /// Numeric parameter for control words — e.g. <c>\cf5</c> has parameter
    /// <c>5</c>; <c>\b</c> has parameter <c>null</c>.
    /// </summary>
    public int? Parameter { get { return _parameter; } }
    public bool HasParameter { get { return Parameter.HasValue; } }

    /// <summary>
    /// A null `text` is stored as "", so `Text` is never null. `keyword` is `Unknown` unless a
    /// factory supplies one.
    /// </summary>
    public RtfToken(RtfTokenKind kind, string text = "", int? parameter = null, ControlWord keyword = ControlWord.Unknown)
    {
        _kind = kind;
        _text = text ?? "";
        _parameter = parameter;
        _keyword = keyword;
    }

    /// <summary>
    /// These are value-type properties that build a new token on each access, so no instance is
    /// shared.
    /// </summary>
    public static RtfToken EndOfFile { get { return new RtfToken(RtfTokenKind.EndOfFile); } }
    public static RtfToken GroupStart { get { return new RtfToken(RtfTokenKind.GroupStart, "{"); } }
    public static RtfToken GroupEnd { get { return new RtfToken(RtfTokenKind.GroupEnd, "}"); } }

    public static RtfToken FromKeyword(ControlWord keyword, int? parameter = null)
    {
        // The text comes from the control-word table, so `ToString` shows the same name a
        // `FromControlWord` token would.
        return new RtfToken(RtfTokenKind.ControlWord, RtfControlWordTable.ToName(keyword), parameter, keyword);
    }
    public static RtfToken FromControlWord(string name, int? parameter = null)
    {
        return new RtfToken(RtfTokenKind.ControlWord, name, parameter);
    }
    /// <summary>
    /// Produces a `LiteralChar` token, which `ToString` prints as a backslash followed by the
    /// symbol.
    /// </summary>
    public static RtfToken FromControlSymbol(char ch)
    {
        return new RtfToken(RtfTokenKind.LiteralChar, ch.ToString());
    }
    public static RtfToken FromQuotedText(string text)
    {
        return new RtfToken(RtfTokenKind.PlainText, text);
    }
    public static RtfToken FromBinary(string data)
    {
        return new RtfToken(RtfTokenKind.BinaryData, data);
    }

    /// <summary>
    /// For example, `\cf5` prints as `\cf5`, text prints in double quotes, and binary data prints
    /// only its length.
    /// </summary>
    public override string ToString()
    {
        return Kind switch
        {
            RtfTokenKind.ControlWord => HasParameter ? $"\\{Text}{Parameter}" : $"\\{Text}",
            RtfTokenKind.LiteralChar => $"\\{Text}",
            RtfTokenKind.GroupStart => "{",
            RtfTokenKind.GroupEnd => "}",
            RtfTokenKind.PlainText => $"\"{Text}\"",
            RtfTokenKind.BinaryData => $"[binary:{Text.Length} bytes]",
            RtfTokenKind.EndOfFile => "[EOF]",
            _ => $"[{Kind}]"
        };
    }

    public override bool Equals(object? obj) => obj is RtfToken token && Equals(token);
    /// <summary>
    /// `Keyword` is not compared. A `FromKeyword` token and a `FromControlWord` token with the same
    /// kind, name and parameter are equal. `GetHashCode` uses the same three fields, so hashing
    /// stays consistent with equality.
    /// </summary>
    public bool Equals(RtfToken other) => Kind == other.Kind && string.Equals(Text, other.Text, StringComparison.Ordinal) && Parameter == other.Parameter;
    public override int GetHashCode() => HashCode.Combine(Kind, Text, Parameter);
    public static bool operator ==(RtfToken left, RtfToken right) => left.Equals(right);
    public static bool operator !=(RtfToken left, RtfToken right) => !left.Equals(right);
}

/// <summary>
/// Low-level RTF tokenizer that reads a <see cref="TextReader"/> and produces
/// <see cref="RtfToken"/>s on demand. This is the token-level counterpart to
/// <see cref="RtfDocumentReader"/>'s parse-level interpretation.
/// <para>
/// <b>Thread safety:</b> This type is <b>not</b> thread-safe. Each instance
/// maintains unsynchronised mutable state (the <c>\uc</c> skip counter and
/// the scratch text buffer). Do not share instances across threads.
/// </para>
/// </summary>
internal sealed partial class RtfTokenizer : IDisposable
{
    private readonly TextReader _reader;
    private readonly bool _leaveOpen;
    private readonly StringBuilder _textBuffer;
    /// <summary>
    /// -2 means no character is buffered. It is kept apart from -1, which `TextReader.Read` returns
    /// at end of input.
    /// </summary>
    private int _peeked = -2;
    private bool _disposed;
    /// <summary>
    /// The maximum number of letters read as one control-word name.
    /// </summary>
    private const int MaxControlWordLength = 32;

    /// <summary>
    /// Builds one-character strings for codes 0–255 once, so single characters and decoded bytes
    /// need no new string.
    /// </summary>
    private static string[] CreateAsciiCharStrings()
    {
        string[] arr = new string[256];
        for (int i = 0; i < 256; i++)
            arr[i] = ((char)i).ToString();
        return arr;
    }

    private static string CharString(char c)
    {
        return c < 256 ? s_asciiChars[(int)c] : c.ToString();
    }

    /// <summary>
    /// Creates a tokenizer over a stream, decoded as ASCII unless another encoding is given.
    /// </summary>
    public RtfTokenizer(Stream stream, Encoding? encoding = null, bool leaveOpen = false)
        : this(new StreamReader(stream, encoding ?? Encoding.ASCII, false, 4096, leaveOpen), false)
    {
        // The chained constructor passes false, and this line replaces that value. With true,
        // neither the `StreamReader` nor the stream is disposed. With false, disposing the
        // `StreamReader` also closes the stream, because it was created without `leaveOpen`.
        _leaveOpen = leaveOpen;
    }

    private int _unicodeSkipCount = 1;
    private readonly Stack<int> _unicodeSkipStack = new Stack<int>();

    /// <summary>
    /// Creates a tokenizer over a <see cref="TextReader"/>.
    /// </summary>
    public RtfTokenizer(TextReader reader, bool leaveOpen = false)
    {
        _reader = reader ?? throw new ArgumentNullException(nameof(reader));
        _leaveOpen = leaveOpen;
        _textBuffer = new StringBuilder(64);
        _peeked = -2;
    }

    /// <summary>
    /// Creates a tokenizer over an in-memory RTF string.
    /// </summary>
    public RtfTokenizer(string rtf) : this(new StringReader(rtf ?? throw new ArgumentNullException(nameof(rtf))), false)
    { }

    /// <summary>Whether the tokenizer has reached end of input.</summary>
    public bool AtEnd { get { return PeekChar() < 0; } }

    /// <summary>Reads and returns the next complete RTF token from the input.</summary>
    /// <returns>The token, or <see cref="RtfToken.EndOfFile"/> when the input is exhausted.</returns>
    public RtfToken ReadToken()
    {
        // Bare CR and LF between tokens are dropped. Once input is exhausted, every call returns
        // `EndOfFile`.
        int ch;
        do
        {
            ch = ReadChar();
            if (ch < 0)
                return RtfToken.EndOfFile;
        }
        while (ch == '\r' || ch == '\n');

        switch (ch)
        {
            case '{':
                _unicodeSkipStack.Push(_unicodeSkipCount);
                return RtfToken.GroupStart;

            case '}':
                // A `}` with no matching `{` leaves the current count unchanged instead of
                // failing.
                if (_unicodeSkipStack.Count > 0)
                    _unicodeSkipCount = _unicodeSkipStack.Pop();
                return RtfToken.GroupEnd;

            case '\\':
                return ReadControlSequence();

            default:
                return ReadPlainText((char)ch);
        }
    }

    private RtfToken ReadControlSequence()
    {
        // A backslash at end of input yields `EndOfFile`, and the backslash itself is lost.
        int ch = PeekChar();
        if (ch < 0)
            return RtfToken.EndOfFile;

        // `char.IsLetter` also accepts non-ASCII letters, so those start a control word too.
        if (!char.IsLetter((char)ch))
        {
            // Consumes the symbol character that was only peeked.
            ReadChar();
            return ReadEscapedChar((char)ch);
        }

        return ReadControlWord();
    }

    private RtfToken ReadEscapedChar(char ch)
    {
        switch (ch)
        {
            // Escaped braces and backslashes come back as plain text, so the reader sees content
            // rather than group markers.
            case '\\':
            case '{':
            case '}':
                return RtfToken.FromQuotedText(CharString(ch));

            case '\'':
                return ReadHexCharacter();

            case '*':
                return RtfToken.FromControlSymbol('*');

            // `\~` becomes a no-break space (U+00A0).
            case '~':
                return RtfToken.FromQuotedText("\u00A0");

            case '-':
                return RtfToken.FromControlSymbol('-');

            // `\_` becomes a non-breaking hyphen (U+2011).
            case '_':
                return RtfToken.FromQuotedText("\u2011");

            // A backslash before a line break acts as `\par`. A CR+LF pair is consumed as one
            // break, so no second break appears.
            case '\n':
            case '\r':
                {
                    int next = PeekChar();
                    if (ch == '\r' && next == '\n')
                        ReadChar();

                    return RtfToken.FromKeyword(ControlWord.par);
                }

            // Unrecognised symbols pass through as `LiteralChar` tokens for the reader to handle.
            default:
                return RtfToken.FromControlSymbol(ch);
        }
    }

    private RtfToken ReadHexCharacter()
    {
        // Reads exactly two characters. End of input partway through yields `EndOfFile`.
        int hi = ReadChar();
        int lo = ReadChar();
        if (hi < 0 || lo < 0)
            return RtfToken.EndOfFile;

        // For example, `\'41` gives (4 << 4) | 1 = 0x41 = 65 → "A". The byte value is used
        // directly as the character code, with no code-page conversion.
        return RtfToken.FromQuotedText(CharString((char)((HexDigitValue((char)hi) << 4) | HexDigitValue((char)lo))));
    }

    private static int HexDigitValue(char ch)
    {
        // Any non-hex character counts as 0, so a malformed escape still produces a character.
        return ch switch
        {
            >= 'A' and <= 'F' => ch - 'A' + 10,
            >= 'a' and <= 'f' => ch - 'a' + 10,
            >= '0' and <= '9' => ch - '0',
            _ => 0
        };
    }

    /// <summary>
    /// Reads a control word's numeric parameter: an optional minus sign and up to ten digits.
    /// A value past the range of an int is clamped to it.
    /// </summary>
    private int ReadParameter()
    {
        // A minus sign with no digits after it gives 0.
        bool negative = false;
        if (PeekChar() == '-')
        {
            ReadChar();
            negative = true;
        }

        long value = 0;
        int digits = 0;
        // Ten digits fit in a `long` (at most 9,999,999,999). Any further digits stay in the
        // input.
        while (digits < 10 && PeekChar() is >= '0' and <= '9')
        {
            value = value * 10 + (ReadChar() - '0');
            digits++;
        }

        if (negative)
            value = -value;
        // For example, 9999999999 clamps to 2147483647, and -9999999999 clamps to `int.MinValue`.
        return (int)Math.Clamp(value, int.MinValue, int.MaxValue);
    }

    private RtfToken ReadControlWord()
    {
        // The name buffer is on the stack. Letters past 32 are not read and stay in the input.
        Span<char> buf = stackalloc char[MaxControlWordLength];
        int count = 0;
        while (count < MaxControlWordLength)
        {
            int ch = PeekChar();
            if (ch < 0 || !char.IsLetter((char)ch))
                break;

            buf[count++] = (char)ReadChar();
        }

        ReadOnlySpan<char> nameSpan = buf[..count];
        ControlWord wk = RtfControlWordTable.FindByName(nameSpan);
        int? param = null;

        // A parameter is read only when a minus sign or digit immediately follows the name.
        int next = PeekChar();
        if (next == '-' || (next >= '0' && next <= '9'))
        {
            param = ReadParameter();
        }

        // One space after a control word is its delimiter and is consumed. Any further spaces
        // become text.
        if (PeekChar() == ' ')
            ReadChar();

        if (wk == ControlWord.uc && param.HasValue)
            _unicodeSkipCount = Math.Max(0, param.Value);

        if (wk == ControlWord.u)
            return HandleUnicode(param);

        if (wk != ControlWord.Unknown)
            return RtfToken.FromKeyword(wk, param);

        // An unrecognised name keeps its text and parameter, with keyword `Unknown`.
        return RtfToken.FromControlWord(nameSpan.ToString(), param);
    }

    private RtfToken HandleUnicode(int? param)
    {
        if (!param.HasValue)
            return RtfToken.FromKeyword(ControlWord.u);

        SkipUcFallback(_unicodeSkipCount);

        int rawValue = param.Value;
        if (rawValue < 0)
            rawValue += 65536;

        // Values up to 0xFFFF, including lone surrogate halves, become one UTF-16 unit.
        if (rawValue >= 0 && rawValue <= 0xFFFF)
            return RtfToken.FromQuotedText(CharString((char)rawValue));

        // Values in 0x10000–0x10FFFF become a surrogate pair.
        if (rawValue > 0xFFFF && rawValue <= 0x10FFFF)
            return RtfToken.FromQuotedText(char.ConvertFromUtf32(rawValue));

        // Anything below -65536 or above 0x10FFFF becomes "?".
        return RtfToken.FromQuotedText("?");
    }

    private void SkipUcFallback(int count)
    {
        if (count <= 0)
            return;

        for (int i = 0; i < count; i++)
        {
            int ch = PeekChar();
            if (ch < 0)
                return;

            // A `\'hh` escape counts as one fallback unit and consumes four characters. Any other
            // backslash consumes itself plus the next character as one unit.
            if (ch == '\\')
            {
                ReadChar();
                if (PeekChar() == '\'')
                {
                    ReadChar();
                    ReadChar();
                    ReadChar();
                }
                else
                {
                    ReadChar();
                }
            }
            else if (ch == '{' || ch == '}')
            {
                return;
            }
            else
            {
                ReadChar();
            }
        }
    }

    private RtfToken ReadPlainText(char first)
    {
        // The shared buffer is reused for every text run, which is one reason an instance must not
        // be shared across threads.
        _textBuffer.Clear();
        _textBuffer.Append(first);
        while (true)
        {
            int ch = PeekChar();
            // A run ends at a brace, backslash, CR, LF or end of input, so a text token never
            // contains a line break. Spaces are kept.
            if (ch < 0 || ch == '{' || ch == '}' || ch == '\\' || ch == '\r' || ch == '\n')
                break;
            _textBuffer.Append((char)ReadChar());
        }

        return RtfToken.FromQuotedText(_textBuffer.ToString());
    }

    private int PeekChar()
    {
        // Reads at most one character ahead and caches it until `ReadChar` takes it.
        if (_peeked == -2)
            _peeked = _reader.Read();
        return _peeked;
    }

    private int ReadChar()
    {
        int ch;
        if (_peeked == -2)
        {
            ch = _reader.Read();
        }
        else
        {
            // Hands back the cached character and clears the cache, so the next peek reads fresh
            // input.
            ch = _peeked;
            _peeked = -2;
        }
        return ch;
    }

    /// <summary>Releases the underlying <see cref="TextReader"/>.</summary>
    public void Dispose()
    {
        // A second `Dispose` does nothing.
        if (_disposed)
            return;

        _disposed = true;
        if (!_leaveOpen)
            _reader.Dispose();
    }

    private static readonly string[] s_asciiChars = CreateAsciiCharStrings();
}
#endregion
