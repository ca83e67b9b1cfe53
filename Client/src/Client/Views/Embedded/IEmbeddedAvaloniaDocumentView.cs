/*
 * Lets a view build Avalonia document content and ensure its legacy GTK content exists.
 */
using Avalonia.Controls;

namespace Client.Views.Embedded
{
    public interface IEmbeddedAvaloniaDocumentView
    {
        Control CreateDocumentContent();

        void EnsureLegacyGtkContent();
    }
}
