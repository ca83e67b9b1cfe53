/*
 * Manages keyboard focus inside PDF form fields. It enters focus on a page's first or last
 * control, sends typed characters and Ctrl/Cmd accelerators to the form handler, and leaves focus
 * again. Focus state is held in IsFormFocused, focusedFormPage and focusedImage, which the exit
 * paths clear together along with the selection border. After edits, form state is reloaded
 * asynchronously and the focused page can be re-rendered into its Image, replacing and disposing
 * the previous bitmap. UnsubscribeDocumentEvent undoes SubscribeDocumentEvent's handler on
 * onControlFocused and also resets focus state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// The setter refreshes pseudo-classes only when the value actually changes, so repeated
    /// assignments of the same value do nothing.
    /// </summary>
    private bool IsFormFocused
    {
        get => formFocused;
        set
        {
            if (formFocused == value)
                return;
            formFocused = value;
            UpdatePseudoClasses();
        }
    }

    /// <summary>Gets whether form field focus mode is active.</summary>
    internal bool IsFormFocusEnabled => IsFormFocused;

    /// <summary>Try to enter form field focus on the first form field using keyboard.</summary>
    internal bool TryEnterFormFocus(bool backward)
    {
        AnnotationStore? handler;
        // Without form editing, a PdfDocumentAdapter or a form handler, this returns false and
        // leaves all focus state untouched.
        if (!CanEditForms || loadedDocument is not PdfDocumentAdapter adapter || (handler = adapter.FormHandler) is null)
            return false;

        // The index passed is CurrentPage minus one, so CurrentPage 3 looks up page index 2.
        var renderedPage = FindPageByIndex(CurrentPage - 1);
        if (renderedPage?.Page == null) return false;

        try
        {
            // backward chooses the starting end; OnGotFocus passes true when Shift is held, so
            // Shift+Tab starts from the other end.
            if (!handler.TryGetFirstControlIndex(renderedPage.Page.PageHandle, backward))
                return false;
        }
        catch (ObjectDisposedException)
        {
            // A page disposed during the call counts as having no control to focus.
            return false;
        }

        IsFormFocused = true;
        focusedFormPage = renderedPage.Page;
        // The Image comes from the page's parent Grid and is null if the parent is not a Grid;
        // RenderFocusedPageAsync then falls back to previewImage.
        focusedImage = (renderedPage.Parent as Grid)?.Children.OfType<Image>().FirstOrDefault();
        UpdateHoverAnnotation(renderedPage.Page);
        // The reload runs without being awaited, and its faults are observed under the given
        // label.
        TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "TryEnterFormFocusByKeyboard");
        return true;
    }

    /// <summary>
    /// Does nothing when form focus is inactive or there is no form handler.
    /// </summary>
    private void ExitFormFocusIfActive()
    {
        AnnotationStore? handler;
        if (!IsFormFocused) return;
        if (loadedDocument is not PdfDocumentAdapter adapter || (handler = adapter.FormHandler) is null) return;

        LeaveFormFocus(handler);
    }

    /// <summary>
    /// Reacts only to the focused page. A live page with a handler goes through LeaveFormFocus so
    /// the handler drops focus and the edit is committed. A disposed page, or one without a
    /// handler, only clears the local state.
    /// </summary>
    private void HandleFocusedPageChanged(PdfiumPage page)
    {
        if (focusedFormPage != page) return;

        if (!page.IsDisposed)
        {
            if ((loadedDocument as PdfDocumentAdapter)?.FormHandler is { } handler)
            {
                LeaveFormFocus(handler);
                return;
            }
        }

        IsFormFocused = false;
        focusedFormPage = null;
        focusedImage = null;
        RemoveSelectionBorder();
    }

    private bool ProcessFormKeyShortcut(KeyEventArgs e, AnnotationStore handler, PdfiumPage page)
    {
        // The accelerator modifier is Meta on macOS and iOS and Control elsewhere.
        var w = OperatingSystem.IsMacOS() || OperatingSystem.IsIOS()
            ? KeyModifiers.Meta
            : KeyModifiers.Control;
        // The modifiers must match exactly, so Ctrl+Alt+A matches neither flag and falls through
        // to return false.
        var hasCtrl = e.KeyModifiers == w;
        var hasCtrlShift = e.KeyModifiers == (w | KeyModifiers.Shift);

        if (!hasCtrl && !hasCtrlShift)
            return false;

        switch (e.Key)
        {
            case Key.A when hasCtrl:
                handler.SelectAllText(page.PageHandle);
                TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "HandleFormFieldAccelerator");
                e.Handled = true;
                return true;

            case Key.C when hasCtrl:
                // An empty result from GetText copies nothing, because CopyTextAsync returns early
                // on empty text.
                TaskExtensions.ObserveTaskFaults(CopyTextAsync(handler.GetText(page.PageHandle)), "HandleFormFieldAccelerator");
                e.Handled = true;
                return true;

            case Key.X when hasCtrl:
            {
                // Cut copies the text and then replaces the selection with an empty string. With
                // no text it changes nothing but still marks the key handled.
                var text = handler.GetText(page.PageHandle);
                if (text.Length > 0)
                {
                    TaskExtensions.ObserveTaskFaults(CopyTextAsync(text), "HandleFormFieldAccelerator");
                    handler.ReplaceSelection(page.PageHandle, string.Empty);
                    ApplyFormFieldAccelerator(page);
                }

                e.Handled = true;
                return true;
            }

            case Key.V when hasCtrl:
                // Paste runs through SelectAllTextAsync, which reads the clipboard and replaces
                // the selection with its text.
                TaskExtensions.ObserveTaskFaults(SelectAllTextAsync(handler, page), "HandleFormFieldAccelerator");
                e.Handled = true;
                return true;

            case Key.Z when hasCtrl:
                if (handler.Undo(page.PageHandle))
                    ApplyFormFieldAccelerator(page);
                e.Handled = true;
                return true;

            // Redo is reachable both as accelerator+Shift+Z and as accelerator+Y; re-rendering
            // happens only if the handler reports a change.
            case Key.Z when hasCtrlShift:
            case Key.Y when hasCtrl:
                if (handler.Redo(page.PageHandle))
                    ApplyFormFieldAccelerator(page);
                e.Handled = true;
                return true;

            case Key.D when hasCtrl:
                // The key is swallowed with no action.
                e.Handled = true;
                return true;

            case Key.S when hasCtrl:
                // Form focus is left and the edit committed, but Handled stays unset and false is
                // returned, so the key keeps propagating.
                LeaveFormFocus(handler);
                return false;
            default:
                return false;
        }
    }

    private async Task CopyTextAsync(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;

        await CopyTextToClipboardAsync(text);
    }

    private async Task SelectAllTextAsync(AnnotationStore formHandler, PdfiumPage page)
    {
        // Without a TopLevel or clipboard, the paste is silently dropped.
        if (TopLevel.GetTopLevel(this)?.Clipboard is not { } clipboard)
            return;

        try
        {
            var text = await clipboard.TryGetTextAsync();
            if (string.IsNullOrEmpty(text))
                return;

            // Only non-empty clipboard text replaces the selection; the document is then marked
            // dirty, form state reloaded and the focused page re-rendered.
            formHandler.ReplaceSelection(page.PageHandle, text);
            MarkDirty();
            TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "HandleFormFieldAccelerator");
            _ = RenderFocusedPageAsync();
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Clipboard access can fail on desktop platforms without a focused window.
        }
    }

    /// <summary>
    /// The handler drops its focus and the pending edit is committed before local state is cleared
    /// and form state is reloaded.
    /// </summary>
    private void LeaveFormFocus(AnnotationStore handler)
    {
        handler.KillFocus();
        CommitPendingEdit();
        IsFormFocused = false;
        focusedFormPage = null;
        focusedImage = null;
        RemoveSelectionBorder();
        TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "LeaveFormFocus");
    }

    private void UpdateSelectionBorder()
    {
        var handler = (loadedDocument as PdfDocumentAdapter)?.FormHandler;
        var canvas = focusedFormPage != null ? FindPageByIndex(focusedFormPage.Index) : null;
        // Any missing piece, or a focused control on another page than focusedFormPage, removes the
        // border rather than drawing it at a stale place.
        if (!IsFormFocused || focusedFormPage is not { IsDisposed: false } page || handler is null
            || canvas?.Parent is not Grid host
            || !handler.TryGetCurrentControlRect(out var pageIndex, out var rect)
            || pageIndex != page.Index)
        {
            RemoveSelectionBorder();
            return;
        }

        var scale = canvas.Scale;
        // The rect's opposite corners go through PageToDevicePoint; Min and Abs keep the box
        // correct whichever way the axes flip. The box is padded 2 px on each side, so device
        // corners (100,50) and (180,70) give left 98, top 48, width 84 and height 24.
        var (btL, btT) = page.PageToDevicePoint(rect.Left, rect.Bottom, scale);
        var (brL, brT) = page.PageToDevicePoint(rect.Right, rect.Top, scale);
        var left = Math.Min(btL, brL) - 2;
        var top = Math.Min(btT, brT) - 2;
        var width = Math.Abs(brL - btL) + 4;
        var height = Math.Abs(brT - btT) + 4;

        // One Border is created lazily and reused. It has ZIndex 500 and is not hit-testable, so
        // pointer input still reaches the page beneath it.
        selectionBorder ??= new Border
        {
            BorderThickness = new Thickness(2),
            CornerRadius = new CornerRadius(3),
            IsHitTestVisible = false,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            ZIndex = 500,
            BorderBrush = GetBrushResourceOrDefault("PdfSelectionAccent", new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF))),
        };

        // When focus moves to another page's Grid, the border is detached from its old panel
        // before being added to the new host.
        if (!ReferenceEquals(selectionBorder.Parent, host))
        {
            (selectionBorder.Parent as Panel)?.Children.Remove(selectionBorder);
            host.Children.Add(selectionBorder);
        }

        selectionBorder.Margin = new Thickness(left, top, 0, 0);
        selectionBorder.Width = width;
        selectionBorder.Height = height;
    }

    private void RemoveSelectionBorder()
    {
        if (selectionBorder?.Parent is Panel parent)
            parent.Children.Remove(selectionBorder);
    }

    private void HandleTextInput(object? sender, TextInputEventArgs e)
    {
        if (!IsFormFocused || focusedFormPage is not { IsDisposed: false })
            return;

        if (string.IsNullOrEmpty(e.Text))
            return;

        if ((loadedDocument as PdfDocumentAdapter)?.FormHandler is not { } handler)
            return;

        var text = e.Text;
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            // Each character is passed separately with a modifier value of 0.
            handler.HandleChar(focusedFormPage.PageHandle, c, 0);
        }

        UpdateHoverAnnotation(focusedFormPage);
        MarkDirty();
        TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "OnFormTextInput");
        e.Handled = true;
    }

    private void OnDocumentUpdated(nint pageHandle)
    {
        // The reload is posted to the UI thread dispatcher at Render priority instead of running
        // inline in the handler's event.
        Dispatcher.UIThread.Post(() =>
        {
            _ = ReloadFormStateAsync();
        }, DispatcherPriority.Render);
    }

    private Task RenderFocusedPageAsync()
    {
        // With no focused page or image, the current page image and preview image are used
        // instead.
        return RenderPageIntoImageAsync(focusedFormPage ?? currentPageImage, focusedImage ?? previewImage);
    }

    private async Task RenderPageIntoImageAsync(PdfiumPage? page, Image? targetImage)
    {
        if (page is null || targetImage is null)
            return;

        try
        {
            var bitmap = await page.RenderPageToBitmapAsync();
            // A null bitmap leaves the Image unchanged.
            if (bitmap is not null)
            {
                var oldBitmap = targetImage.Source as Bitmap;
                targetImage.Source = bitmap;
                if (oldBitmap is not null)
                {
                    // The new bitmap takes the old bitmap's slot in renderedBitmaps, or is
                    // appended if the old one was not tracked. The old bitmap is disposed only
                    // after the Image no longer shows it.
                    var idx = renderedBitmaps.IndexOf(oldBitmap);
                    if (idx >= 0)
                        renderedBitmaps[idx] = bitmap;
                    else
                        renderedBitmaps.Add(bitmap);
                    oldBitmap.Dispose();
                }
                else
                {
                    renderedBitmaps.Add(bitmap);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // Pages were reloaded.
        }
    }

    private void SwapBitmap(Bitmap bitmap, Image targetImage, int pageIndex)
    {
        // Performs the same synchronous swap as RenderPageIntoImageAsync for an already rendered
        // bitmap.
        var oldBitmap = targetImage.Source as Bitmap;
        targetImage.Source = bitmap;
        if (oldBitmap is not null)
        {
            var idx = renderedBitmaps.IndexOf(oldBitmap);
            if (idx >= 0)
                renderedBitmaps[idx] = bitmap;
            else
                renderedBitmaps.Add(bitmap);
            oldBitmap.Dispose();
            return;
        }

        renderedBitmaps.Add(bitmap);
    }

    private void SubscribeDocumentEvent()
    {
        if (loadedDocument is PdfDocumentAdapter adapter && adapter.FormHandler is { } handler)
        {
            handler.onControlFocused += OnDocumentUpdated;
        }
    }

    private void UnsubscribeDocumentEvent()
    {
        if (loadedDocument is PdfDocumentAdapter adapter && adapter.FormHandler is { } handler)
        {
            handler.onControlFocused -= OnDocumentUpdated;
        }
        IsFormFocused = false;
        focusedFormPage = null;
        focusedImage = null;
        activeAnnotationGroup = null;
        RemoveSelectionBorder();
    }

    protected override void OnGotFocus(FocusChangedEventArgs e)
    {
        base.OnGotFocus(e);
        // Only a Tab arrival on the viewer itself, outside form focus, starts form focus; Shift
        // selects the backward direction.
        if (ReferenceEquals(e.Source, this) && e.NavigationMethod == NavigationMethod.Tab && !IsFormFocused)
            TryEnterFormFocus((e.KeyModifiers & KeyModifiers.Shift) != 0);
    }

    /// <summary>
    /// Keys not listed map to 0.
    /// </summary>
    private static int MapKeyToCode(Key key) => key switch
    {
        Key.Back => 8,
        Key.Tab => 9,
        Key.Return => 13,
        Key.End => 35,
        Key.Home => 36,
        Key.Left => 37,
        Key.Up => 38,
        Key.Right => 39,
        Key.Down => 40,
        Key.Delete => 46,
        _ => 0
    };

    /// <summary>
    /// Shift, Control and Alt become bits 1, 2 and 4, so Shift+Alt yields 5; Meta sets no bit.
    /// </summary>
    private static int MapModifiersToFlags(KeyModifiers modifiers)
    {
        var flags = 0;
        const int shiftKey = 1 << 0;
        const int controlKey = 1 << 1;
        const int altKey = 1 << 2;

        if (modifiers.HasFlag(KeyModifiers.Shift)) flags |= shiftKey;
        if (modifiers.HasFlag(KeyModifiers.Control)) flags |= controlKey;
        if (modifiers.HasFlag(KeyModifiers.Alt)) flags |= altKey;

        return flags;
    }
}
