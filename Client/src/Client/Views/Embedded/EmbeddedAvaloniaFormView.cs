/*
 * Wraps an Avalonia document view in the Gtk-based embedded form lifecycle and forwards
 * document-content creation and the Gtk fallback to the wrapped view. When the wrapped view is a
 * connection editor, the editor's close callback is set to close this form, so finishing the
 * dialog closes this form's tab. The callback is cleared again on disposal.
 */
using Avalonia.Controls;
using Business = Daldevel.RemoteDesktopManager.Business;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

/// <summary>
/// Presents an Avalonia editor through the conventional embedded-view lifecycle.
/// </summary>
public sealed class EmbeddedAvaloniaFormView : EmbeddedFormView, IEmbeddedAvaloniaDocumentView
{
    private readonly IEmbeddedAvaloniaDocumentView avaloniaView;

    public EmbeddedAvaloniaFormView(
        ConnectionEngine engine,
        Gtk.Widget form,
        Business.Connection connection,
        IEmbeddedAvaloniaDocumentView avaloniaView)
        : base(engine, form, connection)
    {
        this.avaloniaView = avaloniaView;
        if (avaloniaView is EmbeddedConnectionEditorAvaloniaView editorView)
        {
            // Completing the dialog closes this particular document tab.
            editorView.DocumentCloseRequested = () => EmbeddedViewManager.Close(this);
        }
    }

    public Control CreateDocumentContent() => avaloniaView.CreateDocumentContent();

    public void EnsureLegacyGtkContent() => avaloniaView.EnsureLegacyGtkContent();

    protected override void Dispose(bool disposing)
    {
        if (disposing && avaloniaView is EmbeddedConnectionEditorAvaloniaView editorView)
        {
            // Nulling the callback releases the editor's reference to this form. Afterwards, the
            // editor falls back to closing its enclosing TabPage.
            editorView.DocumentCloseRequested = null;
        }

        base.Dispose(disposing);
    }
}
