using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Wcwidth;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// The character grid of a terminal: the lines scrolled off the top, the visible rows, the
    /// cursor and each character's attributes. The terminal writes into the lines; a view reads
    /// them under a lock on the buffer, through Text and Attributes (all lines as one stream,
    /// each line followed by '\n' unless it wraps into the next) and through the span walks
    /// (LockView/SetViewStart, LockSelection, LockBlock, then GetSpan or GetBlockSpan).
    /// One character takes one cell: a wide character is followed by PLACEHOLDER, a character
    /// outside the BMP takes its two UTF-16 units. Text indices run from the first line kept;
    /// LockInfo tells how far they moved since the last LockView.
    /// </summary>
    internal class TerminalBuffer
    {
        /// <summary>
        /// A position as a text index and an attribute index (one attribute per character here,
        /// so both are the same).
        /// </summary>
        public struct Index
        {
            public int ti;
            public int ai;
        }

        /// <summary>
        /// The second cell of a wide character.
        /// </summary>
        public const char PLACEHOLDER = '\u0010';

        private sealed class Line
        {
            public char[] Chars;
            public Attribute[] Attrs;
            public int Length;
            public bool Wrapped;

            public Line(int width)
            {
                Chars = new char[width];
                Attrs = new Attribute[width];
            }

            public void Widen(int width)
            {
                if (Chars.Length < width)
                {
                    Array.Resize(ref Chars, width);
                    Array.Resize(ref Attrs, width);
                }
            }
        }

        private readonly List<Line> main = new();
        private List<Line> lines;
        private int savedCursorX;
        private int savedCursorY;

        private readonly MutableLargeArray<char> text = new();
        private readonly MutableLargeArray<Attribute> attributes = new();

        // Start (absolute, see textOrigin) and length in text of each line; valid for the first
        // syncedLines lines.
        private readonly List<int> lineStart = new();
        private readonly List<int> lineLength = new();
        private int syncedLines;
        private int textOrigin;

        // Changes since the last LockView.
        private int deletedLines;
        private int deletedCount;
        private int newLineCount;
        private int firstChangedLine = -1;
        private bool needsRedraw = true;

        // Span walk.
        private int spanLine;
        private int spanX;
        private int spanEnd;
        private int spanLastLine;
        private int blockX1;
        private int blockX2;
        private bool isSpanFast;

        private string delimiters = string.Empty;
        private readonly List<(int index, byte red, byte green, byte blue)> paletteChanges = new();

        private Regex searchRegex;
        private int searchPosition = -1;

        public CellCount CellCount { get; private set; }

        /// <summary>
        /// How much text scrolled away since the buffer began: a text index plus Origin stays on
        /// the same character.
        /// </summary>
        public int Origin => textOrigin;

        public int CursorX { get; private set; }

        public int CursorY { get; private set; }

        public bool IsCursorVisible { get; set; } = true;

        public bool IsAlternate => lines != main;

        /// <summary>
        /// The attribute the terminal writes and erases with.
        /// </summary>
        public Attribute CurrentAttribute;

        /// <summary>
        /// Lines kept above the screen; 0 keeps none.
        /// </summary>
        public int LineCountMax { get; set; } = 2000;

        /// <summary>
        /// A text index set by SetMarker, moved with the text; negative once its text is gone.
        /// </summary>
        public int Marker { get; private set; } = -1;

        public MutableLargeArray<char> Text
        {
            get
            {
                Sync();
                return text;
            }
        }

        public MutableLargeArray<Attribute> Attributes
        {
            get
            {
                Sync();
                return attributes;
            }
        }

        /// <summary>
        /// The first character changed since the last LockView (the text's end when nothing
        /// changed), as LockView saw it.
        /// </summary>
        public Index Invalidated { get; private set; }

        /// <summary>
        /// The first line changed since the last LockView, or -1.
        /// </summary>
        public int InvalidatedLine { get; private set; } = -1;

        public TerminalBuffer()
        {
            lines = main;
            SetSize(80, 24);
        }

        #region Writing

        private int ScreenTop => lines.Count - CellCount.H;

        private Line Row => lines[ScreenTop + CursorY];

        private void Touch(int line)
        {
            syncedLines = Math.Min(syncedLines, line);
            firstChangedLine = firstChangedLine < 0 ? line : Math.Min(firstChangedLine, line);
        }

        public void SetNeedsRedraw()
        {
            needsRedraw = true;
        }

        /// <summary>
        /// Keeps the lines; a shorter screen drops blank rows below the cursor, then leaves rows
        /// above it in the scrollback; a taller one adds blank rows below. Returns whether the
        /// size changed.
        /// </summary>
        public bool SetSize(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            if (width == CellCount.W && height == CellCount.H)
            {
                return false;
            }

            int cursorLine = lines.Count == 0 ? 0 : ScreenTop + CursorY;
            foreach (var list in new[] { main, lines })
            {
                foreach (var line in list)
                {
                    line.Widen(width);
                    line.Length = Math.Min(line.Length, width);
                }

                while (list.Count < height)
                {
                    list.Add(new Line(width));
                }
            }

            // Blank lines below the cursor go first when the screen gets shorter.
            while (lines.Count > Math.Max(height, cursorLine + 1) && lines[^1].Length == 0)
            {
                lines.RemoveAt(lines.Count - 1);
            }

            CellCount = new CellCount { W = width, H = height };
            // The cursor's line stays where it is, as low on the screen as it fits.
            while (cursorLine - ScreenTop >= height)
            {
                lines.Add(new Line(width));
            }

            CursorY = Math.Max(0, cursorLine - ScreenTop);
            CursorX = Math.Min(CursorX, width - 1);
            Touch(0);
            needsRedraw = true;
            return true;
        }

        public void Clear()
        {
            ClearScrollback();
            EraseDisplay(2);
            MoveTo(0, 0);
        }

        public void ClearScrollback()
        {
            Remove(ScreenTop);
            needsRedraw = true;
        }

        /// <summary>
        /// Writes one character at the cursor and moves right, wrapping to the next line at the
        /// right margin when autoWrap is set. A wide character takes two cells; a combining one
        /// (no width) is left out.
        /// </summary>
        public void Put(char c, bool autoWrap)
        {
            int width = char.IsSurrogate(c) ? 1 : UnicodeCalculator.GetWidth(c);
            if (width <= 0)
            {
                return;
            }

            if (CursorX + width > CellCount.W)
            {
                if (!autoWrap)
                {
                    CursorX = CellCount.W - width;
                }
                else
                {
                    Row.Wrapped = true;
                    CursorX = 0;
                    LineFeed();
                }
            }

            var line = Row;
            for (int x = line.Length; x < CursorX; x++)
            {
                line.Chars[x] = ' ';
                line.Attrs[x] = default;
            }

            line.Chars[CursorX] = c;
            line.Attrs[CursorX] = CurrentAttribute;
            if (width == 2)
            {
                line.Chars[CursorX + 1] = PLACEHOLDER;
                line.Attrs[CursorX + 1] = CurrentAttribute;
            }

            CursorX += width;
            line.Length = Math.Max(line.Length, CursorX);
            Touch(ScreenTop + CursorY);
        }

        public void CarriageReturn()
        {
            CursorX = 0;
        }

        public void LineFeed()
        {
            if (CursorY + 1 < CellCount.H)
            {
                CursorY++;
                return;
            }

            // The previous last line now gets its line end.
            Touch(lines.Count - 1);
            lines.Add(new Line(CellCount.W));
            newLineCount++;
            int keep = IsAlternate ? 0 : LineCountMax;
            if (ScreenTop > keep)
            {
                Remove(ScreenTop - keep);
            }
        }

        /// <summary>
        /// Drops the first count lines and their text.
        /// </summary>
        private void Remove(int count)
        {
            if (count <= 0)
            {
                return;
            }

            Sync();
            int size = lineStart[count] - lineStart[0];
            text.Delete(0, size);
            attributes.Delete(0, size);
            textOrigin += size;
            lines.RemoveRange(0, count);
            lineStart.RemoveRange(0, count);
            lineLength.RemoveRange(0, count);
            syncedLines -= count;
            deletedLines += count;
            deletedCount += size;
            Marker = Marker < 0 ? Marker : Marker - size;
            firstChangedLine = firstChangedLine < 0 ? -1 : Math.Max(0, firstChangedLine - count);
        }

        public void Backspace()
        {
            if (CursorX > 0)
            {
                CursorX = Math.Min(CursorX, CellCount.W) - 1;
            }
        }

        public void Tab()
        {
            CursorX = Math.Min(CellCount.W - 1, (CursorX / 8 + 1) * 8);
        }

        public void MoveTo(int x, int y)
        {
            CursorX = Math.Clamp(x, 0, CellCount.W - 1);
            CursorY = Math.Clamp(y, 0, CellCount.H - 1);
        }

        public void MoveBy(int dx, int dy)
        {
            MoveTo(Math.Min(CursorX, CellCount.W - 1) + dx, CursorY + dy);
        }

        /// <summary>
        /// 0 erases from the cursor to the end of the line, 1 from its start to the cursor, 2 all.
        /// </summary>
        public void EraseLine(int mode)
        {
            EraseLine(Row, mode, Math.Min(CursorX, CellCount.W - 1));
            Touch(ScreenTop + CursorY);
        }

        private static void EraseLine(Line line, int mode, int x)
        {
            if (mode == 1)
            {
                for (int i = 0; i <= x && i < line.Length; i++)
                {
                    line.Chars[i] = ' ';
                    line.Attrs[i] = default;
                }
            }
            else
            {
                line.Length = mode == 0 ? Math.Min(line.Length, x) : 0;
                line.Wrapped = false;
            }
        }

        /// <summary>
        /// 0 erases from the cursor to the end of the screen, 1 from its start to the cursor, 2
        /// and 3 all of it (3 also the scrollback).
        /// </summary>
        public void EraseDisplay(int mode)
        {
            for (int y = 0; y < CellCount.H; y++)
            {
                if (mode == 0 && y > CursorY || mode == 1 && y < CursorY || mode >= 2)
                {
                    EraseLine(lines[ScreenTop + y], 2, 0);
                }
            }

            if (mode < 2)
            {
                EraseLine(mode);
            }

            if (mode == 3)
            {
                ClearScrollback();
            }

            Touch(ScreenTop);
        }

        /// <summary>
        /// Switches to the alternate screen (no scrollback, blank) and back to the main one, with
        /// the main screen's cursor saved across.
        /// </summary>
        public void SetAlternate(bool isOn)
        {
            if (isOn == IsAlternate)
            {
                return;
            }

            if (isOn)
            {
                savedCursorX = CursorX;
                savedCursorY = CursorY;
                lines = new List<Line>();
                for (int y = 0; y < CellCount.H; y++)
                {
                    lines.Add(new Line(CellCount.W));
                }
            }
            else
            {
                lines = main;
                CursorX = savedCursorX;
                CursorY = savedCursorY;
            }

            // The text is the other screen's from now on.
            text.Clear();
            attributes.Clear();
            lineStart.Clear();
            lineLength.Clear();
            syncedLines = 0;
            Marker = -1;
            needsRedraw = true;
            Touch(0);
        }

        /// <summary>
        /// A palette entry set by the host (index 255: the palette reset).
        /// </summary>
        public void SetColorPalette(int index, byte red, byte green, byte blue)
        {
            paletteChanges.Add((index, red, green, blue));
        }

        #endregion

        #region Text

        /// <summary>
        /// Brings Text, Attributes and the line starts up to date from the first changed line.
        /// </summary>
        private void Sync()
        {
            if (syncedLines >= lines.Count)
            {
                return;
            }

            int start = syncedLines == 0 ? 0 : lineStart[syncedLines - 1] + lineLength[syncedLines - 1] - textOrigin;
            text.Delete(start, text.Count - start);
            attributes.Delete(start, attributes.Count - start);
            lineStart.RemoveRange(syncedLines, lineStart.Count - syncedLines);
            lineLength.RemoveRange(syncedLines, lineLength.Count - syncedLines);
            Attribute[] lineEnd = { default };
            for (int i = syncedLines; i < lines.Count; i++)
            {
                var line = lines[i];
                lineStart.Add(textOrigin + text.Count);
                text.Append(line.Chars.AsSpan(0, line.Length));
                attributes.Append(line.Attrs.AsSpan(0, line.Length));
                int length = line.Length;
                if (!line.Wrapped && i < lines.Count - 1)
                {
                    text.Append("\n");
                    attributes.Append(lineEnd);
                    length++;
                }

                lineLength.Add(length);
            }

            syncedLines = lines.Count;
        }

        private int Start(int line) => lineStart[line] - textOrigin;

        /// <summary>
        /// The line that holds a text index (the last line past the end).
        /// </summary>
        public int LineFromIndex(int index)
        {
            Sync();
            int found = lineStart.BinarySearch(index + textOrigin);
            found = found >= 0 ? found : ~found - 1;
            while (found + 1 < lineStart.Count && lineStart[found + 1] == index + textOrigin)
            {
                found++;
            }

            return Math.Clamp(found, 0, lines.Count - 1);
        }

        /// <summary>
        /// The text index of column x on row y of a view whose first row starts at viewIndex; past
        /// the end of a line, its line end.
        /// </summary>
        public int IndexFromCoord(int viewIndex, int x, int y)
        {
            int line = Math.Clamp(LineFromIndex(viewIndex) + y, 0, lines.Count - 1);
            return Start(line) + Math.Clamp(x, 0, lines[line].Length);
        }

        public Index IndexFromTextIndex(int index) => new() { ti = index, ai = index };

        /// <summary>
        /// The character at a text index; 0 past the end.
        /// </summary>
        public char GetCodepoint(int index)
        {
            Sync();
            return index >= 0 && index < text.Count ? text[index] : '\0';
        }

        /// <summary>
        /// The number of text units of the character at index: 2 for a surrogate pair or a wide
        /// character with its placeholder.
        /// </summary>
        public int GetCharSize(int index)
        {
            Sync();
            if (index < 0 || index + 1 >= text.Count)
            {
                return 1;
            }

            return char.IsHighSurrogate(text[index]) || text[index + 1] == PLACEHOLDER ? 2 : 1;
        }

        /// <summary>
        /// The cells taken by size text units from textIndex (one each here).
        /// </summary>
        public int GetWidthForSize(int textIndex, int size, out int textSize)
        {
            textSize = size;
            return size;
        }

        public void SetDelimiters(string value)
        {
            delimiters = value ?? string.Empty;
        }

        public void SetMarker()
        {
            Marker = Text.Count;
        }

        /// <summary>
        /// The palette changes since the last call.
        /// </summary>
        public List<(int index, byte red, byte green, byte blue)> GetColorPaletteChange()
        {
            var changes = new List<(int, byte, byte, byte)>(paletteChanges);
            paletteChanges.Clear();
            return changes;
        }

        private bool IsWordCharacter(char c) => !char.IsWhiteSpace(c) && c != '\0' && delimiters.IndexOf(c) < 0;

        /// <summary>
        /// The word at index (characters that are neither blanks nor delimiters), within its
        /// line; a blank or delimiter selects itself. The end is the word's last character.
        /// </summary>
        public int SelectWord(int index, out WordInfo info)
        {
            Sync();
            info = new WordInfo { StartIndex = index, EndIndex = index };
            if (index < 0 || index >= text.Count || text[index] == '\n' || !IsWordCharacter(text[index]))
            {
                return 0;
            }

            while (info.StartIndex > 0 && IsWordCharacter(text[info.StartIndex - 1]))
            {
                info.StartIndex--;
            }

            while (info.EndIndex + 1 < text.Count && (IsWordCharacter(text[info.EndIndex + 1]) || text[info.EndIndex + 1] == PLACEHOLDER))
            {
                info.EndIndex++;
            }

            return 1;
        }

        /// <summary>
        /// The line at index with the lines it wraps over, up to its line end.
        /// </summary>
        public int SelectLine(int viewIndex, int index, out WordInfo info)
        {
            int first = LineFromIndex(index);
            while (first > 0 && lines[first - 1].Wrapped)
            {
                first--;
            }

            int last = first;
            while (last + 1 < lines.Count && lines[last].Wrapped)
            {
                last++;
            }

            info = new WordInfo { StartIndex = Start(first), EndIndex = Math.Max(Start(first), Start(last) + lineLength[last] - 1) };
            return 1;
        }

        /// <summary>
        /// A press at column x past the end of its line: the blank stretch at the line end.
        /// Returns 0 when x is within the line's text.
        /// </summary>
        public int SelectBlankEnd(int x, int index, out WordInfo info)
        {
            int line = LineFromIndex(index);
            info = default;
            if (x < lines[line].Length)
            {
                return 0;
            }

            info.StartIndex = Start(line) + lines[line].Length;
            info.EndIndex = info.StartIndex;
            return 1;
        }

        /// <summary>
        /// The run of characters marked as a URL around index; the end is exclusive.
        /// </summary>
        public WordInfo GetUrl(Index index)
        {
            Sync();
            var info = new WordInfo { StartIndex = index.ai, EndIndex = index.ai };
            while (info.StartIndex > 0 && (attributes[info.StartIndex - 1].Flags & CharacterAttribute.CA_URL) != 0)
            {
                info.StartIndex--;
            }

            while (info.EndIndex < attributes.Count && (attributes[info.EndIndex].Flags & CharacterAttribute.CA_URL) != 0)
            {
                info.EndIndex++;
            }

            return info;
        }

        /// <summary>
        /// Moves index to the start of the line group (lines joined by wrapping) before the one
        /// that holds it.
        /// </summary>
        public void PreviousLine(ref Index index)
        {
            int line = LineFromIndex(Math.Max(0, index.ti)) - 1;
            while (line > 0 && lines[line - 1].Wrapped)
            {
                line--;
            }

            index.ti = index.ai = line < 0 ? 0 : Start(line);
        }

        /// <summary>
        /// Moves index past the line group that starts at it; returns its number of lines (0 at
        /// the end of the text).
        /// </summary>
        public int NextLineGroup(ref Index index)
        {
            Sync();
            if (index.ti >= text.Count)
            {
                return 0;
            }

            int line = LineFromIndex(index.ti);
            int count = 1;
            while (line + 1 < lines.Count && lines[line].Wrapped)
            {
                line++;
                count++;
            }

            index.ti = index.ai = line + 1 < lines.Count ? Start(line + 1) : text.Count;
            return count;
        }

        #endregion

        #region Views and spans

        /// <summary>
        /// Brings the text up to date and reports what changed since the last call, for the view
        /// to move its line and text indices; the view calls UnlockView when it has read it.
        /// </summary>
        public void LockView(out LockInfo info, bool isSpanFast)
        {
            Sync();
            this.isSpanFast = isSpanFast;
            InvalidatedLine = needsRedraw ? 0 : firstChangedLine;
            int changed = InvalidatedLine < 0 ? text.Count : Start(InvalidatedLine);
            Invalidated = new Index { ti = changed, ai = changed };
            info = new LockInfo
            {
                NewLineCount = newLineCount,
                BackscrollLineCount = ScreenTop,
                ColumnCount = CellCount.W,
                RowCount = CellCount.H,
                DeletedLineCount = deletedLines,
                DeletedCount = deletedCount,
                TailDeleteLine = InvalidatedLine,
                TailDeleteX = 0,
                CursorX = Math.Min(CursorX, CellCount.W - 1),
                CursorY = CursorY,
                EndIndex = text.Count,
                IsAlternate = IsAlternate,
                IsCursorVisible = IsCursorVisible,
                NeedsRedraw = needsRedraw,
            };
        }

        public void UnlockView()
        {
            deletedLines = 0;
            deletedCount = 0;
            newLineCount = 0;
            firstChangedLine = -1;
            needsRedraw = false;
        }

        /// <summary>
        /// Starts a span walk at line startLine, to the end of the text; returns the line's start.
        /// </summary>
        public Index SetViewStart(int viewLine, int startLine)
        {
            Sync();
            spanLine = Math.Max(0, startLine);
            spanX = 0;
            spanEnd = int.MaxValue;
            int start = spanLine < lines.Count ? Start(spanLine) : text.Count;
            return new Index { ti = start, ai = start };
        }

        /// <summary>
        /// Starts a span walk over the text from start to end.
        /// </summary>
        public void LockSelection(int start, int end)
        {
            Sync();
            start = Math.Clamp(start, 0, text.Count);
            spanLine = LineFromIndex(start);
            spanX = start - Start(spanLine);
            spanEnd = end;
        }

        /// <summary>
        /// Starts a walk over the lines from firstLine to lastLine (excluded), for GetBlockSpan.
        /// </summary>
        public void LockBlock(int firstLine, int lastLine)
        {
            Sync();
            spanLine = Math.Max(0, firstLine);
            spanLastLine = Math.Min(lastLine, lines.Count);
            spanX = -1;
        }

        /// <summary>
        /// The next run of characters with one attribute, up to the end of its line: SUCCESS
        /// when more of the line follows, NEW_LINE or WRAP at its end, LAST at the end of the walk.
        /// </summary>
        public TerminalSpanResult GetSpan(out SpanInfo info)
        {
            if (spanLine >= lines.Count)
            {
                info = new SpanInfo { TextIndex = text.Count };
                return TerminalSpanResult.TERMINAL_SPAN_LAST;
            }

            int start = Start(spanLine);
            int end = (int)Math.Min(lines[spanLine].Length, (long)spanEnd - start);
            info = Run(start, spanX, end);
            spanX += info.CharCount;
            if (spanX < end)
            {
                return TerminalSpanResult.TERMINAL_SPAN_SUCCESS;
            }

            bool wrapped = lines[spanLine].Wrapped;
            spanLine++;
            spanX = 0;
            if (spanLine >= lines.Count || start + lineLength[spanLine - 1] >= spanEnd)
            {
                spanLine = lines.Count;
                return TerminalSpanResult.TERMINAL_SPAN_LAST;
            }

            return wrapped ? TerminalSpanResult.TERMINAL_SPAN_WRAP : TerminalSpanResult.TERMINAL_SPAN_NEW_LINE;
        }

        /// <summary>
        /// The next run of the block walk: columns x1 to x2 (excluded) of each line, NEW_LINE after
        /// each line, LAST after the last.
        /// </summary>
        public TerminalSpanResult GetBlockSpan(int x1, int x2, out SpanInfo info)
        {
            if (spanLine >= spanLastLine)
            {
                info = new SpanInfo { TextIndex = text.Count };
                return TerminalSpanResult.TERMINAL_SPAN_LAST;
            }

            if (spanX < 0)
            {
                spanX = x1;
            }

            int end = Math.Min(lines[spanLine].Length, x2);
            info = Run(Start(spanLine), spanX, end);
            spanX += info.CharCount;
            if (spanX < end)
            {
                return TerminalSpanResult.TERMINAL_SPAN_SUCCESS;
            }

            spanLine++;
            spanX = -1;
            return spanLine >= spanLastLine ? TerminalSpanResult.TERMINAL_SPAN_LAST : TerminalSpanResult.TERMINAL_SPAN_NEW_LINE;
        }

        /// <summary>
        /// The characters from column x of the line at start that share the attribute of the
        /// first, up to column end (empty at or past it).
        /// </summary>
        private SpanInfo Run(int start, int x, int end)
        {
            if (x >= end)
            {
                return new SpanInfo { TextIndex = start + x, Text = ReadOnlyMemory<char>.Empty };
            }

            var attribute = attributes[start + x];
            int n = 1;
            while (x + n < end && attributes[start + x + n].Equals(attribute))
            {
                n++;
            }

            var chars = text.GetData(start + x, n);
            bool ascii = true;
            foreach (char c in chars.Span)
            {
                ascii &= c < 0x80;
            }

            return new SpanInfo { Text = chars, Attribute = attribute, CharCount = n, TextIndex = start + x, IsFast = isSpanFast && ascii };
        }

        /// <summary>
        /// The cell under the cursor (two cells for a wide character).
        /// </summary>
        public void GetCursorSpan(out SpanInfo info)
        {
            Sync();
            var line = Row;
            int x = Math.Min(CursorX, CellCount.W - 1);
            int start = Start(ScreenTop + CursorY);
            if (x >= line.Length)
            {
                info = new SpanInfo { Text = ReadOnlyMemory<char>.Empty, CharCount = 1, TextIndex = start + x, Attribute = CurrentAttribute };
                return;
            }

            int size = x + 1 < line.Length && (line.Chars[x + 1] == PLACEHOLDER || char.IsHighSurrogate(line.Chars[x])) ? 2 : 1;
            info = new SpanInfo { Text = text.GetData(start + x, size), CharCount = size, TextIndex = start + x, Attribute = line.Attrs[x] };
        }

        #endregion

        #region Search

        /// <summary>
        /// Prepares a search: the whole text (CONTAINS), the whole word (MATCH), the start or end
        /// of a word (BEGINS, ENDS) or a regular expression.
        /// </summary>
        public void SearchSetup(string value, bool isCaseSensitive, TextSearchType type)
        {
            string escaped = Regex.Escape(value);
            string pattern = type switch
            {
                TextSearchType.MATCH => $@"\b{escaped}\b",
                TextSearchType.BEGINS => $@"\b{escaped}",
                TextSearchType.ENDS => $@"{escaped}\b",
                TextSearchType.REGEX => value,
                _ => escaped,
            };
            searchRegex = new Regex(pattern, isCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
            searchPosition = -1;
        }

        public void SearchClear()
        {
            searchRegex = null;
            searchPosition = -1;
        }

        /// <summary>
        /// The next match after (or before) the last one found, going round at the end of the
        /// text; the first search starts at the start (or the end).
        /// </summary>
        public bool SearchNext(TextSearchDirection direction, out SearchInfo info)
        {
            info = default;
            if (searchRegex == null)
            {
                return false;
            }

            string all = Text.GetData(0, text.Count).ToString();
            Match first = null, last = null, before = null, after = null;
            foreach (Match match in searchRegex.Matches(all))
            {
                if (match.Length == 0)
                {
                    continue;
                }

                first ??= match;
                last = match;
                if (match.Index < searchPosition)
                {
                    before = match;
                }
                else if (after == null && match.Index > searchPosition)
                {
                    after = match;
                }
            }

            Match found = direction == TextSearchDirection.FORWARD ? after ?? first : searchPosition < 0 ? last : before ?? last;
            if (found == null)
            {
                return false;
            }

            searchPosition = found.Index;
            info = new SearchInfo { Line = LineFromIndex(found.Index), Start = found.Index, End = found.Index + found.Length };
            return true;
        }

        #endregion
    }
}
