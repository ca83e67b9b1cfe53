/*
 * Handles a click on an annotation tool toggle by resolving it to a kind and color, then either
 * applying that kind to the current selection or arming it as a tool after resetting the other
 * tools. Unchecking a toggle removes its kind from the active set. Every path that passes the
 * early checks ends by rebuilding the annotation panel.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        private async void OnToolClicked(object? sender, RoutedEventArgs e)
        {
            // Clicks that arrive while isSyncingToggles is set are ignored.
            if (isSyncingToggles)
                return;

            if (sender is not ToggleButton toggle)
                return;

            var (kind, color) = GetColorForToggle(toggle);
            // A toggle with no mapped kind yields the default value and does nothing.
            if (kind == default)
                return;

            if (toggle.IsChecked == true)
            {
                // With a selection, the kind is applied once and is not kept as an active tool.
                if (!selection.HasSelection)
                    ActiveAnnotationKinds.Add(kind);

                // Code28 also clears the annotation tools but leaves the note toggle alone, unlike
                // the other kinds.
                if (kind == OperationCode.Code28)
                {
                    ClearAnnotationTools();
                    ClearShapeSelectionAndNotify();
                    ResetTextToggle();
                    ClearColorPickerToggle();
                    UncheckTextSelect();
                    ResetDrawToggle();

                    if (selection.HasSelection)
                    {
                        // These four awaits run in this fixed order, each finishing before the
                        // selection annotation is added.
                        await CreateAnnotationAsync(OperationCode.Code9);
                        await CreateAnnotationAsync(OperationCode.Code10);
                        await CreateAnnotationAsync(OperationCode.Code12);
                        await CreateAnnotationAsync(OperationCode.Code11);

                        // A negative result means nothing was added, so the toggle is unchecked
                        // again and the selection is kept.
                        if (await AddSelectionAnnotationAsync(kind, color) < 0)
                            SetToggleChecked(kind, false);
                        else
                            ClearSelection();
                    }
                }
                else
                {
                    ClearShapeSelectionAndNotify();
                    ResetTextToggle();
                    ClearColorPickerToggle();
                    UncheckTextSelect();
                    ClearNoteToggle();
                    ResetDrawToggle();

                    if (selection.HasSelection)
                    {
                        if (await AddSelectionAnnotationAsync(kind, color) < 0)
                            SetToggleChecked(kind, false);
                        else
                            ClearSelection();
                    }
                    else
                    {
                        // Without a selection, the other annotation toggles are synchronized to
                        // this kind.
                        SyncAnnotationToggles(kind);
                    }
                }
            }
            else
            {
                ActiveAnnotationKinds.Remove(kind);

                // Unchecking while text is selected still calls CreateAnnotationAsync for the
                // kind.
                if (selection.HasSelection)
                    await CreateAnnotationAsync(kind);
            }

            RebuildAnnotationPanel();
        }
    }
}
