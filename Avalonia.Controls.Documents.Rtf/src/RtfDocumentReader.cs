using System;
using Avalonia;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Rtf;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

/// <summary>
/// Reads the tokens of an RTF document into a <see cref="DocumentSnapshot"/>: paragraphs with their
/// alignment, indents and spacing; runs with their character formatting (bold, italic, underline,
/// strikethrough, super- and subscript, font, size, colours); line, tab and page breaks; tables;
/// hyperlink fields and PNG or JPEG pictures. Destinations it has no use for (style sheet, info,
/// headers and footers, list text, ignorable \* groups) are skipped whole.
/// </summary>
internal sealed class RtfDocumentReader
{
    private readonly RtfTokenizer _tokenizer;
    private readonly RtfTraceSink? _trace;
    private readonly DocumentSerializerOptions _options;
    private readonly DocumentSnapshotBuilder _builder = DocumentSnapshotBuilder.Create();
    private readonly Stack<ReaderState> _stack = new();
    private readonly List<string> _fonts = new();
    private readonly List<uint?> _colors = new();
    private readonly StringBuilder _run = new();
    private ReaderState _state;
    private InlineFormatting _runFormatting;
    private TextElementFormatting _runElementFormatting;
    private bool _paragraphOpen;
    private bool _inTable;
    private bool _inRow;
    private bool _inCell;
    private HyperlinkInlineDraft? _hyperlink;

    public RtfDocumentReader(RtfTokenizer tokenizer, RtfTraceSink? trace, DocumentSerializerOptions options)
    {
        _tokenizer = tokenizer ?? throw new ArgumentNullException(nameof(tokenizer));
        _trace = trace;
        _options = options ?? new DocumentSerializerOptions();
        _state = ReaderState.Default;
    }

    /// <summary>True once the document's \rtf group has been read.</summary>
    public bool IsFinished { get; private set; }

