/*
 * Edits the proxy settings of an SSH shell connection through a GTK form whose widgets come from a
 * builder. The constructor wraps the password widgets, then LoadSettings fills every combo box and
 * field from connection.Terminal. SaveInConnection writes the same values back. The port is kept
 * in a private field instead of being read from a widget. The event handlers pick a linked proxy
 * tunnel, choose or generate a port, generate a password, and show or hide widgets by proxy mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
	public class SshShellConnectionSettingsProxyView : BaseSshShellConnectionSettingsView
	{
		/// <summary>
		/// Port 0 means any available port; while the port equals it, the port button keeps its
		/// default label instead of a number.
		/// </summary>
		private const int DEFAULT_PORT = 0;
		private const int COMBOBOX_INDEX_VALUE = 1;

		[Builder.Object] private readonly ComboBox cbProxyMode = null;
		[Builder.Object] private readonly ListStore proxyModeStore = null;
		[Builder.Object] private readonly ComboBox cbProxy = null;
		[Builder.Object] private readonly ListStore proxyStore = null;
		[Builder.Object] private readonly ComboBox cbProxyType = null;
		[Builder.Object] private readonly ListStore proxyTypeStore = null;
		[Builder.Object] private readonly SizeGroup sgLink = null;
		[Builder.Object] private readonly SizeGroup sgCustom = null;
		[Builder.Object] private readonly Entry txtHost = null;
		[Builder.Object] private readonly Button butPort = null;
		[Builder.Object] private readonly Entry txtUsername = null;
		[Builder.Object] private readonly Button butShowPassword = null;
		[Builder.Object] private readonly Button butPasswordGen = null;
		[Builder.Object] private readonly CheckButton ckbAlwaysAskPassword = null;
		[Builder.Object] private readonly ComboBox cbDNSName = null;
		[Builder.Object] private readonly ListStore dnsNameStore = null;

		// Custom widget
		private readonly PasswordEntry txtPassword = null;

		/// <summary>
		/// The selected port, kept here because butPort only displays it; both port handlers and
		/// SaveInConnection rely on this field.
		/// </summary>
		private int port;

		public SshShellConnectionSettingsProxyView(Connection connection, ConnectionEngine engine) : base(connection, engine)
		{
			new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(this.butShowPassword))! /* Note: The name has to match the one in the .ui file */);
			// PasswordEntry wraps the raw txtPassword widget and is paired with butShowPassword;
			// it must exist before LoadSettings, which assigns its Password.
			txtPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPassword)), butShowPassword) {TouchConnection = connection};

			LoadSettings(connection);
		}

		#region Properties

		private ProxyMode CurrentProxyMode => cbProxyMode.GetSelectedValue<ProxyMode>(-1);

		/// <summary>
		/// Yields the linked Connection's ID as text, or an empty string when no proxy row is
		/// active.
		/// </summary>
		private string CurrentSelectedProxy => cbProxy.GetSelectedValue<Connection>(-1)?.ID.ToString() ?? string.Empty;

		#endregion

		#region Overrides

		/// <summary>
		/// Always returns true; no field is validated before being written.
		/// </summary>
		public override bool SaveInConnection(Connection connection)
		{
			connection.Terminal.ProxyMode = cbProxyMode.GetSelectedValue<ProxyMode>(-1);
			connection.Terminal.LinkedProxyID = CurrentSelectedProxy;
			connection.Terminal.ProxyType = cbProxyType.GetSelectedValue<TelnetTerminalProxyType>(-1);
			connection.Terminal.ProxyHost = txtHost.Text;
			// Taken from the field, not from the button label.
			connection.Terminal.ProxyHostPort = port;
			connection.Terminal.ProxyUsername = txtUsername.Text;
			connection.Terminal.ProxyPassword = txtPassword.Password;
			connection.Terminal.ProxyPromptForPassword = ckbAlwaysAskPassword.Active;
			connection.Terminal.ProxyDnsLookupType = cbDNSName.GetSelectedValue<TelnetTerminalDnsLookupType>(-1);

			return true;
		}

		#endregion

		private void LoadSettings(Connection connection)
		{
			cbProxyMode.PopulateLocalized<ProxyMode>(value => value == connection.Terminal.ProxyMode);

			var proxies = new List<Connection>();
			// Only ProxyTunnel connections are offered, sorted ordinally by display text, so the
			// order is case-sensitive: "Zeta" sorts before "alpha".
			ConnectionManager.Connections.Where(value => value.ConnectionType == ConnectionType.ProxyTunnel).ForEach(credential => proxies.Add(credential));
			proxies.Sort((a, b) => string.Compare(a.ToString(), b.ToString(), StringComparison.Ordinal));
			proxies.ForEach(value =>
			{
				// Column 0 holds the label and column 1 the Connection, which OnProxyBrowse reads
				// back by index 1.
				var iter = proxyStore.AppendValues(value.ToString(), value);
				// If no ID matches the stored LinkedProxyID, no row is selected, and saving then
				// stores an empty ID.
				if (value.ID.ToString() == connection.Terminal.LinkedProxyID)
				{
					cbProxy.SetActiveIter(iter);
				}
			});

			// Only three proxy types are listed; a stored type outside them leaves nothing active,
			// so the first entry, None, is chosen.
			cbProxyType.PopulateLocalized(value => value == connection.Terminal.ProxyType, new[] {TelnetTerminalProxyType.None, TelnetTerminalProxyType.Socks5, TelnetTerminalProxyType.Local});
			if (cbProxyType.Active < 0)
			{
				cbProxyType.Active = 0;
			}

			txtHost.Text = connection.Terminal.ProxyHost;
			port = connection.Terminal.ProxyHostPort;
			// At 0 the button keeps the label it already has.
			if (port != DEFAULT_PORT)
			{
				butPort.Label = port.ToString();
			}

			txtUsername.Text = connection.Terminal.ProxyUsername;
			txtPassword.Password = connection.Terminal.ProxyPassword;
			ckbAlwaysAskPassword.Active = connection.Terminal.ProxyPromptForPassword;
			cbDNSName.PopulateLocalized<TelnetTerminalDnsLookupType>(value => value == connection.Terminal.ProxyDnsLookupType);
		}

		#region Event handlers

		private void OnProxyBrowse(object sender, EventArgs args)
		{
			var selectEntryWnd = new SelectEntryWindow(ConnectionContent.General) {HeaderTitle = UIResources.lblProxy};
			selectEntryWnd.LoadConnectionList(ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.ProxyTunnel).ToArray());
			try
			{
				// Any response other than OK, or OK without a selection, leaves the current proxy
				// choice unchanged.
				if (selectEntryWnd.Run() != (int)ResponseType.Ok ||
				    selectEntryWnd.SelectedConnection == null)
				{
					return;
				}

				var selectedConnection = selectEntryWnd.SelectedConnection;

				// Matches rows by ID and returns true on the first hit, which stops the walk over
				// the store.
				proxyStore.Foreach((model, path, iter) =>
				                   {
					                   if (!(model.GetValue(iter, 1) is Connection value) ||
					                       selectedConnection.ID != value.ID)
					                   {
						                   return false;
					                   }

					                   cbProxy.SetActiveIter(iter);
					                   return true;
				                   });
			}
			finally
			{
				// Runs on the early return too, so the window is disposed on every path.
				selectEntryWnd.Dispose();
			}
		}

		private void OnPortGenerator(object sender, EventArgs args)
		{
			var gnPort = UIManager.GeneratePort(port);
			// A result of -1 keeps the previous port; for example, port 8080 stays 8080.
			port = gnPort == -1 ? port : gnPort;
			// Port 0 restores the translated default label, looked up by the button's name.
			butPort.Label = port == 0 ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : port.ToString();
		}

		private void OnSelectPort(object sender, EventArgs args)
		{
			// 0: Any available port
			var window = new PortSelectionWindow(DEFAULT_PORT, port);
			var defaultlbl = LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture);

			var response = window.Run();
			switch (response)
			{
					// Apply stores the chosen port, Accept resets to the window's default port,
					// and any other response leaves both the port and the label untouched.
					case (int)ResponseType.Apply:
					port = window.Port;
					butPort.Label = port == DEFAULT_PORT ? defaultlbl : port.ToString();
					break;

					case (int)ResponseType.Accept:
					port = window.DefaultPort;
					butPort.Label = defaultlbl;
					break;
			}

			window.Dispose();
		}

		private void OnPasswordGenerator(object sender, EventArgs args)
		{
			var newPass = UIManager.ShowPasswordGenerator();
			// A null or empty result keeps the existing password.
			txtPassword.Password = !string.IsNullOrEmpty(newPass) ? newPass : txtPassword.Password;
		}

		private void OnAlwaysAskPasswordToggle(object sender, EventArgs args)
		{
			// When the password is asked for every time, the stored-password widgets are disabled,
			// but their value is still saved.
			txtPassword.Sensitive = butPasswordGen.Sensitive = butShowPassword.Sensitive = !ckbAlwaysAskPassword.Active;
		}

		private void UpdateCustomWidgetVisibility(Widget widget)
		{
			// Custom-mode widgets are visible only in Custom mode; the Link helper below does the
			// same for Link mode, so no widget is shown in both modes.
			widget.Visible = CurrentProxyMode == ProxyMode.Custom;
		}

		private void UpdateLinkedWidgetVisibility(Widget widget)
		{
			widget.Visible = CurrentProxyMode == ProxyMode.Link;
		}

		#endregion
	}
}
