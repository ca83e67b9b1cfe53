/*
 * Reacts to changes in the viewer's styled properties and exposes the search and selection state
 * that bindings read. Static class handlers send each property change to an instance method. Those
 * methods load or close documents, apply zoom modes, re-coerce zoom, and reset annotation tools or
 * text selection when permissions tighten. The isFileDialogOpen field stops ApplyZoomMode from
 * running while SyncZoomModeValue writes ZoomMode back. The search helpers copy pageCache's match
 * count and current index into bindable properties before SearchCompleted is raised.
 */
using System;
using System.IO;
using Avalonia;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        #region Class handlers

        /// <summary>
        /// AddClassHandler attaches at the class level, so each handler runs for every PdfViewer
        /// instance. The lambda's first argument is the viewer whose property changed. The change
        /// arguments are ignored because each method reads the current property values itself.
        /// </summary>
        private static void RegisterClassHandlers()
        {
            DocumentSourceProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ApplyDocumentSource());
            ZoomModeProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ApplyZoomMode());
            MinZoomProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.CoerceZoomLevel());
            MaxZoomProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.CoerceZoomLevel());
            IsReadOnlyProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateAnnotationPermissions());
            AllowAnnotationEditingProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateAnnotationPermissions());
            AllowFormEditingProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateAnnotationPermissions());
            AllowDocumentSavingProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateAnnotationPermissions());
            // A permissions change can revoke copying as well as editing, so both the annotation
            // state and the text selection are re-evaluated here.
            RespectDocumentPermissionsProperty.Changed.AddClassHandler<PdfViewer>((x, _) =>
            {
                x.UpdateAnnotationPermissions();
                x.ClearSelectionIfNotPreserved();
            });
            ShapeSubtypeModeProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ApplyShapeSubtypeMode());
            StampLabelsProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.RebuildStampControls());
            StampColorProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.RebuildStampControls());
            StampStyleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.RebuildStampControls());
            IncludeStampDateProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.RebuildStampControls());
            StampDateFormatProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.RebuildStampControls());
            AllowTextSelectionProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ClearSelectionIfNotPreserved());
        }

        /// <summary>
        /// Reads DocumentSource and picks a loader by its runtime type. Path-like values are
        /// forwarded to SourceProperty rather than loaded here.
        /// </summary>
        private void ApplyDocumentSource()
        {
            var source = DocumentSource;
            switch (source)
            {
                case null:
                    // A null source closes the document only if one is loaded, so clearing an
                    // empty viewer does nothing.
                    if (loadedDocument != null)
                        CloseDocument();
                    break;
                // A whitespace-only string does not match this case or any later one. For example,
                // "  " falls to the default branch and reports type 'String'.
                case string path when !string.IsNullOrWhiteSpace(path):
                    SetCurrentValue(SourceProperty, path);
                    break;
                case Uri uri when uri.IsFile:
                    SetCurrentValue(SourceProperty, uri.LocalPath);
                    break;
                case Uri uri:
                    SetErrorMessage($"Remote URIs are not supported by DocumentSource. Load the document as a Stream instead.");
                    break;
                case Stream stream:
                    // The load runs without being awaited. Any fault is handed to
                    // ObserveTaskFaults under the given label, so it is not left unobserved. The
                    // current Password is passed along.
                    global::TaskExtensions.ObserveTaskFaults(LoadDocumentAsync(stream, Password), "OnDocumentSourceChanged");
                    break;
                case byte[] bytes:
                    global::TaskExtensions.ObserveTaskFaults(LoadDocumentAsync((ReadOnlyMemory<byte>)bytes, Password), "OnDocumentSourceChanged");
                    break;
                default:
                    SetErrorMessage($"Unsupported DocumentSource type '{source.GetType().Name}'. Use a string path, file Uri, Stream, or byte[].");
                    break;
            }
        }

        /// <summary>
        /// When isFileDialogOpen is set, the change came from SyncZoomModeValue. Returning early
        /// keeps a value written back from running a fit operation again.
        /// </summary>
        private void ApplyZoomMode()
        {
            if (isFileDialogOpen) return;
            switch (ZoomMode)
            {
                case PdfZoomMode.FitWidth:
                    FitWidth();
                    break;
                case PdfZoomMode.FitPage:
                    FitPage();
                    break;
                case PdfZoomMode.FitHeight:
                    FitHeight();
                    break;
                case PdfZoomMode.ActualSize:
                    ResetZoom();
                    break;
                case PdfZoomMode.Manual:
                    // Manual mode only records the mode and refreshes the label. The current zoom
                    // level is kept.
                    zoomMode = PdfZoomMode.Manual;
                    UpdateZoomLabel();
                    break;
            }
        }

        /// <summary>
        /// Writes the internal zoomMode back into ZoomModeProperty. Setting isFileDialogOpen around
        /// the write makes the triggered ApplyZoomMode return at once. The finally block clears the
        /// flag even if the write throws.
        /// </summary>
        private void SyncZoomModeValue()
        {
            isFileDialogOpen = true;
            try
            {
                SetCurrentValue(ZoomModeProperty, zoomMode);
            }
            finally
            {
                isFileDialogOpen = false;
            }
        }

        private void CoerceZoomLevel()
        {
            // Re-runs the coercion registered for ZoomLevelProperty, so the current level is
            // checked against the new MinZoom or MaxZoom.
            CoerceValue(ZoomLevelProperty);
            DisposeHandlers();
        }

        private void UpdateAnnotationPermissions()
        {
            UpdatePseudoClasses();

            // Editing needs all three conditions. With IsReadOnly false, AllowAnnotationEditing
            // true and DocumentPermissions null, the result is true. If DocumentPermissions has
            // CanAnnotate false, the result is false.
            var newCanEdit = !IsReadOnly && AllowAnnotationEditing && (DocumentPermissions is null || DocumentPermissions.Value.CanAnnotate);
            CanEditAnnotations = newCanEdit;

            // When editing is lost, the active mode, shape type, tool state and any selected
            // annotation are reset. Each property is set only if it differs from None, which
            // avoids redundant change notifications.
            if (!CanEditAnnotations)
            {
                if (AnnotationMode != AnnotationMode.None)
                    SetCurrentValue(AnnotationModeProperty, AnnotationMode.None);
                if (SelectedShapeType != ShapeType.None)
                    SetCurrentValue(SelectedShapeTypeProperty, ShapeType.None);
                ResetAllAnnotationTools();
                if (HasSelectedAnnotation)
                    ResetAnnotationState();
            }

            DisposeHandlers();
        }

        private void ClearSelectionIfNotPreserved()
        {
            // The text selection is cleared only when copying is not allowed. Otherwise it is
            // kept.
            if (!IsTextCopyAllowed) ClearSelection();
            DisposeHandlers();
        }

        #endregion

        #region INotifyPropertyChanged — computed surface

        /// <summary>Gets whether any text is currently selected.</summary>
        public bool HasSelection
        {
            // SetAndRaise updates the backing field and raises a property change only when the
            // value actually differs.
            get => isSavePending;
            private set => SetAndRaise(HasSelectionProperty, ref isSavePending, value);
        }

        /// <summary>Gets the total number of matches of the current search, 0 when there are no matches.</summary>
        public int SearchResultCount
        {
            get => selectedSearchIndex;
            private set => SetAndRaise(SearchResultCountProperty, ref selectedSearchIndex, value);
        }

        /// <summary>Gets the 0-based index of the currently highlighted match, or -1 when there are no matches.</summary>
        public int CurrentSearchResultIndex
        {
            get => currentAnnotationIndex;
            private set => SetAndRaise(CurrentSearchResultIndexProperty, ref currentAnnotationIndex, value);
        }

        /// <summary>Gets the document metadata, or null when no document is loaded.</summary>
        public PdfMetadata? Metadata => loadedDocument?.Metadata;

        /// <summary>Gets a typed view of the document's permission flags, or null when no document is loaded.</summary>
        public PdfPermissions? Permissions => loadedDocument is { } doc ? new PdfPermissions(doc.Permissions) : null;

        #endregion

        #region Search / find-in-document

        /// <summary>
        /// Fires when a search completes. Args carry the query string and total match count; the viewer also
        /// publishes the same information through the <see cref="SearchResultCount"/> and
        /// <see cref="CurrentSearchResultIndex"/> properties for binding consumers.
        /// </summary>
        public event EventHandler<PdfSearchCompletedEventArgs>? SearchCompleted;

        /// <summary>Advances to the next search match in the current document. A no-op when there are no matches.</summary>
        public void FindNext()
        {
            // The check on pageCache.Count makes this a no-op when there are no results.
            if (pageCache.Count > 0)
                GoToNextResult();
        }

        /// <summary>Steps back to the previous search match in the current document. A no-op when there are no matches.</summary>
        public void FindPrevious()
        {
            if (pageCache.Count > 0)
                GoToPreviousResult();
        }

        private void UpdateSearchState()
        {
            SearchResultCount = pageCache.Count;
            // With zero matches the index is -1, not 0. So a count of 0 always pairs with an index
            // of -1.
            CurrentSearchResultIndex = pageCache.Count > 0 ? pageCache.CurrentIndex : -1;
        }

        private void RaiseSearchCompleted(string query, int matchCount)
        {
            // The properties are updated before the event fires, so handlers that read
            // SearchResultCount or CurrentSearchResultIndex see the new values.
            UpdateSearchState();
            SearchCompleted?.Invoke(this, new PdfSearchCompletedEventArgs(query, matchCount));
        }

        #endregion
    }
}
