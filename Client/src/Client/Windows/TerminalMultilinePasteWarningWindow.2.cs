/*
 * Modal dialog that warns before a multi-line paste and shows the clipboard text in a text view
 * that the details button shows and hides. The caller reads back the text and whether the user
 * ticked the box to stop future warnings.
 */
#nullable enable
using Client.Helpers;
using Daldevel.UI.Controls;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows;

public class TerminalMultilinePasteWarningWindow : BaseModalDialog
{
    [UI] private readonly Button butDetails = null!;
    [UI] private readonly TextView txtDetails = null!;
    [UI] private readonly ScrolledWindow scrolledWindow = null!;
    [UI] private readonly CheckButton chkDisableThisWarning = null!;

    public TerminalMultilinePasteWarningWindow(string clipboard) : this(clipboard, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The builder is created by the public constructor and used here to load the dialog's widget,
    /// wire handlers and translate labels before the text is set.
    /// </summary>
    private TerminalMultilinePasteWarningWindow(string clipboard, Builder builder) : base(
        builder.GetRawOwnedObject(nameof(TerminalMultilinePasteWarningWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.txtDetails.Buffer.Text = clipboard;
    }

    public bool DisableThisWarning
    {
        get { return this.chkDisableThisWarning.Active; }
    }

    /// <summary>
    /// Returns the current buffer text rather than the constructor argument, so anything changed in
    /// the text view is what comes back.
    /// </summary>
    public string Clipboard
    {
        get { return this.txtDetails.Buffer.Text; }
    }
    void OnDetails(object sender, System.EventArgs args)
    {
        this.scrolledWindow.Visible = !this.scrolledWindow.Visible;
    }
}
