/*
 * A text editor with a column of numbered labels, one per buffer line, kept in boxLineNumbers
 * beside the TextView. The buffer's insert and delete signals call UpdateLinesCount, which adds or
 * removes labels until their count matches the buffer's line count. The label for the cursor's
 * line is drawn bold after cursor moves, mouse drags and count changes.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;


namespace Client.Views.Controls;


public class CodeEditor : BaseView
{
    [UI] private readonly Box boxLineNumbers;
    [UI] private readonly TextView txtEditor;

    private (int, int) beforeDeleteRangeArgs = (-1, -1);

    private bool readOnly;

    public CodeEditor(string source = "") : base()
    {
        txtEditor.Buffer.InsertText += OnTextInserted;

        txtEditor.Buffer.DeleteRange += BeforeOnBufferDeleteRange;

        txtEditor.Buffer.DeleteRange += OnBufferDeleteRange;

        txtEditor.MoveCursor += (object o, MoveCursorArgs args) => { UpdateHighlightedLine(); };
        // Motion is tracked only while a mouse button is held, so a drag selection keeps the bold
        // line in step.
        txtEditor.ButtonPressEvent += (o, args) => { txtEditor.MotionNotifyEvent += OnMotionNotify; };
        txtEditor.ButtonReleaseEvent += (o, args) =>
        {
            txtEditor.MotionNotifyEvent -= OnMotionNotify;
            UpdateHighlightedLine();
        };

        txtEditor.Buffer.Text = source;

        InitLineNumbers();
    }

    private void OnMotionNotify(object o, MotionNotifyEventArgs args)
    {
        UpdateHighlightedLine();
    }

    public string Source
    {
        get { return txtEditor.Buffer.Text; }
        set { txtEditor.Buffer.Text = value; }
    }

    public bool ReadOnly
    {
        get { return readOnly; }
        set
        {
            readOnly = value;
            txtEditor.Editable = !readOnly;
        }
    }

    private void InitLineNumbers()
    {
        for (int i = 0; i < txtEditor.Buffer.LineCount; i++)
        {
            AddLineNumber(i + 1);
        }

        UpdateHighlightedLine();
    }

    private void AddLineNumber(int nb)
    {
        ColorLabel label = new ColorLabel(nb.ToString())
            { Visible = true, TextColor = ThemeManager.ColorBlue, Halign = Align.End };
        boxLineNumbers.Add(label);
    }

    /// <summary>
    /// Runs before the default handler, while the range's iterators still point at its first and
    /// last lines; after the deletion both sit on the same line.
    /// </summary>
    [GLib.ConnectBefore]
    private void BeforeOnBufferDeleteRange(object o, DeleteRangeArgs args)
    {
        beforeDeleteRangeArgs = (args.Start.Line, args.End.Line);
    }

    private void OnBufferDeleteRange(object o, DeleteRangeArgs args)
    {
        int startRange = beforeDeleteRangeArgs.Item1 - 1;
        int endRange = beforeDeleteRangeArgs.Item2 - 1;
        
        // A deletion within one line removes no line break, so UpdateLinesCount finds the counts
        // equal and does nothing.
        if (startRange == endRange)
        {
            UpdateLinesCount(startRange);
            return;
        }

        ApplicationManager.DoEvents();
        
        for (var i = endRange; i > startRange; i--)
        {
            UpdateLinesCount(i);
        }
    }

    private void OnTextInserted(object sender, InsertTextArgs args)
    {
        // Runs after the insertion, so LineCount already includes any new lines.
        UpdateLinesCount(args.Pos.Line);
    }

    private void UpdateHighlightedLine()
    {
        Widget[] widgetsList = boxLineNumbers.Children;
        TextIter iter = txtEditor.Buffer.GetIterAtMark(txtEditor.Buffer.InsertMark);

        int insertLinePosition = iter.Line;

        for (int i = 0; i < widgetsList.Length; i++)
        {
            ColorLabel widget = (ColorLabel)widgetsList[i];
            // A child's index equals its zero-based buffer line, so the label at the insert mark's
            // line is the one made bold.
            if (i == insertLinePosition)
            {
                widget.Bold = true;

                TextIter start = txtEditor.Buffer.GetIterAtLine(i);
                TextIter startCol = txtEditor.Buffer.GetIterAtLineOffset(i, 0);
                int startColNumber = 1;
                while (!startCol.EndsLine())
                    startCol = txtEditor.Buffer.GetIterAtLineOffset(i, startColNumber++);
            }
            else
            {
                widget.Bold = false;
            }
        }
    }

    private void UpdateLinesCount(int currentPosition)
    {
        int newCount = txtEditor.Buffer.LineCount;
        int currentCount = boxLineNumbers.Children.Length;

        // Equal counts mean no line was added or removed. Each delete call removes at most one
        // label.
        if (newCount == currentCount) return;

        bool isDelete = newCount < currentCount;

        int currentIndex = currentPosition + 1;
        int lineCount = txtEditor.Buffer.LineCount;

        // An insertion appends one label per added line. Each label's number is its index plus one.
        if (!isDelete)
        {
            for (int n = currentCount + 1; n <= lineCount; n++)
                AddLineNumber(n);
        }
        else
        {
            boxLineNumbers.Remove(boxLineNumbers.Children[currentIndex]);
            
            // Labels after the removed one are renumbered to their index plus one.
            for (int i = currentIndex; i < lineCount; i++)
            {
                if (boxLineNumbers.Children[i] is ColorLabel label)
                {
                    label.Text = (i + 1).ToString();
                }
            }
        }

        UpdateHighlightedLine();
    }
}
