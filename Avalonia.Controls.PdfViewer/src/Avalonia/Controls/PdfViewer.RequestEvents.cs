/*
 * Declares the viewer's host-facing events and text-annotation style properties, and drives three
 * modal overlays: go-to-page, custom zoom and password entry. Each overlay follows one pattern: a
 * Show method fills and selects its input, then posts focus to it through the dispatcher; Enter or
 * OK commits, while Escape, Cancel or a backdrop press dismisses. The page and zoom Hide methods
 * post focus back to the viewer. Error reporting re-posts itself onto the UI thread before
 * touching ErrorMessage or raising events, so loading code on other threads can call it. The
 * password path keeps pending document bytes in documentData until a submit consumes them or a
 * rejection clears them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// In this part, LoadError is raised when a password request is rejected, AnnotationError after
    /// an annotation failure has been logged and shown, and LinkClicked before the default link
    /// behaviour runs.
    /// </summary>
    public event EventHandler<PdfDocumentLoadedEventArgs>? DocumentLoaded;
    public event EventHandler<PdfLoadErrorEventArgs>? LoadError;
    public event EventHandler<PdfAnnotationErrorEventArgs>? AnnotationError;
    public event EventHandler<PdfLinkClickedEventArgs>? LinkClicked;
    public event EventHandler<PdfPrintRequestedEventArgs>? PrintRequested;
    public event EventHandler<PdfShareRequestedEventArgs>? ShareRequested;
    public event EventHandler<PdfOpenRequestedEventArgs>? OpenRequested;
    public event EventHandler<PdfSaveAsRequestedEventArgs>? SaveAsRequested;

    public event EventHandler<PdfAnnotationEventArgs>? AnnotationAdded;

    /// <summary>
    /// These are thin CLR wrappers over Avalonia properties, so values set here take part in
    /// binding and styling.
    /// </summary>
    public PdfAnnotationColor TextAnnotationTextColor
    {
        get => GetValue(TextAnnotationTextColorProperty);
        set => SetValue(TextAnnotationTextColorProperty, value);
    }

    public string TextAnnotationFont
    {
        get => GetValue(TextAnnotationFontProperty);
        set => SetValue(TextAnnotationFontProperty, value);
    }

    public float TextAnnotationFontSize
    {
        get => GetValue(TextAnnotationFontSizeProperty);
        set => SetValue(TextAnnotationFontSizeProperty, value);
    }

    public FontAttributes TextAnnotationFontAttributes
    {
        get => GetValue(TextAnnotationFontAttributesProperty);
        set => SetValue(TextAnnotationFontAttributesProperty, value);
    }

    public TextAnnotationAlignment TextAnnotationTextAlign
    {
        get => GetValue(TextAnnotationTextAlignProperty);
        set => SetValue(TextAnnotationTextAlignProperty, value);
    }

    /// <summary>Returns the document outline (table of contents).</summary>
    public IReadOnlyList<PdfBookmark> GetOutline()
        => loadedDocument?.GetOutline() ?? Array.Empty<PdfBookmark>();

    /// <summary>
    /// Assigns keyboard focus to the viewer after an embedding application has finished
    /// switching active content.
    /// </summary>
    /// <remarks>
    /// Use this only for explicit host handoff paths. The callback defers the focus request so
    /// the selected application page can settle before focus returns to the viewer.
    /// </remarks>
    public void FocusViewer()
    {
        // Focus is posted rather than applied at once, so it lands after the host has finished its
        // own switch.
        PostFocus();
    }

    private void PostFocus()
    {
        // Queued at Input priority, so the focus call runs later from the dispatcher queue and not
        // inside the current handler.
        Dispatcher.UIThread.Post(() =>
        {
            Focus();
        }, DispatcherPriority.Input);
    }

    private void OnDocumentLoadError(object? sender, PdfErrorEventArgs e)
    {
        SetErrorMessage(e.Message);
    }

    private void SetErrorMessage(string message)
    {
        // Load callbacks may arrive off the UI thread; the method re-posts itself so that
        // ErrorMessage, an Avalonia property, is set on the UI thread.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => SetErrorMessage(message));
            return;
        }

        ErrorMessage = message;
    }

    private void RaiseAnnotationError(PdfAnnotationOperation operation, string message, Exception? exception = null)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => RaiseAnnotationError(operation, message, exception));
            return;
        }

        // When no exception is passed, one is built from the message so the log always has an
        // exception, while the event args still carry the original null.
        PdfViewerLog.LogOperationFailure(this, $"Annotation operation '{operation}'", exception ?? new Exception(message));
        SetErrorMessage(message);
        AnnotationError?.Invoke(this, new PdfAnnotationErrorEventArgs(operation, message, exception));
    }

    protected override AutomationPeer OnCreateAutomationPeer()
        => new PdfViewerAutomationPeer(this);

    /// <summary>
    /// Example: with an empty metadata title and Source "docs/report.pdf", the title becomes
    /// "report.pdf" and the result is "report.pdf, page 3 of 10". When PageCount is zero or less,
    /// the bare title is returned.
    /// </summary>
    internal string GetDocumentDescription()
    {
        var document = loadedDocument;
        if (document is null)
        {
            return "PDF viewer, no document loaded";
        }

        var title = document.Metadata.Title;
        if (string.IsNullOrWhiteSpace(title) && !string.IsNullOrEmpty(Source))
        {
            title = Path.GetFileName(Source);
        }

        if (string.IsNullOrWhiteSpace(title))
        {
            title = "PDF document";
        }

        if (PageCount <= 0)
        {
            return title;
        }

        return $"{title}, page {CurrentPage} of {PageCount}";
    }

    protected virtual void OnLinkClicked(PdfLinkDestination destination)
    {
        var args = new PdfLinkClickedEventArgs(destination);
        // Handlers run first, and setting Handled suppresses the default behaviour below.
        LinkClicked?.Invoke(this, args);

        if (args.Handled)
            return;

        // Default behavior
        switch (destination)
        {
            // Page links navigate inside the viewer. URI links open only when IsSafeUri accepts
            // them, and the task's faults are observed rather than awaited. Any other destination
            // type is ignored.
            case PdfLinkDestination.PageDestination:
                NavigateTo(destination);
                break;
            case PdfLinkDestination.UriDestination uri:
                if (IsSafeUri(uri.Uri))
                    global::TaskExtensions.ObserveTaskFaults(OpenLinkAsync(uri.Uri), nameof(OnLinkClicked));
                break;
        }
    }

    // --- Go To Page overlay ---

    private void ShowPageNavigator()
    {
        // Without the template part, or with no pages, nothing is shown.
        if (anchorPanel is null || PageCount == 0) return;

        if (pageCountLabel is not null)
            pageCountLabel.Text = string.Format(Strings.EnterPageNumberFormat, PageCount);
        if (pageNumberBox is not null)
        {
            pageNumberBox.Text = CurrentPage.ToString();
            pageNumberBox.SelectAll();
        }

        anchorPanel.IsVisible = true;
        // The input is focused after the panel becomes visible, so the posted call finds it
        // focusable.
        Dispatcher.UIThread.Post(() =>
        {
            pageNumberBox?.Focus();
        }, DispatcherPriority.Input);
    }

    private void HidePageNavigator()
    {
        if (anchorPanel is not null)
            anchorPanel.IsVisible = false;
        PostFocus();
    }

    private void OnPageNavigatorCancelClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        HidePageNavigator();
    }

    private void OnPageNavigatorOkClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        CommitPageNumber();
    }

    private void OnPageNavigatorBackdropPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        HidePageNavigator();
    }

    private void OnPageNavigatorKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        if (e.Key == Avalonia.Input.Key.Enter)
        {
            CommitPageNumber();
            e.Handled = true;
        }
        else if (e.Key == Avalonia.Input.Key.Escape)
        {
            HidePageNavigator();
            e.Handled = true;
        }
    }

    private void CommitPageNumber()
    {
        if (pageNumberBox is null) return;
        // Both bounds are inclusive. With PageCount 10, "12" or "abc" fails, the overlay stays
        // open and the text is reselected.
        if (int.TryParse(pageNumberBox.Text, out var page) && page >= 1 && page <= PageCount)
        {
            CurrentPage = page;
            HidePageNavigator();
            return;
        }
        // Invalid entry — keep overlay open and re-select text so the user can retype
        pageNumberBox.SelectAll();
    }

    // --- Custom Zoom overlay ---

    private void ShowZoomDialog()
    {
        if (passwordOverlay is null) return;

        if (customZoomInput is not null)
        {
            // F0 shows the level as a whole percent, so a ZoomLevel of 1.25 becomes "125".
            customZoomInput.Text = $"{ZoomLevel * 100:F0}";
            customZoomInput.SelectAll();
        }

        passwordOverlay.IsVisible = true;
        Dispatcher.UIThread.Post(() =>
        {
            customZoomInput?.Focus();
        }, DispatcherPriority.Input);
    }

    private void HideZoomDialog()
    {
        if (passwordOverlay is not null)
            passwordOverlay.IsVisible = false;
        PostFocus();
    }

    private void OnZoomDialogCancelClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        HideZoomDialog();
    }

    private void OnZoomDialogOkClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        CommitCustomZoom();
    }

    private void OnZoomDialogBackdropPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        HideZoomDialog();
    }

    private void OnZoomDialogKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        if (e.Key == Avalonia.Input.Key.Enter)
        {
            CommitCustomZoom();
            e.Handled = true;
        }
        else if (e.Key == Avalonia.Input.Key.Escape)
        {
            HideZoomDialog();
            e.Handled = true;
        }
    }

    private void CommitCustomZoom()
    {
        if (customZoomInput is null) return;
        // A trailing percent sign is allowed. "125%" becomes "125", and the current culture
        // decides the decimal separator, so "1,5" parses in cultures that use a comma.
        var text = customZoomInput.Text?.Trim().TrimEnd('%') ?? "";
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var pct))
        {
            var minPct = MinZoom * 100.0;
            // Math.Max keeps the upper bound at or above the lower one, because Math.Clamp throws
            // when min exceeds max. With MinZoom 0.1 and MaxZoom 5 the range is 10 to 500, so 800
            // becomes 500 and ZoomLevel becomes 5.
            var maxPct = Math.Max(minPct, MaxZoom * 100.0);
            pct = Math.Clamp(pct, minPct, maxPct);
            // The mode field is set before ZoomLevel changes, so the new level is applied while
            // the mode is already Manual.
            zoomMode = PdfZoomMode.Manual;
            ZoomLevel = pct / 100.0;
            HideZoomDialog();
            return;
        }
        // Invalid entry — keep overlay open and re-select text so the user can retype
        customZoomInput.SelectAll();
    }

    // --- Password overlay ---

    private void ShowPasswordDialog(bool showError)
    {
        if (customZoomOverlay is null) return;

        // The field is cleared so an earlier attempt is not shown; showError reveals the label on
        // a retry.
        if (customZoomTextBox is not null)
            customZoomTextBox.Text = "";
        if (passwordErrorLabel is not null)
            passwordErrorLabel.IsVisible = showError;

        customZoomOverlay.IsVisible = true;
        Dispatcher.UIThread.Post(() =>
        {
            customZoomTextBox?.Focus();
        }, DispatcherPriority.Input);
    }

    private void HidePasswordDialog()
    {
        if (customZoomOverlay is not null)
            customZoomOverlay.IsVisible = false;
        // Dropping documentData means a dismissed prompt leaves no pending bytes for a later
        // submit.
        documentData = null;
    }

    private void OnPasswordDialogCloseClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        ClearError();
        PostFocus();
    }

    private void OnPasswordCancelClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        RejectPasswordRequest();
    }

    private void OnPasswordBackdropPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        RejectPasswordRequest();
    }

    private void OnPasswordOkClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        SubmitPassword();
    }

    private void OnPasswordKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        if (e.Key == Avalonia.Input.Key.Enter)
        {
            SubmitPassword();
            e.Handled = true;
        }
        else if (e.Key == Avalonia.Input.Key.Escape)
        {
            RejectPasswordRequest();
            e.Handled = true;
        }
    }

    private void SubmitPassword()
    {
        var pwd = customZoomTextBox?.Text;
        // Empty input is ignored, and the dialog stays open.
        if (string.IsNullOrEmpty(pwd)) return;
        Password = pwd;

        // Pending bytes are reloaded with the new Password. The field is cleared first, so the
        // bytes are used once.
        if (documentData is { } bytes)
        {
            documentData = null;
            customZoomOverlay!.IsVisible = false;
            global::TaskExtensions.ObserveTaskFaults(LoadDocumentWithDataAsync(bytes), nameof(SubmitPassword));
            return;
        }

        // Without pending bytes, the document is reopened from its Source path using the new
        // Password.
        if (!string.IsNullOrEmpty(Source))
        {
            customZoomOverlay!.IsVisible = false;
            global::TaskExtensions.ObserveTaskFaults(StartLoadFromPath(Source!), nameof(SubmitPassword));
            return;
        }

        // With neither bytes nor a path there is nothing to retry, so the dialog simply closes.
        HidePasswordDialog();
    }

    private Task LoadDocumentWithDataAsync(ReadOnlyMemory<byte> pdfBytes)
    {
        if (pdfAdapter is null)
        {
            SetErrorMessage("PDF adapter not initialized.");
            return Task.CompletedTask;
        }

        // Locals are captured so the lambda uses the adapter present at this call even if the
        // field changes later.
        var pdfBytesCopy = pdfBytes;
        var adapter = pdfAdapter;
        return OpenDocumentAsync(
            ct => adapter.LoadDocumentAsync(pdfBytesCopy, Password, ct),
            pdfBytesCopy);
    }

    /// <summary>
    /// Rejection hides the dialog, which also drops pending bytes, shows the message, raises
    /// LoadError with no exception, and returns focus to the viewer.
    /// </summary>
    private void RejectPasswordRequest()
    {
        HidePasswordDialog();
        SetErrorMessage("A password is required to open this document.");
        LoadError?.Invoke(this, new PdfLoadErrorEventArgs("A password is required to open this document.", null));
        PostFocus();
    }
}
