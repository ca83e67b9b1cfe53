/*
 * Shows one connection's name, image, host and credentials, with buttons to copy each field, edit
 * the entry or open it. LoadConnectionInControls must run before any handler, since OnEdit and
 * OnOpen act on the Connection property it sets and the copy buttons read back the text it wrote
 * into the fields. The connection's engine is resolved on each load and decides which fields may
 * be copied; a field that may not be copied is left blank rather than filled. Editing and opening
 * raise AfterButton so the containing view can respond.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.DetailViews;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views
{
	public class QuickSearchDescriptionView : Box
	{
		/// <summary>
		/// Raised after an edit that returns true, and after every open request.
		/// </summary>
		public event EventHandler AfterButton;

		[UI] private readonly Label lblConnectionName = null;
		[UI] private readonly Image imgConnection = null;
		[UI] private readonly Entry txtHost = null;
		[UI] private readonly Entry txtUsername = null;
		[UI] private readonly Entry txtDomain = null;
		private readonly PasswordEntry txtPassword;

		[UI] private readonly Button butCopyHost = null;
		[UI] private readonly Button butCopyUsername = null;
		[UI] private readonly Button butCopyDomain = null;
		[UI] private readonly Button butCopyPassword = null;
		private readonly PasswordVisibilityButton butPasswordVisibility;
		[UI] private readonly Button butOpen = null;

		private readonly MetaStatisticsView metaStatisticsView;
		
		public Connection Connection { get; set; }
		private ConnectionEngine engine = null;

		public QuickSearchDescriptionView() : this(BuilderHelper.CreateBuilder()) { }

		private QuickSearchDescriptionView(Builder builder) : base(builder.GetRawOwnedObject("QuickSearchDescriptionView"))
		{
			builder.Autoconnect(this);
			this.Translate();
			// The visibility button is created first because the password entry takes it as a
			// constructor argument.
			butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility);

			// Added after the widgets from the builder layout, so it follows them in the box.
			this.Add(metaStatisticsView = new MetaStatisticsView());
		}

		public void LoadConnectionInControls(Connection connection)
		{
			// A null connection leaves the view showing whatever was loaded before.
			if (connection == null) return;

			Connection = connection;

			// The engine found here feeds every permission check below and is kept in the field.
			engine = EngineCurrencyManager.EngineOrDefault(connection);

			metaStatisticsView.LoadConnectionInControls(connection);
			
			var copyHostEnabled = ActionManager.CanCopyHostName(connection);
			var copyUsernameEnabled = ActionManager.CanCopyUserName(connection, engine);
			var copyDomainEnabled = ActionManager.CanCopyDomain(connection, engine);
			var copyPasswordEnabled = ActionManager.CanCopyPassword(connection, engine);

			butCopyHost.Sensitive = copyHostEnabled;
			butCopyUsername.Sensitive = copyUsernameEnabled;
			butCopyDomain.Sensitive = copyDomainEnabled;
			butCopyPassword.Sensitive = copyPasswordEnabled;
			butPasswordVisibility.Sensitive = ActionManager.CanViewPassword(connection, engine);

			// The host is shown only when it may be copied, and a null host becomes an empty
			// string.
			txtHost.Text = copyHostEnabled ? connection.Host ?? string.Empty : string.Empty;

			lblConnectionName.Text = connection.Name;
			imgConnection.Pixbuf = connection.GetLargeImage();

			var info = new global::RemoteDesktopManager.AddOn.CredentialInfo();
			try
			{
				// Credentials are resolved only when the host does not prompt for them; otherwise
				// info stays empty and the username, domain and password fields end up blank.
				if (!ConnectionTypeManager.GetHostHasPromptForCredentials(connection))
				{
					info = ConnectionManager.ExtractCredentials(connection, true, CredentialTypeManager.ToCredentialResolveMode(false), false, null, null);
				}
			}
			catch (UserCancelConnectionException)
			{
				// A cancelled credential prompt leaves the credentials empty, so the fields below
				// are cleared and nothing from the previous entry stays shown.
				info = new global::RemoteDesktopManager.AddOn.CredentialInfo();
			}

			// Each field is filled only when its copy button is enabled, so a value the user may
			// not copy is never put on screen.
			txtUsername.Text = copyUsernameEnabled ? info.UserName ?? string.Empty : string.Empty;
			txtDomain.Text = copyDomainEnabled ? info.Domain ?? string.Empty : string.Empty;
			txtPassword.Password = copyPasswordEnabled ? info.Password ?? string.Empty : string.Empty;

			// Macros and auto-fill entries get the execute icon with their own label; every other
			// type gets the connect icon and the open label.
			switch (connection.ConnectionType)
			{
				case ConnectionType.Macro:
					this.butOpen.Image = new Image(ImageResources.RibbonExecuteMacroSmall);
					this.butOpen.Label = UIResources.butExecute;
					break;
				case ConnectionType.AutoFillAddon:
					this.butOpen.Image = new Image(ImageResources.RibbonExecuteMacroSmall);
					this.butOpen.Label = UIResources.gbAutoFill;
					break;
				default:
					this.butOpen.Image = new Image(ImageResources.RibbonConnectSmall);
					this.butOpen.Label = UIResources.lblOpen;
					break;
			}

		}

		#region Handlers
		private void OnCopyDomain(object sender, EventArgs args)
		{
			// The notification appears only when the copy call reports success.
			if (ClipboardManager.Copy(txtDomain.Text))
			{
				TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, SvgNames.CopyDomain);
			}
		}

		private void OnCopyHost(object sender, EventArgs args)
		{
			if (ClipboardManager.Copy(txtHost.Text))
			{
				TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.HostWasCopiedInTheClipboard, SvgNames.CopyHost);
			}
		}

		private void OnCopyPassword(object sender, EventArgs args)
		{
			// Reads the entry's Password property, which LoadConnectionInControls set from the
			// resolved credentials.
			if (ClipboardManager.Copy(txtPassword.Password))
			{
				TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, SvgNames.CopyPassword);
			}
		}

		private void OnCopyUsername(object sender, EventArgs args)
		{
			if (ClipboardManager.Copy(txtUsername.Text))
			{
				TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, SvgNames.CopyUserName);
			}
		}

		private void OnEdit(object sender, EventArgs args)
		{
			// Refreshes the connection list and raises AfterButton only when the edit returns
			// true; a false result changes nothing.
			if (ActionManager.EditConnection(new VirtualConnectionSource(Connection)))
			{
				ActionManager.RefreshConnections();
				AfterButton?.Invoke(this, EventArgs.Empty);
			}
		}

		private void OnOpen(object sender, EventArgs args)
		{
			// Opens with the default OpenConnectionMode value and raises AfterButton whatever the
			// open call does.
			ActionManager.OpenConnection(Connection, new OpenConnectionParameter(default(OpenConnectionMode)));
			AfterButton?.Invoke(this, EventArgs.Empty);
		}
		#endregion
	}
}
