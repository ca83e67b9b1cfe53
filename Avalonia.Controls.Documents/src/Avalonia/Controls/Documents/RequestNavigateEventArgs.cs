/*
 * Carries the target Uri of a navigation request raised as RichHyperlink.RequestNavigateEvent; a
 * null Uri is rejected at construction.
 */
using Avalonia.Interactivity;

namespace Avalonia.Controls.Documents;

public class RequestNavigateEventArgs : RoutedEventArgs
{
    public RequestNavigateEventArgs(Uri uri) : base(RichHyperlink.RequestNavigateEvent)
    {
        Uri = uri ?? throw new ArgumentNullException(nameof(uri));
    }

    public Uri Uri { get; }
}
