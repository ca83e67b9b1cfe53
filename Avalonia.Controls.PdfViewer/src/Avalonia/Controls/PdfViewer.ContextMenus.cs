/*
 * Builds and shows the viewer's context menus for selected annotations, text editors, sticky note
 * colors and links, and tracks page-to-page drags. Each menu method fills a list of
 * ContextMenuItem and hands it to ShowContextMenu with a flag. OpenDropDownFlyout anchors a
 * drop-down's flyout on the shared flyout card when one exists, then closes the context popup
 * shortly after that flyout closes. BeginDrag records the pointer offset from the active shape,
 * and HandlePointerMoved shows a page adorner once the pointer is far enough outside the current
 * page over another page. The flyout fields contextFlyout, flyoutSerial and flyoutCard, and the
 * drag fields dragOffset, dragOverlay and dragDropPoint, carry state between these calls.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;

namespace Avalonia.Controls;

/// <summary>
/// PDF document viewer control with navigation, search, zoom, and page views.
/// </summary>
public partial class PdfViewer : TemplatedControl
{
    /// <summary>Builds the color indicator: a destructive strikethrough overlaid on the active color dot.</summary>
    private Control BuildColorIndicator()
    {
        // A corner radius of 999 on an 18 by 18 box exceeds half its size, so the ring renders as
        // a full circle.
        var ring = new Border
        {
            Width = 18,
            Height = 18,
            CornerRadius = new CornerRadius(999),
            BoxShadow = GetIndicatorShadow(),
        };
        // The slash runs from (3,15) to (15,3) inside the same 18-unit box and starts hidden;
        // ApplyDualPreview receives it along with the ring and the colors.
        var ringSlash = new Line
        {
            StartPoint = new Avalonia.Point(3, 15),
            EndPoint = new Avalonia.Point(15, 3),
            Stroke = GetBrushResourceOrDefault("PdfDestructiveColor", new SolidColorBrush(Color.FromRgb(204, 0, 0))),
            StrokeThickness = 1.5,
            IsVisible = false,
        };
        // When GetPanelMode returns ImageFormat.Jpeg, the single current color is passed as both
        // preview colors; otherwise fill and stroke are previewed separately.
        if (GetPanelMode() == ImageFormat.Jpeg)
        {
            var color = ToMediaColorOrNull(GetCurrentColor());
            ApplyDualPreview(ring, ringSlash, color, color);
        }
        else
        {
            ApplyDualPreview(ring, ringSlash, ToMediaColorOrNull(GetFillColor()), ToMediaColorOrNull(GetStrokeColor()));
        }
        // The slash is added after the ring so it draws on top of it. ClipToBounds is off so the
        // ring's box shadow can extend past the 18-unit host.
        var host = new Panel { Width = 18, Height = 18, ClipToBounds = false };
        host.Children.Add(ring);
        host.Children.Add(ringSlash);
        return host;
    }

    private BoxShadows GetIndicatorShadow()
    {
        // If the theme resource is missing or is not a BoxShadows value, the default value is
        // returned.
        if (Application.Current?.TryGetResource("PdfColorIndicatorRing", ActualThemeVariant, out var value) == true
            && value is BoxShadows shadows)
        {
            return shadows;
        }
        return default;
    }

    private void ShowSelectedTextContextMenu()
    {
        // The task is not awaited; ObserveTaskFaults watches it for faults under the given label.
        TaskExtensions.ObserveTaskFaults(ShowContextMenuToolsAsync(), "ShowSelectedTextContextMenu");
    }

    private void ShowAnnotationContextMenu(OperationCode kind)
    {
        // Text formatting is offered for Code3 in every case, but for Code5, Code6 and Code7 only
        // when IsShapeSubtypeSelectable is true.
        bool showTextFormat = kind == OperationCode.Code3
            || (IsShapeSubtypeSelectable
                && kind is OperationCode.Code5 or OperationCode.Code6 or OperationCode.Code7);
        bool isNote = kind == OperationCode.Code15;
        bool isStamp = HasStampSelection;

        var items = new List<ContextMenuItem>
        {
            new ContextMenuItem
            {
                Label = Strings.Color,
                Content = BuildColorIndicator(),
                IsSeparator = true,
                Command = () => OpenDropDownFlyout(AnnotationDropDown),
            },
        };
        // Stamp selections get no stroke entry.
        if (!isStamp)
        {
            items.Add(new ContextMenuItem
            {
                Label = Strings.Stroke,
                Icon = highlightIcon,
                IsSeparator = true,
                Command = () => OpenDropDownFlyout(ColorDropDown),
            });
        }
        if (showTextFormat)
        {
            items.Add(new ContextMenuItem
            {
                Label = Strings.TextFormatting,
                Icon = textFormatIcon,
                IsSeparator = true,
                Command = () => OpenDropDownFlyout(ExtraDropDown),
            });
        }
        items.Add(new ContextMenuItem { IsChecked = true });
        if (IsActiveOwner)
        {
            items.Add(new ContextMenuItem
            {
                Label = Strings.Copy,
                Icon = copyIcon,
                Command = () => TryCopyAnnotation(),
            });
        }
        // Paste needs both a copied annotation and edit permission.
        if (HasCopiedAnnotation && CanEditAnnotations)
        {
            items.Add(new ContextMenuItem
            {
                Label = Strings.Paste,
                Icon = PasteIcon,
                Command = () => TaskExtensions.ObserveTaskFaults(PasteAnnotationAsync(), "ShowShapeContextMenu"),
            });
        }
        // The label is chosen in this order: note, then stamp, then Code3, then shape. For
        // example, a stamp selection whose kind is Code3 still gets DeleteStamp because isStamp is
        // tested before kind.
        items.Add(new ContextMenuItem
        {
            Label = isNote ? Strings.Delete
                : isStamp ? Strings.DeleteStamp
                : kind == OperationCode.Code3 ? Strings.DeleteText
                : Strings.DeleteShape,
            Icon = deleteIcon,
            IsEnabled = true,
            Command = () => DeleteSelectedAnnotationAsync(),
        });
        ShowContextMenu(items, true);
    }

    private void OpenDropDownFlyout(DropDownButton button)
    {
        // A null button or a button without a flyout makes this a no-op.
        var flyout = button?.Flyout;
        if (flyout == null)
        {
            return;
        }
        // When a flyout card exists, the flyout is anchored to the card instead of the button and
        // gets a one-shot Closed handler.
        var card = flyoutCard;
        if (card != null)
        {
            EventHandler? closedHandler = null;
            closedHandler = (_, _) =>
            {
                // The handler removes itself, so each opening runs it only once.
                flyout.Closed -= closedHandler;
                if (contextFlyout == flyout)
                {
                    contextFlyout = null;
                }
                // While a hide is already in progress or the pointer is down, the popup is left
                // open.
                if (isFlyoutHiding || isPointerDown)
                {
                    return;
                }
                // The popup closes after 100 ms only if flyoutSerial still equals this snapshot,
                // the pointer is up and the card is unchanged. Otherwise a newer flyout state is
                // left alone.
                int serial = flyoutSerial;
                DispatcherTimer.RunOnce(() =>
                {
                    if (flyoutSerial == serial && !isPointerDown && flyoutCard == card)
                    {
                        CloseContextPopup();
                    }
                }, TimeSpan.FromMilliseconds(100));
            };
            flyout.Closed += closedHandler;
            contextFlyout = flyout;
            flyout.ShowAt(card);
            return;
        }
        // Without a card, the flyout is anchored to the button itself.
        flyout.ShowAt(button);
    }

    /// <summary>
    /// The lambdas capture the editor, and the null-conditional calls make each command a no-op on
    /// a null editor.
    /// </summary>
    private List<ContextMenuItem> BuildTextEditMenuItems(TextBox editor)
    {
        return new List<ContextMenuItem>
        {
            new ContextMenuItem { Name = Strings.Cut, Command = () => editor?.Cut() },
            new ContextMenuItem { Name = Strings.Copy, Command = () => editor?.Copy() },
            new ContextMenuItem { Name = Strings.Paste, Command = () => editor?.Paste() },
        };
    }

    private void ShowTextEditContextMenu(TextBox editor)
    {
        ShowContextMenu(BuildTextEditMenuItems(editor), false);
    }

    private void ShowColorSwatchMenu(StickyNote note)
    {
        var items = new List<ContextMenuItem>();
        // One swatch item is added for each NoteColors entry, in the order of that collection.
        foreach (var (name, swatchColor) in AnnotationCanvas.NoteColors)
        {
            var swatch = new Border
            {
                Width = 16,
                Height = 16,
                CornerRadius = new CornerRadius(8),
                Background = new SolidColorBrush(Color.FromArgb(swatchColor.A, swatchColor.R, swatchColor.G, swatchColor.B)),
                BorderBrush = GetBrushResourceOrDefault("PdfSwatchBorderBrush", new SolidColorBrush(Color.FromArgb(51, 0, 0, 0))),
                BorderThickness = new Thickness(1),
            };
            items.Add(new ContextMenuItem
            {
                Label = name,
                Content = swatch,
                Command = () =>
                {
                    // The note is recolored first and then saved with its current text and the new
                    // color.
                    note.SetColor(swatchColor);
                    HandleStickyNoteSave(note.AnnotationIndex, note.PageIndex, note.Text, swatchColor);
                },
            });
        }
        items.Add(new ContextMenuItem { IsChecked = true });
        items.Add(new ContextMenuItem
        {
            Label = Strings.DeleteNote,
            Icon = deleteIcon,
            IsEnabled = true,
            Command = () => RemoveAnnotationAtAsync(note.PageIndex, note.AnnotationIndex),
        });
        ShowContextMenu(items, true);
    }

    private void ShowLinkContextMenu(SelectionHighlightCanvas overlay, int annotIndex, FloatRect pdfRect, string url)
    {
        if (overlay.Page != null)
        {
            activeAnnotationIndex = overlay.Page.Index;
        }
        var items = new List<ContextMenuItem>
        {
            new ContextMenuItem
            {
                Name = Strings.EditUrl,
                Command = () => PromptForLinkUrl(url, async newUrl =>
                {
                    // Blank or whitespace-only input is ignored; any other input is trimmed before
                    // the link is updated.
                    if (!string.IsNullOrWhiteSpace(newUrl))
                    {
                        await UpdateLinkUrlAsync(annotIndex, newUrl.Trim());
                    }
                }),
            },
            new ContextMenuItem
            {
                Name = Strings.Resize,
                Command = () => BeginAnnotationCreate(overlay, annotIndex, pdfRect, url),
            },
            new ContextMenuItem { IsChecked = true },
            new ContextMenuItem
            {
                Name = Strings.DeleteLink,
                IsEnabled = true,
                Command = () => DeleteSelectedLinkAsync(annotIndex),
            },
        };
        ShowContextMenu(items, false);
    }

    private void BeginDrag(Point point)
    {
        RemovePageAdorner();
        // The origin is the active frame's top-left if there is one, else the outline's start
        // point, else the pointer itself, which gives a zero offset. For example, a frame at
        // (100,50) and a pointer at (120,70) give an offset of (20,20).
        var origin = activeFrame != null ? activeFrame.ShapeBounds.TopLeft
            : activeOutline != null ? activeOutline.StartPoint
            : point;
        dragOffset = point - origin;
    }

    private void HandlePointerMoved(PointerEventArgs e)
    {
        // Page adorners apply only in SinglePage or TwoPages mode and only while annotationMode is
        // in PermanentKinds. In any other case an existing adorner is removed.
        bool isPagedMode = ViewMode is PdfViewMode.SinglePage or PdfViewMode.TwoPages;
        if (!isPagedMode || !PermanentKinds.Contains(annotationMode))
        {
            RemovePageAdorner();
            return;
        }
        var source = currentPage;
        if (source?.Page == null)
        {
            RemovePageAdorner();
            return;
        }
        var target = FindPageAtPointer(e);
        // The pointer must be over a page with content that differs from the current page.
        if (target == null || target == source || target.Page == null)
        {
            RemovePageAdorner();
            return;
        }
        var position = e.GetPosition(source);
        // The distance is the largest overshoot past the source page's edges on either axis. For
        // example, a position of (-10, height+40) gives max(40, 10) = 40.
        double distance = 0;
        if (position.Y > source.Bounds.Height)
        {
            distance = position.Y - source.Bounds.Height;
        }
        else if (position.Y < 0)
        {
            distance = -position.Y;
        }
        if (position.X > source.Bounds.Width)
        {
            distance = Math.Max(distance, position.X - source.Bounds.Width);
        }
        else if (position.X < 0)
        {
            distance = Math.Max(distance, -position.X);
        }
        // Pointers less than 30 units outside the source page do not count as a move to another
        // page.
        if (distance < 30)
        {
            RemovePageAdorner();
            return;
        }
        ShowPageAdorner(target);
        // The target page and the pointer position relative to that page are stored as the drop
        // location.
        dragOverlay = target;
        dragDropPoint = e.GetPosition(target);
    }
}
