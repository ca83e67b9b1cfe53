/*
 * Modal dialog hosting a terminal playback view, with an open button for picking a recording file.
 * The view's events keep the dialog in sync: a disconnect clears the shown file name, and the open
 * button is disabled while playback is started.
 */
#nullable enable
using Client.Helpers;
using Client.Utils;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.UI.Controls;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows;

public class TerminalPlaybackTRPWindow : BaseModalDialog
{
    [UI] private readonly Label lblFilename = null!;
    [UI] private readonly Button butOpen = null!;
    [UI] private readonly Box boxContent = null!;

    private readonly TerminalPlaybackTRPView terminalPlaybackView;

    public TerminalPlaybackTRPWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    private TerminalPlaybackTRPWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(TerminalPlaybackTRPWindow)))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.terminalPlaybackView = new TerminalPlaybackTRPView();
        this.boxContent.Add(this.terminalPlaybackView);
        // Both handlers are attached after the view is added to the content box; they only touch
        // this dialog's own label and button.
        this.terminalPlaybackView.OnDisconnected += () => this.lblFilename.Text = string.Empty;
        this.terminalPlaybackView.OnSetControlStates += () => this.butOpen.Sensitive = !this.terminalPlaybackView.IsStarted;
    }

    void OnOpen(object sender, System.EventArgs args)
    {
        // Single-file selection; a null, empty or blank first name returns without touching the
        // label or the view.
        UIService.ShowOpenPanel(FilterConsts.TRP_ASCIICAST_FILTER, false, filenames =>
        {
            if (filenames == null || filenames.IsEmpty() || string.IsNullOrEmpty(filenames[0]))
            {
                return;
            }

            // The label is set to the chosen path before loading, and cleared again if LoadFile
            // reports failure, so it names only a loaded file.
            if (!this.terminalPlaybackView.LoadFile(this.lblFilename.Text = filenames[0]))
            {
                this.lblFilename.Text = string.Empty;
            }
        });
    }
}
