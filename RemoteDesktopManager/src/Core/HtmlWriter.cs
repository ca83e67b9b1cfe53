/*
 * Writes indented text lines to a stream for HTML or bracketed blocks. Each Push method writes an
 * opening line, raises the shared indent level and returns a scope. Disposing that scope lowers
 * the level and writes the closing line, so nested using blocks give matching nested output.
 * Disposing the writer closes it and clears the field, so later writes have nothing to write to.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Core
{
    public class HtmlWriter : IDisposable
    {
        private readonly int _indentCharCount = 4;
        private readonly char _indentChar = ' ';
        private int _indentLevel;
        private StreamWriter _writer;

        public HtmlWriter(Stream stream, char indentChar = ' ', int indentCharCount = 4)
        {
            // AutoFlush sends each write to the stream at once, with no explicit flush needed.
            _writer = new StreamWriter(stream) { AutoFlush = true };
            _indentChar = indentChar;
            _indentCharCount = indentCharCount;
        }

        public void Dispose()
        {
            // Closing the StreamWriter also closes the stream passed to the constructor.
            _writer.Close();
            _writer = null;
        }

        public IDisposable PushBrackets()
        {
            return PushIndent("[", "]");
        }

        public IDisposable PushCurlyBraces()
        {
            return PushIndent("{", "}");
        }

        public IDisposable PushIndent(string start, string end)
        {
            // The opening line is written before the increment, so it aligns with its parent and
            // the content sits one level deeper.
            WriteLine(start);
            _indentLevel++;
            return new IndentScope(this, end);
        }

        /// <summary>
        /// Indents one level, with no opening or closing line, until the returned scope is disposed.
        /// </summary>
        public IDisposable PushIndent(string indent)
        {
            _indentLevel++;
            return new IndentScope(this, null);
        }

        public IDisposable PushTag(string tag, string attributes = null, string @class = null)
        {
            if (attributes == null)
            {
                attributes = string.Empty;
            }

            if (@class != null)
            {
                attributes = string.Join(" ", attributes, "class='" + @class + "'");
            }

            if (!string.IsNullOrEmpty(attributes))
            {
                // A non-empty attribute string gets a separating space after the tag name; for
                // example, tag "td" with "id='x'" writes <td id='x'> and later </td>.
                attributes = " " + attributes;
            }

            return PushIndent($"<{tag}{attributes}>", $"</{tag}>");
        }

        public void Write(string text)
        {
            // Each call adds indentation, so several Write calls on one line each insert it again.
            WriteIndent();
            _writer.Write(text);
        }

        public void WriteLine()
        {
            // Ends the line without writing any indentation.
            _writer.WriteLine();
        }

        public void WriteLine(string line)
        {
            WriteIndent();
            _writer.WriteLine(line);
        }

        public void WriteLines(params string[] lines)
        {
            WriteLines((IEnumerable<string>)lines);
        }

        public void WriteLines(IEnumerable<string> lines)
        {
            foreach (var line in lines)
            {
                WriteLine(line);
            }
        }

        private void DecreaseIndentLevel()
        {
            // Decrements and then clamps at zero, so extra scope disposals never make the level
            // negative.
            _indentLevel = Math.Max(--_indentLevel, 0);
        }

        private void WriteIndent()
        {
            // For example, level 2 with four spaces per level writes eight spaces.
            _writer.Write(new string(_indentChar, _indentLevel * _indentCharCount));
        }

        private class IndentScope : IDisposable
        {
            private readonly string _end;
            private HtmlWriter _writer;

            public IndentScope(HtmlWriter writer, string end)
            {
                _writer = writer;
                _end = end;
            }

            public void Dispose()
            {
                // Because _writer is cleared below, a repeated Dispose returns early, so each
                // scope lowers the level only once.
                if (_writer == null)
                {
                    return;
                }

                // The level drops before the closing line is written, so that line aligns with its
                // opening line.
                _writer.DecreaseIndentLevel();
                if (_end != null)
                    _writer.WriteLine(_end);
                _writer = null;
            }
        }
    }
}
