/*
 * Text editor with a column of line-number labels kept in step with the buffer's line count.
 * Insertions append labels until the counts match. For deletions, the start and end lines are
 * recorded before the buffer changes; labels are then added or dropped one line at a time and the
 * rest are renumbered. The label on the cursor's line is drawn bold. The highlight is refreshed
 * after inserts, deletions, cursor moves and clicks, and on pointer motion while a mouse button is
 * held.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

using Client.Utils;

namespace Client.Views.Controls;

public class CodeEditor : CustomBox
{
    public CodeEditor(string source = "") : base()
    {
        this.txtEditor.Buffer.InsertText += OnTextInserted;
        this.txtEditor.Buffer.DeleteRange += BeforeOnBufferDeleteRange;
        this.txtEditor.Buffer.DeleteRange += OnBufferDeleteRange;
        this.txtEditor.MoveCursor += (o, args) => { this.UpdateHighlightedLine(); };

        // Motion is tracked only between press and release, so a drag selection moves the
        // highlight without a handler firing on every hover.
        this.txtEditor.ButtonPressEvent += (o, args) => { this.txtEditor.MotionNotifyEvent += this.OnMotionNotify; };
        this.txtEditor.ButtonReleaseEvent += (o, args) =>
        {
            this.txtEditor.MotionNotifyEvent -= this.OnMotionNotify;
            this.UpdateHighlightedLine();
        };

        this.txtEditor.Buffer.Text = source;
        this.InitLineNumbers();
    }

    private void OnMotionNotify(object o, MotionNotifyEventArgs args)
    {
        this.UpdateHighlightedLine();
    }

    public string Source
    {
        get => this.txtEditor.Buffer.Text;
        set => this.txtEditor.Buffer.Text = value;
    }

    public bool ReadOnly
    {
        get => this.readOnly;
        set
        {
            this.readOnly = value;
            this.txtEditor.Editable = !this.readOnly;
        }
    }

    private void InitLineNumbers()
    {
        for (int line = 0; line < this.txtEditor.Buffer.LineCount; line++)
        {
            this.AddLineNumber(line + 1);
        }

        this.UpdateHighlightedLine();
    }

    private void AddLineNumber(int nb)
    {
        var lbl = new ColorLabel(nb.ToString()) { Visible = true, TextColor = ThemeManager.ColorBlue, Halign = Align.End };

        boxLineNumbers.Add(lbl);
    }

    /// <summary>
    /// ConnectBefore runs this before the default handler removes the text, while the iterators
    /// still point at the original lines.
    /// </summary>
    [GLib.ConnectBefore]
    private void BeforeOnBufferDeleteRange(object o, DeleteRangeArgs args)
    {
        this.beforeDeleteRangeArgs = new(args.Start.Line, args.End.Line);
    }

    private void OnBufferDeleteRange(object o, DeleteRangeArgs args)
    {
        var startLine = this.beforeDeleteRangeArgs.startLine - 1;
        var endLine = this.beforeDeleteRangeArgs.endLine - 1;
        
        
        // A deletion within one line still goes through UpdateLinesCount, which returns at once
        // when the counts already match.
        if (startLine == endLine)
        {
            this.UpdateLinesCount(startLine);
            return;
        }

        ApplicationManager.DoEvents();

        // Walks from the last affected line downward, and each call drops at most one label until
        // the counts match.
        for (int i = endLine; i > startLine; i--)
        {
            this.UpdateLinesCount(i);
        }
    }

    private void OnTextInserted(object sender, InsertTextArgs args)
    {
        // Appends numbered labels at the end. For example, pasting two new lines into a 3-line
        // buffer adds labels 4 and 5.
        while (boxLineNumbers.Children.Length < this.txtEditor.Buffer.LineCount)
        {
            this.AddLineNumber(boxLineNumbers.Children.Length + 1);
        }

        this.UpdateHighlightedLine();
    }

    private void UpdateHighlightedLine()
    {
        var lineNumbers = boxLineNumbers.Children;

        // The insert mark is the cursor, so its line decides which label is bold.
        var iter = this.txtEditor.Buffer.GetIterAtMark(this.txtEditor.Buffer.InsertMark);
        var cursorLine = iter.Line;

        for (int i = 0; i < lineNumbers.Length; i++)
        {
            ColorLabel label = (ColorLabel)lineNumbers[i];

            if (i == cursorLine)
            {
                label.Bold = true;
                this.txtEditor.Buffer.GetIterAtLine(i);
                var itStart = this.txtEditor.Buffer.GetIterAtLineOffset(i, 0);


                int j = 1;
                while (!itStart.EndsLine())
                {
                    itStart = this.txtEditor.Buffer.GetIterAtLineOffset(i, j++);
                }
            }
            else
            {
                label.Bold = false;
            }
        }

    }

    private void UpdateLinesCount(int currentPosition)
    {
        int lineCount = this.txtEditor.Buffer.LineCount;
        int labelCount = boxLineNumbers.Children.Length;

        if (lineCount == labelCount)
            return;

        bool isLineRemoved = lineCount < labelCount;
        
        var currentPos = currentPosition + 1;
        var maxLine = this.txtEditor.Buffer.LineCount;

        if (!isLineRemoved)
        {
            // When a label is added, it is numbered with the buffer's line count unless the labels
            // end before the given position.
            var from = labelCount < currentPos ? currentPos : maxLine;
            this.AddLineNumber(from);
        }
        else
        {
            // Removes the label at index currentPos, then renumbers each following label up to the
            // buffer's line count as its index plus one.
            boxLineNumbers.Remove(boxLineNumbers.Children[currentPos]);

            for (int i = currentPos; i < maxLine; i++)
            {
                if (boxLineNumbers.Children[i] is ColorLabel label)
                {
                    label.Text = (i + 1).ToString();
                }
            }
        }

        this.UpdateHighlightedLine();
    }


    [UI] private readonly Box boxLineNumbers;

    [UI] private readonly TextView txtEditor;

    private bool readOnly = false;
    /// <summary>
    /// Holds (-1, -1) until the first deletion; afterwards it holds the start and end lines
    /// captured before each delete.
    /// </summary>
    private (int startLine, int endLine) beforeDeleteRangeArgs = new(-1, -1);
}
