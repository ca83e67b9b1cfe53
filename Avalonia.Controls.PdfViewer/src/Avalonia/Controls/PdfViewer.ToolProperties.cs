/*
 * Wraps the PdfViewer's styled properties for tool visibility, zoom, editing and saving options,
 * and combines them with the loaded document's permissions to produce capability flags. The loaded
 * document's permissions only count when RespectDocumentPermissions is on; otherwise the
 * permission checks impose no limit. The print and share services are resolved lazily. A locally
 * set property value wins; otherwise a platform default is created on first access and cached in a
 * field. PrintAsync offers each print request to PrintRequested handlers before the service, and
 * Print is a non-awaiting wrapper gated by CanPrint. IsDirty and CanEditAnnotations use
 * field-backed private setters that raise change notifications through SetAndRaise.
 */
using Avalonia;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls
{
    /// <summary>
    /// Templated control that displays PDF documents.
    /// </summary>
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Each Is...ToolVisible wrapper reads and writes a styled property, so the value can come
        /// from XAML, styles or bindings as well as code.
        /// </summary>
        public bool IsUnderlineToolVisible
        {
            get => GetValue(IsUnderlineToolVisibleProperty);
            set => SetValue(IsUnderlineToolVisibleProperty, value);
        }

        public bool IsSquigglyToolVisible
        {
            get => GetValue(IsSquigglyToolVisibleProperty);
            set => SetValue(IsSquigglyToolVisibleProperty, value);
        }

        public bool IsStrikethroughToolVisible
        {
            get => GetValue(IsStrikethroughToolVisibleProperty);
            set => SetValue(IsStrikethroughToolVisibleProperty, value);
        }

        public bool IsDrawToolVisible
        {
            get => GetValue(IsDrawToolVisibleProperty);
            set => SetValue(IsDrawToolVisibleProperty, value);
        }

        public bool IsTextToolVisible
        {
            get => GetValue(IsTextToolVisibleProperty);
            set => SetValue(IsTextToolVisibleProperty, value);
        }

        public bool IsShapeToolVisible
        {
            get => GetValue(IsShapeToolVisibleProperty);
            set => SetValue(IsShapeToolVisibleProperty, value);
        }

        public bool IsNoteToolVisible
        {
            get => GetValue(IsNoteToolVisibleProperty);
            set => SetValue(IsNoteToolVisibleProperty, value);
        }

        public bool IsLinkToolVisible
        {
            get => GetValue(IsLinkToolVisibleProperty);
            set => SetValue(IsLinkToolVisibleProperty, value);
        }

        public bool IsRedactToolVisible
        {
            get => GetValue(IsRedactToolVisibleProperty);
            set => SetValue(IsRedactToolVisibleProperty, value);
        }

        public object DocumentSource
        {
            get => GetValue(DocumentSourceProperty);
            set => SetValue(DocumentSourceProperty, value);
        }

        public PdfZoomMode ZoomMode
        {
            get => GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        public double MinZoom
        {
            get => GetValue(MinZoomProperty);
            set => SetValue(MinZoomProperty, value);
        }

        public double MaxZoom
        {
            get => GetValue(MaxZoomProperty);
            set => SetValue(MaxZoomProperty, value);
        }

        public double ZoomStep
        {
            get => GetValue(ZoomStepProperty);
            set => SetValue(ZoomStepProperty, value);
        }

        public bool IsReadOnly
        {
            get => GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool AllowTextSelection
        {
            get => GetValue(AllowTextSelectionProperty);
            set => SetValue(AllowTextSelectionProperty, value);
        }

        public bool AllowAnnotationEditing
        {
            get => GetValue(AllowAnnotationEditingProperty);
            set => SetValue(AllowAnnotationEditingProperty, value);
        }

        public bool AllowFormEditing
        {
            get => GetValue(AllowFormEditingProperty);
            set => SetValue(AllowFormEditingProperty, value);
        }

        public bool AllowDocumentSaving
        {
            get => GetValue(AllowDocumentSavingProperty);
            set => SetValue(AllowDocumentSavingProperty, value);
        }

        public bool EnableKeyboardShortcuts
        {
            get => GetValue(EnableKeyboardShortcutsProperty);
            set => SetValue(EnableKeyboardShortcutsProperty, value);
        }

        public bool IsArrowKeyNudgeEnabled
        {
            get => GetValue(IsArrowKeyNudgeEnabledProperty);
            set => SetValue(IsArrowKeyNudgeEnabledProperty, value);
        }

        public PdfShapeSubtypeMode ShapeSubtypeMode
        {
            get => GetValue(ShapeSubtypeModeProperty);
            set => SetValue(ShapeSubtypeModeProperty, value);
        }

        public bool RedactionRemovesHiddenInformation
        {
            get => GetValue(RedactionRemovesHiddenInformationProperty);
            set => SetValue(RedactionRemovesHiddenInformationProperty, value);
        }

        /// <summary>
        /// Both flags share one rule: true for every ShapeSubtypeMode except Strict.
        /// </summary>
        internal bool IsShapeSubtypeSelectable => ShapeSubtypeMode != PdfShapeSubtypeMode.Strict;
        internal bool IsShapeSubtypeVisible => ShapeSubtypeMode != PdfShapeSubtypeMode.Strict;

        /// <summary>
        /// Pushes the current mode into the loaded document only when it is a PdfDocumentAdapter;
        /// with no document or another document type, nothing changes.
        /// </summary>
        private void ApplyShapeSubtypeMode()
        {
            if (loadedDocument is PdfDocumentAdapter adapter)
                adapter.ShapeSubtypeMode = ShapeSubtypeMode;
        }

        public bool RespectDocumentPermissions
        {
            get => GetValue(RespectDocumentPermissionsProperty);
            set => SetValue(RespectDocumentPermissionsProperty, value);
        }

        private PdfPermissions? DocumentPermissions
        {
            get
            {
                // Returns null when permissions are not respected or no document is loaded.
                // Callers use ?. and ?? so that null means no restriction.
                if (RespectDocumentPermissions && loadedDocument is { } document)
                    return new PdfPermissions(document.Permissions);
                return null;
            }
        }

        /// <summary>
        /// A null DocumentPermissions gives null != false, which is true, so only an explicit
        /// CanCopyContent of false blocks copying. For example, with AllowTextSelection true and
        /// RespectDocumentPermissions false, copying is allowed.
        /// </summary>
        internal bool IsTextCopyAllowed => AllowTextSelection && DocumentPermissions?.CanCopyContent != false;

        public bool IsDirty
        {
            get => isDirtyState;
            private set => SetAndRaise(IsDirtyProperty, ref isDirtyState, value);
        }

        /// <summary>
        /// Calls made while no document is loaded are ignored, so IsDirty cannot become true
        /// without a document.
        /// </summary>
        internal void MarkDirty()
        {
            if (HasDocument)
                IsDirty = true;
        }

        /// <summary>
        /// The getter returns the isToolbarVisible field; change notifications for
        /// CanEditAnnotationsProperty are raised only through the private setter.
        /// </summary>
        public bool CanEditAnnotations
        {
            get => isToolbarVisible;
            private set => SetAndRaise(CanEditAnnotationsProperty, ref isToolbarVisible, value);
        }

        /// <summary>
        /// False when read-only, when form editing is off, or when running in a browser. If
        /// permissions apply, either fill-forms or annotate permission is enough. When
        /// DocumentPermissions is null, the `is not { }` test succeeds and no permission check is
        /// made.
        /// </summary>
        internal bool CanEditForms => !IsReadOnly && AllowFormEditing && !OperatingSystem.IsBrowser()
        && (DocumentPermissions is not { } permissions || permissions.CanFillForms || permissions.CanAnnotate);

        internal bool IsSavingAllowed => AllowDocumentSaving;
        /// <summary>
        /// Saving also needs Source to be a non-empty string, so a loaded document with an empty or
        /// null Source cannot be saved.
        /// </summary>
        internal bool CanSaveDocument => IsSavingAllowed && HasDocument && !string.IsNullOrEmpty(Source);

        /// <summary>
        /// Gets or sets the platform-specific printing service implementation.
        /// When not explicitly set, defaults to a service appropriate for the current platform.
        /// </summary>
        public IPrintService? PrintService
        {
            get
            {
                // A locally assigned value is returned as is and bypasses the platform default
                // entirely.
                if (IsSet(PrintServiceProperty))
                    return GetValue(PrintServiceProperty);
                // isPrintAvailable records that the factory has already run. The flag is set
                // whatever the factory returns, so CreatePrintService is called at most once per
                // viewer, and a null result stays cached.
                if (!isPrintAvailable)
                {
                    printService = PlatformServices.CreatePrintService();
                    isPrintAvailable = true;
                }
                return printService;
            }
            set => SetValue(PrintServiceProperty, value);
        }

        /// <summary>
        /// True when the viewer has a hosted document, printing is available and the document permits it.
        /// </summary>
        public bool CanPrint => HasDocument
            && (PrintRequested != null || (PrintService?.IsSupported ?? false))
            && (DocumentPermissions?.CanPrint ?? true);

        /// <summary>
        /// Print the currently hosted document. Raises <c>PrintRequested</c> first; when no handler
        /// handles it, the request goes to <see cref="PrintService"/>. Does nothing when no document
        /// is loaded and throws when printing is unsupported on the platform.
        /// </summary>
        /// <param name="options">Optional print options (title, page range, color mode).</param>
        /// <param name="cancellationToken">Propagates to the native print call.</param>
        /// <returns>A task that completes when the print dialog/request has been handed off.</returns>
        public async System.Threading.Tasks.Task PrintAsync(PrintOptions? options = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // The document is captured once so that the same instance is used for the event args,
            // the export delegate and the service call, even if loadedDocument changes during the
            // await.
            var document = loadedDocument;
            if (document == null)
                return;

            ExitFormFocusIfActive();

            // Only missing option values are filled in, and the caller's options object is
            // modified in place. Anchor falls back to the viewer itself when moreOptionsButton is
            // null.
            options ??= new PrintOptions();
            options.Title ??= GetDefaultTitle();
            options.Owner ??= TopLevel.GetTopLevel(this);
            options.Anchor ??= (Visual?)moreOptionsButton ?? this;

            // The export is passed as a delegate, so PDF bytes are produced only if a handler
            // invokes it with its own cancellation token.
            var args = new PdfPrintRequestedEventArgs(document, options,
                ct => PdfExportHelper.ExportPdfBytesAsync(document, ct));

            // Handlers run synchronously, and Handled is checked after all of them return. Any
            // handler setting it stops the fallback to the service.
            PrintRequested?.Invoke(this, args);
            if (args.Handled)
                return;

            var printService = PrintService;
            // A null service and a service reporting IsSupported false both lead to the same
            // exception.
            if (printService is not { IsSupported: true })
                throw new System.InvalidOperationException("Printing is not available on this platform. Handle PdfViewer.PrintRequested or assign PdfViewer.PrintService.");

            await printService.PrintAsync(document, options, cancellationToken);
        }

        /// <summary>
        /// Convenience entry point for binding/XAML invocation. Starts printing without awaiting it.
        /// </summary>
        public void Print()
        {
            // Unlike PrintAsync, this returns silently when printing is not possible, for example
            // when no document is loaded or the permissions deny printing.
            if (!CanPrint)
                return;
            // The task is handed to ObserveTask rather than awaited, so Print returns before the
            // print request is handed off.
            this.ObserveTask(PrintAsync());
        }

        /// <summary>
        /// Gets or sets the platform-specific share service implementation.
        /// When not explicitly set, defaults to a service appropriate for the current platform.
        /// </summary>
        public IShareService? ShareService
        {
            get
            {
                // The resolution follows the same pattern as PrintService: a local value wins,
                // otherwise a platform default is created once and cached.
                if (IsSet(ShareServiceProperty))
                    return GetValue(ShareServiceProperty);
                // isShareAvailable is set even when CreateShareService returns null, so the
                // factory is not retried on later accesses.
                if (!isShareAvailable)
                {
                    shareService = PlatformServices.CreateShareService();
                    isShareAvailable = true;
                }
                return shareService;
            }
            set => SetValue(ShareServiceProperty, value);
        }

        /// <summary>True when the viewer has a hosted document and sharing is available.</summary>
        public bool CanShare => HasDocument
            && ((ShareRequested != null) || (ShareService?.IsSupported == true));
    }
}
