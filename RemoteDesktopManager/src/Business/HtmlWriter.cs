/*
 * Writes indented lines, typically HTML, to a stream, tracking nesting with a depth counter.
 * PushIndent and PushTag write an opening line, raise the depth and return a disposable that
 * lowers it and writes the closing line, so nested using blocks give matching, indented open and
 * close tags. The StreamWriter flushes after every write, and disposing the HtmlWriter closes the
 * StreamWriter and with it the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HtmlWriter : IDisposable
    {
        private readonly char indentChar;
        private readonly int indentCharCount;
        /// <summary>
        /// Nesting depth; each level puts indentCharCount copies of indentChar before a line.
        /// </summary>
        private int currentIndent;

        private StreamWriter writer;

        public HtmlWriter(Stream stream, char indentChar = ' ', int indentCharCount = 4)
        {
            this.writer = new StreamWriter(stream);
            this.writer.AutoFlush = true;
            this.indentChar = indentChar;
            this.indentCharCount = indentCharCount;
        }

        public void Dispose()
        {
            this.writer.Close();
            this.writer = null;
        }

        /// <summary>
        /// The start line is written before the increment, so it sits one level above the contents
        /// that follow.
        /// </summary>
        public IDisposable PushIndent(string start, string end)
        {
            this.WriteLine(start);
            this.currentIndent++;

            return new IndentContext(this, end);
        }

        /// <summary>
        /// Example: PushTag("div", "id=\"a\"", "box") writes &lt;div id="a" class="box"&gt; now and
        /// &lt;/div&gt; when the returned object is disposed.
        /// </summary>
        public IDisposable PushTag(string tag, string attributes = null, string @class = null)
        {
            if (attributes == null)
            {
                attributes = string.Empty;
            }

            if (@class != null)
            {
                attributes = string.Join(" ", attributes, $"class=\"{@class}\"");
            }

            if (!string.IsNullOrEmpty(attributes))
            {
                attributes = " " + attributes;
            }

            return this.PushIndent($"<{tag}{attributes}>", $"</{tag}>");
        }

        /// <summary>
        /// Indentation goes before the text and no newline follows; end the line with WriteLine().
        /// </summary>
        public void Write(string text)
        {
            this.WriteIndentation();
            this.writer.Write(text);
        }

        /// <summary>
        /// Ends the current line with no indentation, since nothing else is written on it.
        /// </summary>
        public void WriteLine()
        {
            this.writer.WriteLine();
        }

        public void WriteLine(string line)
        {
            this.WriteIndentation();
            this.writer.WriteLine(line);
        }

        public void WriteLines(params string[] lines)
        {
            this.WriteLines((IEnumerable<string>)lines);
        }

        public void WriteLines(IEnumerable<string> lines)
        {
            foreach (var line in lines)
            {
                this.WriteLine(line);
            }
        }

        private void PopIndent()
        {
            // Decrements and then clamps to zero, so extra pops never leave a negative depth.
            this.currentIndent = Math.Max(--this.currentIndent, 0);
        }

        private void WriteIndentation()
        {
            // Example: depth 2 with the default four spaces gives an eight-space prefix.
            var indent = new string(this.indentChar, this.currentIndent * this.indentCharCount);
            this.writer.Write(indent);
        }

        private sealed class IndentContext : IDisposable
        {
            private readonly string endLine;
            private HtmlWriter writer;

            public IndentContext(HtmlWriter writer, string endLine)
            {
                this.writer = writer;
                this.endLine = endLine;
            }

            /// <summary>
            /// The writer reference is cleared after the first call, so disposing a context twice
            /// pops and writes the end line only once.
            /// </summary>
            public void Dispose()
            {
                this.writer?.PopIndent();
                this.writer?.WriteLine(this.endLine);

                this.writer = null;
            }
        }
    }
}
