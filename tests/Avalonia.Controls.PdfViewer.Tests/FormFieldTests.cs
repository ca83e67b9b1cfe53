using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls.Pdf.Tests;

/// <summary>
/// The form-fill environment the viewer edits form fields through (its form focus, keys, undo and
/// the field snapshots its undo steps restore), over PDFium.
/// </summary>
public class FormFieldTests
{
    [Fact]
    public async Task Typing_into_a_field_is_seen_undone_and_restored_from_its_snapshot()
    {
        var adapter = (PdfiumAdapter)PdfAdapterFactory.CreateAdapter();
        using var document = (PdfDocumentAdapter)await adapter.LoadDocumentAsync((ReadOnlyMemory<byte>)TestPdf.CreateForm());
        var store = Assert.IsType<AnnotationStore>(document.FormHandler);
        using var page = (PdfiumPage)document.GetPage(0);
        var handle = page.PageHandle;
        var redrawn = 0;
        store.onControlFocused += _ => redrawn++;

        Assert.Equal(0, store.GetFieldIndexAt(handle, 150, 710));
        Assert.Equal(6, store.GetCursorKind(handle, 150, 710));
        Assert.Equal(-1, store.GetFieldIndexAt(handle, 400, 400));
        var empty = store.GetFieldSnapshot(handle, 0)!;
        Assert.Equal(("name", ""), (empty.FieldName, empty.Value));

        store.PointerDown(handle, 0, 150, 710);
        store.PointerUp(handle, 0, 150, 710);
        Assert.Equal(0, store.GetFocusedAnnotationIndex(handle));
        Assert.True(store.TryGetCurrentControlRect(out var pageIndex, out var rect));
        Assert.Equal((0, 100f, 300f), (pageIndex, rect.Left, rect.Right));
        foreach (var c in "Hi!")
            store.HandleChar(handle, c, 0);
        Assert.True(store.Undo(handle));
        store.SelectAllText(handle);
        Assert.Equal("Hi", store.GetText(handle));
        store.KillFocus();
        Assert.True(redrawn > 0);
        var typed = store.GetFieldSnapshot(handle, 0)!;
        Assert.Equal("Hi", typed.Value);
        Assert.False(typed.ValueEquals(empty));

        store.RestoreFieldSnapshot(handle, empty);
        Assert.True(store.GetFieldSnapshot(handle, 0)!.ValueEquals(empty));

        var unchecked_ = store.GetFieldSnapshot(handle, 1)!;
        store.PointerDown(handle, 0, 107, 657);
        store.PointerUp(handle, 0, 107, 657);
        Assert.True(store.GetFieldSnapshot(handle, 1)!.IsSelected);
        store.RestoreFieldSnapshot(handle, unchecked_);
        Assert.False(store.GetFieldSnapshot(handle, 1)!.IsSelected);
        Assert.Equal([0], store.FindFieldIndicesByName(handle, "name"));
    }
}
