/*
 * Modal dialog that shows a connection's terminal font and bold-text setting, and on save writes
 * the edited values back into that same connection object before answering Ok.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Pango;

namespace Client.Windows
{
	public class TerminalFontSettingsWindow : BaseModalDialog
	{
		[UI]
		private readonly FontButton butFont = default;

		[UI]
		private readonly ComboBox cbBoldText = default;

		private readonly Connection connection;

		public TerminalFontSettingsWindow(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection)
          : base(engine, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TerminalFontSettingsWindow.cs")
        {
			this.connection = connection;

			LoadData();
		}

		private void LoadData()
		{
			FontDescription fontDescription = FontDescription.FromString(connection.Terminal.Font);
			// Pango sizes are in scaled units, so the point size is capped at 72 and multiplied by
			// PangoScale, e.g. 12 becomes 12 * 1024 = 12288.
			fontDescription.Size = (int)(Math.Min(connection.Terminal.FontSize, 72) * Pango.Scale.PangoScale);
			butFont.FontDesc = fontDescription;

			cbBoldText.PopulateLocalized(x => x == connection.Terminal.BoldText, [ TerminalBoldText.None ]);
		}

		private void OnSaveClicked(object sender, EventArgs args)
		{
			FontDescription fontDescription = butFont.FontDesc;
			connection.Terminal.Font = fontDescription.Family ?? string.Empty;
			// Reverses the load conversion; the int cast drops fractions, so 10.5 points (10752)
			// saves as 10, and the 72 cap applies again.
			connection.Terminal.FontSize = Math.Min((int)(fontDescription.Size / Pango.Scale.PangoScale), 72);
			connection.Terminal.BoldText = cbBoldText.GetSelectedValue<TerminalBoldText>(-1);

			Respond(ResponseType.Ok);
			Hide();
		}
	}
}
