/*
 * Reports the viewer to accessibility clients as a Document control. When no name is set or it is
 * only whitespace, it uses the viewer's document description as the accessible name.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls;

internal sealed class PdfViewerAutomationPeer(PdfViewer owner) : ControlAutomationPeer(owner)
{
    private PdfViewer Viewer
    {
        get => (PdfViewer)Owner;
    }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Document;

    protected override string? GetNameCore()
    {
        var name = base.GetNameCore();
        if (string.IsNullOrWhiteSpace(name))
            return Viewer.GetDocumentDescription();

        return name;
    }
}