    public DocumentSnapshot Deserialize(CancellationToken cancellationToken)
    {
        bool sawHeader = false;
        int depth = 0;

        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var token = _tokenizer.ReadToken();
            switch (token.Kind)
            {
                case RtfTokenKind.EndOfFile:
                    Finish();
                    IsFinished = sawHeader;
                    return _builder.Build();

                case RtfTokenKind.GroupStart:
                    depth++;
                    _stack.Push(_state);
                    break;

                case RtfTokenKind.GroupEnd:
                    EndGroup();
                    depth--;
                    if (depth <= 0 && sawHeader)
                    {
                        Finish();
                        IsFinished = true;
                        return _builder.Build();
                    }
                    break;

                case RtfTokenKind.ControlWord:
                    if (!sawHeader)
                    {
                        if (token.Text != "rtf")
                        {
                            Finish();
                            return _builder.Build();
                        }

                        sawHeader = true;
                        break;
                    }

                    OnControlWord(token);
                    break;

                case RtfTokenKind.LiteralChar:
                    OnControlSymbol(token.Text);
                    break;

                case RtfTokenKind.PlainText:
                    OnText(token.Text);
                    break;

                case RtfTokenKind.BinaryData:
                    break;
            }
        }
    }

    private void EndGroup()
    {
        var closing = _state;
        _state = _stack.Count > 0 ? _stack.Pop() : ReaderState.Default;

        switch (closing.Destination)
        {
            case Destination.Picture when _state.Destination != Destination.Picture:
                AddPicture(closing);
                break;
            case Destination.FieldInstruction when _state.Destination != Destination.FieldInstruction:
                _state.FieldInstruction = closing.Text?.ToString();
                break;
            case Destination.FieldResult when _state.Destination != Destination.FieldResult:
                FlushRun();
                if (_hyperlink is { } link)
                {
                    _hyperlink = null;
                    EnsureParagraph();
                    _builder.AddInline(link);
                }
                break;
        }
    }

    private void OnControlWord(RtfToken token)
    {
        var word = token.Text;
        var value = token.Parameter;

        if (_state.Destination is Destination.Skip)
            return;

        // After \* only a destination this reader knows is read; any other is skipped whole.
        if (_state.Ignorable)
        {
            _state.Ignorable = false;
            if (word != "fldinst")
            {
                _state.Destination = Destination.Skip;
                return;
            }
        }

        if (_state.Destination is Destination.FontTable)
        {
            if (word == "f")
                _state.FontIndex = value ?? 0;
            return;
        }

        if (_state.Destination is Destination.ColorTable)
        {
            switch (word)
            {
                case "red": _state.Red = value ?? 0; _state.HasColor = true; break;
                case "green": _state.Green = value ?? 0; _state.HasColor = true; break;
                case "blue": _state.Blue = value ?? 0; _state.HasColor = true; break;
            }
            return;
        }

        if (_state.Destination is Destination.Picture)
        {
            switch (word)
            {
                case "pngblip": _state.PictureMime = "image/png"; break;
                case "jpegblip": _state.PictureMime = "image/jpeg"; break;
                case "picwgoal": _state.PictureWidth = RtfFormatHelpers.TwipsToPixels(value ?? 0); break;
                case "pichgoal": _state.PictureHeight = RtfFormatHelpers.TwipsToPixels(value ?? 0); break;
            }
            return;
        }

        switch (word)
        {
            // Destinations.
            case "fonttbl": _state.Destination = Destination.FontTable; break;
            case "colortbl": _state.Destination = Destination.ColorTable; break;
            case "pict":
                FlushRun();
                _state.Destination = Destination.Picture;
                _state.Text = new StringBuilder();
                _state.PictureMime = null;
                break;
            case "fldinst":
                _state.Destination = Destination.FieldInstruction;
                _state.Text = new StringBuilder();
                break;
            case "fldrslt":
                FlushRun();
                _state.Destination = Destination.FieldResult;
                if (TryGetHyperlinkTarget(_state.FieldInstruction) is { } target)
                    _hyperlink = new HyperlinkInlineDraft(target);
                break;
            case "stylesheet": case "info": case "listtable": case "listoverridetable": case "listtext":
            case "header": case "headerl": case "headerr": case "headerf":
            case "footer": case "footerl": case "footerr": case "footerf":
            case "footnote": case "pntext": case "generator": case "xmlnstbl": case "rsidtbl":
                _state.Destination = Destination.Skip;
                break;

            // Paragraphs.
            case "par": EndParagraph(); break;
            case "pard": _state.Paragraph = default; _state.InTable = false; break;
            case "intbl": _state.InTable = true; break;
            case "ql": _state.Paragraph.TextAlignment = TextAlignment.Left; break;
            case "qc": _state.Paragraph.TextAlignment = TextAlignment.Center; break;
            case "qr": _state.Paragraph.TextAlignment = TextAlignment.Right; break;
            case "qj": _state.Paragraph.TextAlignment = TextAlignment.Justify; break;
            case "li": _state.LeftIndent = RtfFormatHelpers.TwipsToPixels(value ?? 0); UpdateMargin(); break;
            case "ri": _state.RightIndent = RtfFormatHelpers.TwipsToPixels(value ?? 0); UpdateMargin(); break;
            case "sb": _state.SpaceBefore = RtfFormatHelpers.TwipsToPixels(value ?? 0); UpdateMargin(); break;
            case "sa": _state.SpaceAfter = RtfFormatHelpers.TwipsToPixels(value ?? 0); UpdateMargin(); break;
            case "fi": _state.Paragraph.TextIndent = RtfFormatHelpers.TwipsToPixels(value ?? 0); break;
            case "pagebb": _state.Paragraph.PageBreakBefore = true; break;
            case "keep": _state.Paragraph.KeepTogether = true; break;
            case "keepn": _state.Paragraph.KeepWithNext = true; break;
            case "line": FlushRun(); EnsureParagraph(); AddInline(new LineBreakInlineDraft(false)); break;
            case "tab": OnText("\t"); break;
            case "page": FlushRun(); _builder.AddPageBreak(); break;

            // Tables.
            case "trowd": if (!_inRow) StartRow(); break;
            case "cell": EndCell(); break;
            case "row": EndRow(); break;

            // Characters.
            case "plain": _state.Character = CharacterState.Default; break;
            case "b": _state.Character.Bold = value != 0; break;
            case "i": _state.Character.Italic = value != 0; break;
            case "ul": _state.Character.Underline = value != 0; break;
            case "uld": case "uldb": case "uldash": case "uldashd": case "uldashdd": case "ulth": case "ulwave": case "ulw":
                _state.Character.Underline = value != 0;
                break;
            case "ulnone": _state.Character.Underline = false; break;
            case "strike": _state.Character.Strike = value != 0; break;
            case "super": _state.Character.Baseline = value == 0 ? 0 : 1; break;
            case "sub": _state.Character.Baseline = value == 0 ? 0 : -1; break;
            case "nosupersub": _state.Character.Baseline = 0; break;
            case "fs": _state.Character.FontSize = (value ?? 24) / 2.0 * 96.0 / 72.0; break;
            case "f": _state.Character.Font = value; break;
            case "cf": _state.Character.Foreground = value; break;
            case "cb": case "highlight": _state.Character.Background = value; break;
        }
    }

    private void OnControlSymbol(string symbol)
    {
        if (_state.Destination is Destination.Skip)
            return;

        // \* marks an ignorable destination: the group is skipped unless its word is known.
        if (symbol == "*")
            _state.Ignorable = true;
        else if (symbol is "{" or "}" or "\\")
            OnText(symbol);
    }

    private void OnText(string text)
    {
        switch (_state.Destination)
        {
            case Destination.Skip:
                return;
            case Destination.FontTable:
                var name = text.TrimEnd(';').Trim();
                if (name.Length > 0)
                {
                    while (_fonts.Count <= _state.FontIndex)
                        _fonts.Add(string.Empty);
                    _fonts[_state.FontIndex] = name;
                }
                return;
            case Destination.ColorTable:
                foreach (var c in text)
                {
                    if (c != ';')
                        continue;
                    // An entry with no colour words is the automatic colour.
                    _colors.Add(_state.HasColor ? 0xFF000000u | (uint)(_state.Red << 16) | (uint)(_state.Green << 8) | (uint)_state.Blue : null);
                    _state.HasColor = false;
                    _state.Red = 0;
                    _state.Green = 0;
                    _state.Blue = 0;
                }
                return;
            case Destination.Picture:
            case Destination.FieldInstruction:
                _state.Text?.Append(text);
                return;
        }

        var formatting = CreateInlineFormatting();
        var elementFormatting = CreateElementFormatting();
        if (_run.Length > 0 && (formatting != _runFormatting || elementFormatting != _runElementFormatting))
            FlushRun();

        _runFormatting = formatting;
        _runElementFormatting = elementFormatting;
        _run.Append(text);
    }

    private InlineFormatting CreateInlineFormatting()
    {
        var character = _state.Character;
        var decorations = TextDecorationFlags.None;
        if (character.Underline)
            decorations |= TextDecorationFlags.Underline;
        if (character.Strike)
            decorations |= TextDecorationFlags.Strikethrough;

        return new InlineFormatting
        {
            TextDecorations = decorations == TextDecorationFlags.None ? null : decorations,
            IsSuperscript = character.Baseline > 0,
            IsSubscript = character.Baseline < 0,
        };
    }

    private TextElementFormatting CreateElementFormatting()
    {
        var character = _state.Character;
        return new TextElementFormatting
        {
            FontWeight = character.Bold ? FontWeight.Bold : null,
            FontStyle = character.Italic ? FontStyle.Italic : null,
            FontSize = character.FontSize,
            FontFamily = character.Font is { } font && font >= 0 && font < _fonts.Count && _fonts[font].Length > 0 ? _fonts[font] : null,
            ForegroundArgb = GetColor(character.Foreground),
            BackgroundArgb = GetColor(character.Background),
        };
    }

    private uint? GetColor(int? index) =>
        index is { } i && i > 0 && i < _colors.Count ? _colors[i] : null;

    private void UpdateMargin()
    {
        _state.Paragraph.Margin = new Thickness(_state.LeftIndent, _state.SpaceBefore, _state.RightIndent, _state.SpaceAfter);
    }

    private void EnsureParagraph()
    {
        if (_state.InTable && !_inCell)
        {
            if (!_inRow)
                StartRow();
            _builder.StartTableCell();
            _inCell = true;
            _paragraphOpen = false;
        }
        else if (!_state.InTable && _inTable)
        {
            EndTable();
        }

        if (_paragraphOpen)
            return;

        _builder.AddParagraph();
        _builder.SetParagraphFormatting(_state.Paragraph);
        _paragraphOpen = true;
    }

    private void FlushRun()
    {
        if (_run.Length == 0)
            return;

        EnsureParagraph();
        var text = _run.ToString();
        _run.Clear();
        if (_hyperlink is { } link && _state.Destination == Destination.FieldResult)
            link.Inlines.Add(new RunInlineDraft(text, _runFormatting, _runElementFormatting));
        else
            _builder.AddRun(text.AsMemory(), _runFormatting, _runElementFormatting);
    }

    private void AddInline(InlineDraft inline)
    {
        if (_hyperlink is { } link && _state.Destination == Destination.FieldResult)
            link.Inlines.Add(inline);
        else
            _builder.AddInline(inline);
    }

    private void EndParagraph()
    {
        FlushRun();
        EnsureParagraph();
        _paragraphOpen = false;
    }

    private void StartRow()
    {
        FlushRun();
        if (!_inTable)
        {
            _builder.StartTable();
            _inTable = true;
        }

        _builder.StartTableRow();
        _inRow = true;
        _paragraphOpen = false;
    }

    private void EndCell()
    {
        FlushRun();
        if (!_inCell)
        {
            _state.InTable = true;
            EnsureParagraph();
        }

        _builder.EndTableCell();
        _inCell = false;
        _paragraphOpen = false;
    }

    private void EndRow()
    {
        FlushRun();
        if (_inCell)
            EndCell();
        if (_inRow)
            _builder.EndTableRow();
        _inRow = false;
    }

    private void EndTable()
    {
        if (_inRow)
            EndRow();
        _builder.EndTable();
        _inTable = false;
        _paragraphOpen = false;
    }

    private void Finish()
    {
        FlushRun();
        _paragraphOpen = false;
        if (_inTable)
            EndTable();
    }

    private void AddPicture(ReaderState picture)
    {
        if (picture.PictureMime is not { } mime || picture.Text is not { Length: > 0 } hex)
            return;

        var data = new List<byte>(hex.Length / 2);
        int high = -1;
        for (var i = 0; i < hex.Length; i++)
        {
            int digit = hex[i] switch
            {
                >= '0' and <= '9' => hex[i] - '0',
                >= 'a' and <= 'f' => hex[i] - 'a' + 10,
                >= 'A' and <= 'F' => hex[i] - 'A' + 10,
                _ => -1,
            };
            if (digit < 0)
                continue;
            if (high < 0)
            {
                high = digit;
            }
            else
            {
                data.Add((byte)(high << 4 | digit));
                high = -1;
            }
        }

        if (_options.MaxImageBytes is { } max && data.Count > max)
            return;

        EnsureParagraph();
        AddInline(new ImageInlineDraft(data.ToArray(), mime, picture.PictureWidth, picture.PictureHeight));
    }

    /// <summary>
    /// The target of a HYPERLINK field instruction, such as <c>HYPERLINK "https://example.com"</c>.
    /// </summary>
    private static string? TryGetHyperlinkTarget(string? instruction)
    {
        if (instruction is null)
            return null;
        var text = instruction.Trim();
        if (!text.StartsWith("HYPERLINK", StringComparison.OrdinalIgnoreCase))
            return null;
        var start = text.IndexOf('"');
        var end = start >= 0 ? text.IndexOf('"', start + 1) : -1;
        return start >= 0 && end > start ? text.Substring(start + 1, end - start - 1) : text.Substring("HYPERLINK".Length).Trim();
    }

    private enum Destination
    {
        Body,
        Skip,
        FontTable,
        ColorTable,
        Picture,
        FieldInstruction,
        FieldResult,
    }

    private struct CharacterState
    {
        public bool Bold;
        public bool Italic;
        public bool Underline;
        public bool Strike;
        public int Baseline;
        public double? FontSize;
        public int? Font;
        public int? Foreground;
        public int? Background;

        public static CharacterState Default => default;
    }

    /// <summary>
    /// The state a group opens with and restores when it closes.
    /// </summary>
    private struct ReaderState
    {
        public Destination Destination;
        public CharacterState Character;
        public BlockFormatting Paragraph;
        public double LeftIndent;
        public double RightIndent;
        public double SpaceBefore;
        public double SpaceAfter;
        public bool InTable;
        public int FontIndex;
        public int Red;
        public int Green;
        public int Blue;
        public bool HasColor;
        public bool Ignorable;
        public StringBuilder? Text;
        public string? FieldInstruction;
        public string? PictureMime;
        public double PictureWidth;
        public double PictureHeight;

        public static ReaderState Default => new() { PictureWidth = double.NaN, PictureHeight = double.NaN };
    }
}
