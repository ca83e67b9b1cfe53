/*
 * Settings page for X11 forwarding on an SSH connection. LoadSettings fills the two combos and the
 * display and authority-file entries from connection.Terminal, and SaveInConnection writes the
 * combo values and entry texts back. The Current properties read the value column of each combo's
 * active row. OnEnableForwarding enables the option grid only when forwarding is set to True.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
	public class SshShellConnectionSettingsX11ForwardingView : BaseSshShellConnectionSettingsView
	{
		const int COMBOBOX_INDEX_VALUE = 1; //Index of the Value column of the ListStore of the combo box
		
		[Builder.Object] private readonly Grid grid;
		[Builder.Object] private readonly Entry txtXDisplayLocation;
		[Builder.Object] private readonly ComboBox cbProtocol;
		[Builder.Object] private readonly ComboBox cbEnableX11Forwarding;
		[Builder.Object] private readonly ListStore protocolStore;
		[Builder.Object] private readonly Entry txtXAuthorityFile;

		public SshShellConnectionSettingsX11ForwardingView (Connection connection, ConnectionEngine engine) : base(engine, connection) 
		{
			LoadSettings(connection);
		}
    

		/// <summary>
		/// Falls back to DefaultBoolean.Default when no row is active.
		/// </summary>
		private DefaultBoolean CurrentEnableX11Forwarding {
			get
			{
				return cbEnableX11Forwarding.GetActiveIter(out var iter)
					       ? (DefaultBoolean) cbEnableX11Forwarding.Model.GetValue(iter, COMBOBOX_INDEX_VALUE)
					       : DefaultBoolean.Default;
			}
		}

		/// <summary>
		/// Falls back to MIT_MAGIC_COOKIE when no row is active.
		/// </summary>
		private X11AuthenticationProtocol CurrentProtocol
		{
			get
			{
				return cbProtocol.GetActiveIter(out var iter) 
					       ? (X11AuthenticationProtocol) cbProtocol.Model.GetValue (iter, COMBOBOX_INDEX_VALUE)
					       : X11AuthenticationProtocol.MIT_MAGIC_COOKIE;
			}
		}


		public override bool SaveInConnection (Connection connection)
		{
			// When no protocol is selected, nothing is written and false is returned.
			if (cbProtocol.GetActiveIter (out var iter) == false)
			{
				return false;
			}

			// The separate UseX11Forwarding flag is cleared because LoadSettings already folded it
			// into the enable combo; after saving, EnableX11Forwarding alone holds the setting.
			connection.Terminal.UseX11Forwarding = false;
			connection.Terminal.X11Protocol = CurrentProtocol;

			var currentEnableState = CurrentEnableX11Forwarding;
			connection.Terminal.EnableX11Forwarding = currentEnableState;
			connection.Terminal.X11DisplayLocation = txtXDisplayLocation.Text;
			
			connection.Terminal.X11AuthorityFilePath = txtXAuthorityFile.Text;
			
			return true;
		}

		void LoadSettings (Connection connection)
		{
			DefaultBoolean enableX11 = connection.Terminal.EnableX11Forwarding;
			if (connection.Terminal.UseX11Forwarding)
			{
				//Using the 4.7 toggle of "UseX11Forwarding" should act the same as enabling the new combo box.
				enableX11 = DefaultBoolean.True;
			}
			
			cbProtocol.PopulateLocalized<X11AuthenticationProtocol> (
				(value) => value == connection.Terminal.X11Protocol,
				new[] {X11AuthenticationProtocol.UNKNOWN});

			//Localization function names are a bit confusing, but populate is the function that handles the Active index, which is what we want, and the Value and not the Label
			cbEnableX11Forwarding.PopulateLocalized<DefaultBoolean>((value) => value == enableX11);

			txtXDisplayLocation.Text = connection.Terminal.X11DisplayLocation;
			txtXAuthorityFile.Text = connection.Terminal.X11AuthorityFilePath;
		}

		void OnEnableForwarding (object sender, EventArgs args)
		{
			// Only True enables the grid; False and Default both disable it.
			grid.Sensitive = (CurrentEnableX11Forwarding == DefaultBoolean.True);
		}

		void OnBrowseAuthorityFile (object sender, EventArgs args)
		{
			UIManager.ShowOpenPanel (null, false, filenames =>
			{
				// A null or empty selection leaves the current path unchanged; otherwise the first
				// chosen file is used.
				if (ArrayUtils.IsNullOrEmpty(filenames))
				{
					return;
				}
				txtXAuthorityFile.Text = filenames[0];
			});
		}
	}
}
