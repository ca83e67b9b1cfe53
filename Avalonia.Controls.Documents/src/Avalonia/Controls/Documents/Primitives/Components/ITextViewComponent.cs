/*
 * A component that attaches to an interactive text host, reports whether it is attached, and later
 * detaches.
 */
namespace Avalonia.Controls.Documents.Primitives.Components
{
    public interface ITextViewComponent
    {
        bool IsAttached { get; }

        void OnAttach(IInteractiveTextHost host);

        void OnDetach();
    }
}
