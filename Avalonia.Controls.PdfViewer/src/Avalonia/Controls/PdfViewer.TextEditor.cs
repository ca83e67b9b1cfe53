/*
 * Runs the in-place text editor for text annotations on a PDF page, and provides the geometry and
 * text-measuring helpers behind shape annotations. Escape goes through EndEdit and keeps no text,
 * Ctrl+Enter commits, and losing focus commits unless the focus moved into the drop-down. While
 * the editor is open, each change to its bounds recomputes the height its text needs, resizes the
 * active frame to match and refreshes the page hover. DetachEditor unhooks the editor's handlers
 * and resets the editing state, and SaveEditorText stores the trimmed text before it calls
 * DetachEditor.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    private void OnEditorKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            EndEdit();
            e.Handled = true;
            return;
        }

        // Only Ctrl+Enter commits; plain Enter and all other keys are left unhandled here.
        if (e.Key == Key.Enter && e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            CommitEditAsync();
            e.Handled = true;
        }
    }

    private void OnEditorPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // Only right-button releases on a TextBox sender go on to open the context menu.
        if (sender is not TextBox textBox || e.InitialPressMouseButton != MouseButton.Right)
        {
            return;
        }

        if (annotationMode == OperationCode.Code3)
        {
            ShowTextEditContextMenu(textBox);
        }
        else
        {
            ShowTextEditContextMenu(textBox);
        }

        // Marking the release handled stops it from routing further once the menu is shown.
        e.Handled = true;
    }

    private void OnEditorLostFocus(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // While the drop-down's flyout is open or holds the focus, the edit
        // stays open — the user is changing a font/size/alignment, not
        // abandoning the edit.
        if (ExtraDropDown is { Flyout.IsOpen: true })
        {
            return;
        }

        // Walks up the visual parents of the focused element, so focus inside any descendant of
        // ExtraDropDown also keeps the edit open.
        if (TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement() is Visual focused)
        {
            for (Visual? v = focused; v != null; v = v.GetVisualParent())
            {
                if (v == ExtraDropDown)
                {
                    return;
                }
            }
        }

        // Focus went somewhere outside the editor and the drop-down, so leaving the editor counts
        // as committing.
        CommitEditAsync();
    }

    /// <summary>
    /// Closes the editor without storing its text, unlike SaveEditorText.
    /// </summary>
    private void EndEdit()
    {
        hasPendingSelection = false;
        DetachEditor();
        SyncTextToggleState();
    }

    /// <summary>
    /// Does nothing unless an edit is in progress with a live editor.
    /// </summary>
    internal void SaveEditorText()
    {
        if (!IsAnnotating || textEditor == null)
        {
            return;
        }

        string? text = textEditor.Text?.Trim();
        // Surrounding whitespace is trimmed and an all-blank result becomes null, so "  hi " is
        // stored as "hi" and "   " as null.
        annotationText = string.IsNullOrEmpty(text) ? null : text;
        DetachEditor();
    }

    private void DetachEditor()
    {
        if (textEditor != null)
        {
            // The four handlers are removed before the editor leaves the layer, so events raised
            // during the removal no longer reach these methods.
            textEditor.KeyDown -= OnEditorKeyDown;
            textEditor.LostFocus -= OnEditorLostFocus;
            textEditor.RemoveHandler(InputElement.PointerReleasedEvent, OnEditorPointerReleased);
            textEditor.PropertyChanged -= OnEditorBoundsChanged;
            annotationLayer?.Children.Remove(textEditor);
            textEditor = null;
        }

        // The highlight, the hover and the annotating flag are reset even when no editor was
        // attached.
        ClearPageHighlight();
        FindAnnotationPage()?.ClearHover();
        annotationLayer = null;
        IsAnnotating = false;
    }

    private void OnEditorBoundsChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Reacts only to Bounds changes, and only while an editor, a frame and a page are all
        // present.
        if (e.Property != Visual.BoundsProperty || textEditor == null || activeFrame == null || currentPage == null)
        {
            return;
        }

        double zoom = currentPage.Scale;
        double border = GetEffectiveStrokeWidth() * zoom;
        double padding = 5d * zoom + border;
        Rect rect = activeFrame.ShapeBounds;

        // A positive size override switches both the size and the attributes to their override
        // values together.
        float fontSize = fontSizeOverride > 0f ? fontSizeOverride : TextAnnotationFontSize;
        string? font = editorFontFamily ?? TextAnnotationFont;
        FontAttributes fontAttributes = fontSizeOverride > 0f ? fontAttributesOverride : TextAnnotationFontAttributes;

        // Example: zoom 2 and stroke 1 give border 2 and padding 5*2+2 = 12, so a 200-wide frame
        // leaves 176 for text, measured at font size 12*2 = 24.
        double contentWidth = rect.Width - 2 * padding;
        double measured = MeasureTextHeight(textEditor.Text, font, (float)(fontSize * zoom), fontAttributes, Math.Max(0d, contentWidth));
        // The frame is never shorter than one scaled line; GetScaledLineHeight is passed the
        // unscaled stroke width because it applies the scale itself.
        double minHeight = Math.Max(
            GetScaledLineHeight(zoom, GetEffectiveStrokeWidth()),
            measured + 2 * padding);
        // The editor's own current height is a floor too, so text that is still being laid out
        // cannot collapse the frame.
        double targetHeight = Math.Max(textEditor.Bounds.Height, minHeight);
        if (targetHeight < 1d)
        {
            return;
        }

        // Changes under half a unit are ignored, so tiny layout differences do not resize the
        // frame on every bounds change; X, Y and width are kept as they are.
        if (Math.Abs(targetHeight - rect.Height) >= 0.5)
        {
            rect = new Rect(rect.X, rect.Y, rect.Width, targetHeight);
            activeFrame.ShapeBounds = rect;
        }

        FindAnnotationPage()?.SetHover(CurrentPageIndex, rect);
    }

    /// <summary>
    /// Maps each point linearly from one rectangle to another, with Width read as X and Height as
    /// Y. Example: from 0..10 to 100..120 gives sx = 2, so x = 5 becomes 100 + 5*2 = 110. A span of
    /// 0.001 or less uses scale 1, so the points only shift.
    /// </summary>
    private static IReadOnlyList<IReadOnlyList<FloatExtent>> RemapPoints(IReadOnlyList<IReadOnlyList<FloatExtent>> path, FloatRect from, FloatRect to)
    {
        float width = from.Right - from.Left;
        float height = from.Bottom - from.Top;
        float scaleX = to.Right - to.Left;
        float scaleY = to.Bottom - to.Top;
        float sx = width > 0.001f ? scaleX / width : 1f;
        float sy = height > 0.001f ? scaleY / height : 1f;

        List<IReadOnlyList<FloatExtent>> result = new List<IReadOnlyList<FloatExtent>>(path.Count);
        foreach (IReadOnlyList<FloatExtent>? subpath in path)
        {
            List<FloatExtent> list = new List<FloatExtent>(subpath.Count);
            foreach (FloatExtent p in subpath)
            {
                list.Add(new FloatExtent
                {
                    Width = to.Left + (p.Width - from.Left) * sx,
                    Height = to.Top + (p.Height - from.Top) * sy,
                });
            }

            result.Add(list);
        }

        return result;
    }

    /// <summary>
    /// Rotates each point about the centre. Example: angle pi/2 with dx = 1 and dy = 0 gives
    /// (centerX, centerY - 1).
    /// </summary>
    private static IReadOnlyList<IReadOnlyList<FloatExtent>> RotatePoints(IReadOnlyList<IReadOnlyList<FloatExtent>> path, float centerX, float centerY, double angleRad)
    {
        float cos = (float)Math.Cos(angleRad);
        float sin = (float)Math.Sin(angleRad);

        List<IReadOnlyList<FloatExtent>> result = new List<IReadOnlyList<FloatExtent>>(path.Count);
        foreach (IReadOnlyList<FloatExtent>? subpath in path)
        {
            List<FloatExtent> list = new List<FloatExtent>(subpath.Count);
            foreach (FloatExtent p in subpath)
            {
                float dx = p.Width - centerX;
                float dy = p.Height - centerY;
                list.Add(new FloatExtent
                {
                    Width = centerX + dx * cos + dy * sin,
                    Height = centerY - dx * sin + dy * cos,
                });
            }

            result.Add(list);
        }

        return result;
    }

    /// <summary>
    /// Takes the min and max over every point, then widens each side by half the stroke width, so a
    /// stroke of 4 adds 2 on every side. An empty path leaves the extremes at float.MaxValue and
    /// float.MinValue.
    /// </summary>
    private static FloatRect ComputeBounds(IReadOnlyList<IReadOnlyList<FloatExtent>> path, float strokeWidth)
    {
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        foreach (IReadOnlyList<FloatExtent>? subpath in path)
        {
            foreach (FloatExtent p in subpath)
            {
                if (p.Width < minX)
                {
                    minX = p.Width;
                }

                if (p.Height < minY)
                {
                    minY = p.Height;
                }

                if (p.Width > maxX)
                {
                    maxX = p.Width;
                }

                if (p.Height > maxY)
                {
                    maxY = p.Height;
                }
            }
        }

        float inflate = strokeWidth / 2f;
        return new FloatRect
        {
            Left = minX - inflate,
            Top = minY - inflate,
            Right = maxX + inflate,
            Bottom = maxY + inflate,
        };
    }

    /// <summary>
    /// Shrinks each side by half the stroke width, the reverse of the widening in ComputeBounds.
    /// </summary>
    private static FloatRect InsetRect(FloatRect r, float strokeWidth)
    {
        float inflate = strokeWidth / 2f;
        return new FloatRect
        {
            Left = r.Left + inflate,
            Top = r.Top + inflate,
            Right = r.Right - inflate,
            Bottom = r.Bottom - inflate,
        };
    }

    /// <summary>
    /// Clears any preview first and then adds the shape only if the canvas sits in a Grid.
    /// Otherwise it returns with the preview already removed.
    /// </summary>
    private void AddShapeAnnotation(SelectionHighlightCanvas d)
    {
        RemovePreviewShape();
        if (d.Parent is not Grid grid)
        {
            return;
        }

        activeShape = new ShapeAnnotation(SelectedShapeType);
        bool isText = SelectedShapeType == ShapeType.Text;
        PdfAnnotationColor? strokeColor = isText ? TextAnnotationStrokeColor : ShapeStrokeColor;
        // Lines and arrows never get a fill; text shapes use the text annotation colours.
        PdfAnnotationColor? fillColor = isText ? TextAnnotationFillColor :
            SelectedShapeType is ShapeType.Line or ShapeType.Arrow ? null : ShapeFillColor;
        // The stroke width is multiplied by the canvas scale, so the on-screen gap follows the
        // zoom.
        double gap = (isText ? TextAnnotationStrokeWidth : ShapeStrokeWidth) * d.Scale;
        activeShape.SetStrokeAndFill(strokeColor, fillColor, gap);
        if (isText)
        {
            // A new text shape starts one scaled line tall, with no border added.
            activeShape.SetTextHeight(GetScaledLineHeight(d.Scale, 0d));
        }

        annotationHost = grid;
        grid.Children.Add(activeShape);
    }

    /// <summary>
    /// The height of a single text line plus padding and border on both sides.
    /// </summary>
    private double GetLineHeight(double borderWidth = 0)
    {
        // A font size that is not positive falls back to 12. Example: size 12 with no border gives
        // 12*1.2 + 2*(5+0) = 24.4.
        return (TextAnnotationFontSize > 0f ? TextAnnotationFontSize : 12f) * 1.2
               + 2 * (5d + borderWidth);
    }

    private double GetScaledLineHeight(double scale, double borderWidth = 0)
    {
        return GetLineHeight(borderWidth) * scale;
    }

    /// <summary>
    /// In Code3 mode the edit stroke settings apply, otherwise the text annotation defaults. If no
    /// stroke colour is set, the width counts as 0.
    /// </summary>
    private double GetEffectiveStrokeWidth()
    {
        if (annotationMode == OperationCode.Code3)
        {
            return editStrokeColor == null ? 0f : strokeWidth;
        }

        return TextAnnotationStrokeColor == null ? 0f : TextAnnotationStrokeWidth;
    }

    private static double MeasureTextHeight(string? text, string? font, float fontSize, FontAttributes fontAttributes, double maxWidth)
    {
        // Empty text, a non-positive size or a non-positive width measures as 0.
        if (string.IsNullOrEmpty(text) || fontSize <= 0f || maxWidth <= 0d)
        {
            return 0d;
        }

        Media.Typeface typeface = CreateTypeface(font, fontAttributes);
        Media.FormattedText ft = new Media.FormattedText(
            text,
            System.Globalization.CultureInfo.CurrentCulture,
            Media.FlowDirection.LeftToRight,
            typeface,
            fontSize,
            Media.Brushes.Black)
        {
            MaxTextWidth = maxWidth,
        };
        return ft.Height;
    }

    private static Media.Typeface CreateTypeface(string? font, FontAttributes fontAttributes)
    {
        Media.FontWeight weight = fontAttributes.HasFlag(FontAttributes.Bold) ? Media.FontWeight.Bold : Media.FontWeight.Normal;
        Media.FontStyle style = fontAttributes.HasFlag(FontAttributes.Italic) ? Media.FontStyle.Italic : Media.FontStyle.Normal;
        // Helvetica is used when no family is given.
        string family = font ?? "Helvetica";

        return new Media.Typeface(family, style, weight, Media.FontStretch.Normal);
    }

    /// <summary>
    /// Word-wraps <paramref name="text"/> to fit <paramref name="maxWidth"/> with the chosen font.
    /// </summary>
    private static List<string> WrapText(string? text, string? font, float fontSize, FontAttributes fontAttributes, double maxWidth)
    {
        List<string> lines = new List<string>();
        if (string.IsNullOrEmpty(text) || fontSize <= 0f || maxWidth <= 0d)
        {
            return lines;
        }

        Media.Typeface typeface = CreateTypeface(font, fontAttributes);
        System.Text.StringBuilder current = new System.Text.StringBuilder();

        // CRLF is turned into LF before splitting, so both line endings break lines the same way.
        foreach (string logicalLine in text.Replace("\r\n", "\n").Split('\n'))
        {
            current.Clear();

            if (logicalLine.Length == 0)
            {
                // Blank lines are kept as empty entries, so the vertical spacing survives
                // wrapping.
                lines.Add(string.Empty); // Blank line.
                continue;
            }

            foreach (string word in logicalLine.Split(' '))
            {
                string candidate = current.Length == 0 ? word : current + " " + word;
                // A word always goes onto an empty line, even if it is wider than maxWidth, so a
                // long word is never split. Example: if "aa bb" fits but "aa bb cc" does not, "aa
                // bb" is emitted and "cc" starts the next line.
                if (MeasureTextWidth(candidate, typeface, fontSize) <= maxWidth || current.Length == 0)
                {
                    if (current.Length > 0)
                    {
                        current.Append(' ');
                    }

                    current.Append(word);
                }
                else // Current is full, start a new one.
                {
                    lines.Add(current.ToString());
                    current.Clear();
                    current.Append(word);
                }
            }

            if (current.Length > 0)
            {
                lines.Add(current.ToString());
            }
        }

        return lines;
    }

    /// <summary>
    /// Measures the text as one unwrapped line, because no MaxTextWidth is set.
    /// </summary>
    private static double MeasureTextWidth(string text, Media.Typeface typeface, float fontSize)
    {
        Media.FormattedText ft = new Media.FormattedText(
            text,
            System.Globalization.CultureInfo.CurrentCulture,
            Media.FlowDirection.LeftToRight,
            typeface,
            fontSize,
            Media.Brushes.Black);
        return ft.Width;
    }
}
