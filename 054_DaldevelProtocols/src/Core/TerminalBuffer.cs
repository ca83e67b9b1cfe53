using System;
using System.Collections.Generic;
using System.Text;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// The character grid of a terminal: the visible rows, the lines scrolled off above them and
    /// the cursor. The terminal writes into it; a view reads it under a lock on the buffer.
    /// </summary>
    internal class TerminalBuffer
    {
        private readonly List<char[]> scrollback = new();

        private char[][] rows;

        public CellCount CellCount { get; private set; }

        public int CursorX { get; private set; }

        public int CursorY { get; private set; }

        /// <summary>
        /// Set when the content changed since the view last drew it.
        /// </summary>
        public bool Invalidated { get; private set; }

        /// <summary>
        /// Lines kept above the screen; 0 keeps none.
        /// </summary>
        public int LineCountMax { get; set; } = 2000;

        /// <summary>
        /// Scrollback and screen, one line each, trailing blanks trimmed.
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder sb = new();
                foreach (char[] line in scrollback)
                {
                    sb.Append(new string(line).TrimEnd()).Append('\n');
                }

                foreach (char[] line in rows)
                {
                    sb.Append(new string(line).TrimEnd()).Append('\n');
                }

                return sb.ToString().TrimEnd('\n');
            }
        }

        public TerminalBuffer()
        {
            this.SetSize(80, 24);
        }

        public void SetNeedsRedraw()
        {
            this.Invalidated = true;
        }

        /// <summary>
        /// Keeps the content that still fits; rows that no longer fit below go to the scrollback.
        /// </summary>
        public void SetSize(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            char[][] old = this.rows;
            this.rows = new char[height][];
            for (int y = 0; y < height; y++)
            {
                this.rows[y] = NewLine(width);
            }

            if (old != null)
            {
                int shift = Math.Max(0, this.CursorY + 1 - height);
                for (int y = 0; y < shift; y++)
                {
                    this.PushScrollback(old[y]);
                }

                for (int y = shift; y < old.Length && y - shift < height; y++)
                {
                    Array.Copy(old[y], this.rows[y - shift], Math.Min(width, old[y].Length));
                }

                this.CursorY -= shift;
            }

            this.CellCount = new CellCount { W = width, H = height };
            this.CursorX = Math.Min(this.CursorX, width - 1);
            this.CursorY = Math.Clamp(this.CursorY, 0, height - 1);
            this.Invalidated = true;
        }

        public void Clear()
        {
            this.scrollback.Clear();
            this.EraseDisplay(2);
            this.MoveTo(0, 0);
        }

        /// <summary>
        /// Writes one character at the cursor and moves right, wrapping to the next line at the
        /// right margin when autoWrap is set.
        /// </summary>
        public void Put(char c, bool autoWrap)
        {
            if (this.CursorX >= this.CellCount.W)
            {
                if (!autoWrap)
                {
                    this.CursorX = this.CellCount.W - 1;
                }
                else
                {
                    this.CursorX = 0;
                    this.LineFeed();
                }
            }

            this.rows[this.CursorY][this.CursorX++] = c;
            this.Invalidated = true;
        }

        public void CarriageReturn()
        {
            this.CursorX = 0;
        }

        public void LineFeed()
        {
            if (this.CursorY + 1 < this.CellCount.H)
            {
                this.CursorY++;
                return;
            }

            this.PushScrollback(this.rows[0]);
            Array.Copy(this.rows, 1, this.rows, 0, this.rows.Length - 1);
            this.rows[^1] = NewLine(this.CellCount.W);
            this.Invalidated = true;
        }

        public void Backspace()
        {
            if (this.CursorX > 0)
            {
                this.CursorX = Math.Min(this.CursorX, this.CellCount.W) - 1;
            }
        }

        public void Tab()
        {
            this.CursorX = Math.Min(this.CellCount.W - 1, (this.CursorX / 8 + 1) * 8);
        }

        public void MoveTo(int x, int y)
        {
            this.CursorX = Math.Clamp(x, 0, this.CellCount.W - 1);
            this.CursorY = Math.Clamp(y, 0, this.CellCount.H - 1);
        }

        public void MoveBy(int dx, int dy)
        {
            this.MoveTo(Math.Min(this.CursorX, this.CellCount.W - 1) + dx, this.CursorY + dy);
        }

        /// <summary>
        /// 0 erases from the cursor to the end of the line, 1 from its start to the cursor, 2 all.
        /// </summary>
        public void EraseLine(int mode)
        {
            char[] line = this.rows[this.CursorY];
            int x = Math.Min(this.CursorX, line.Length - 1);
            int from = mode == 0 ? x : 0;
            int to = mode == 1 ? x + 1 : line.Length;
            Array.Fill(line, ' ', from, to - from);
            this.Invalidated = true;
        }

        /// <summary>
        /// 0 erases from the cursor to the end of the screen, 1 from its start to the cursor, 2
        /// and 3 all of it.
        /// </summary>
        public void EraseDisplay(int mode)
        {
            for (int y = 0; y < this.rows.Length; y++)
            {
                if (mode == 0 && y > this.CursorY || mode == 1 && y < this.CursorY || mode >= 2)
                {
                    Array.Fill(this.rows[y], ' ');
                }
            }

            if (mode < 2)
            {
                this.EraseLine(mode);
            }

            this.Invalidated = true;
        }

        private void PushScrollback(char[] line)
        {
            if (this.LineCountMax <= 0)
            {
                return;
            }

            this.scrollback.Add(line);
            if (this.scrollback.Count > this.LineCountMax)
            {
                this.scrollback.RemoveAt(0);
            }
        }

        private static char[] NewLine(int width)
        {
            char[] line = new char[width];
            Array.Fill(line, ' ');
            return line;
        }
    }
}
