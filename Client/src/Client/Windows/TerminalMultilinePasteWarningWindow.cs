/*
 * A modal dialog that shows the clipboard text before a multi-line paste. After the dialog, the
 * caller reads Clipboard, which is the text view's current buffer, and DisableThisWarning; the
 * Details button shows or hides the scrolled text.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;

namespace Client.Windows;

public class TerminalMultilinePasteWarningWindow : BaseModalDialog
{
	#pragma warning disable 649
	[Builder.Object] private readonly Button butDetails;
	[Builder.Object] private readonly TextView txtDetails;
	[Builder.Object] private readonly ScrolledWindow scrolledWindow;
	[Builder.Object] private readonly CheckButton chkDisableThisWarning;
	#pragma warning restore 649

	public TerminalMultilinePasteWarningWindow(string clipboard) : this(clipboard, BuilderHelper.CreateBuilder())
	{
	}

	private TerminalMultilinePasteWarningWindow(string clipboard, Builder builder) :
		base(builder.GetRawOwnedObject(nameof(TerminalMultilinePasteWarningWindow)))
	{
		// Autoconnect fills the Builder.Object fields, so it must run before txtDetails is used.
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		txtDetails.Buffer.Text = clipboard;
	}

	public bool DisableThisWarning => chkDisableThisWarning.Active;

	public string Clipboard => txtDetails.Buffer.Text;
	
	private void OnDetails(object sender, EventArgs args)
	{
		scrolledWindow.Visible = !scrolledWindow.Visible;
	}
}
