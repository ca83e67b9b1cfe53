/*
 * A modal player for terminal recordings that embeds a TerminalPlaybackTRPView and loads a file
 * passed to LoadFile or picked in the open panel. The filename label is set before each load and
 * cleared if the load fails or the view disconnects. The view's control-state event disables Open
 * while playback has started.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows;

public class TerminalPlaybackTRPWindow : BaseModalDialog
{
	#pragma warning disable 649
	[UI] private readonly Label lblFilename;
	[UI] private readonly Button butOpen;
	[UI] private readonly Box boxContent;
	#pragma warning restore 649

	private readonly TerminalPlaybackTRPView terminalPlaybackView;

	public TerminalPlaybackTRPWindow() : this(BuilderHelper.CreateBuilder())
	{
	}

	private TerminalPlaybackTRPWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(TerminalPlaybackTRPWindow)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);
		
		terminalPlaybackView = new TerminalPlaybackTRPView();
		boxContent.Add(terminalPlaybackView);
		
		terminalPlaybackView.OnDisconnected += () =>
		{
			lblFilename.Text = string.Empty;
		};
		
		terminalPlaybackView.OnSetControlStates += () =>
		{
			// Open is unavailable during playback, so a new file cannot be loaded over one that is
			// playing.
			butOpen.Sensitive = !terminalPlaybackView.IsStarted;
		};
	}
	
	/// <summary>
	/// Loads a recording before the player is shown (ActionManager.ShowTrpPlayer with a file).
	/// </summary>
	public void LoadFile(string fileName)
	{
		// The assignment puts the name on the label and passes it to LoadFile; clearing the label
		// on failure means it names only a recording that actually loaded.
		if (!terminalPlaybackView.LoadFile(lblFilename.Text = fileName))
		{
			lblFilename.Text = string.Empty;
		}
	}

	private void OnOpen(object sender, EventArgs args)
	{
		UIService.ShowOpenPanel(FilterConsts.TRP_ASCIICAST_FILTER, false, filenames =>
		{
			// A cancelled or empty selection leaves the current recording and its label untouched;
			// only the first filename is used, since multiple selection is off.
			if (filenames == null || filenames.IsEmpty() || string.IsNullOrEmpty(filenames[0]))
			{
				return;
			}

			if (!terminalPlaybackView.LoadFile(lblFilename.Text = filenames[0]))
			{
				lblFilename.Text = string.Empty;
			}
		});
	}
}
