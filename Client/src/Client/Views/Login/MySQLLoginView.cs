/*
 * A modal login dialog for a MySQL data source, also used as an offline-security prompt. The
 * isOfflinePrompt flag chooses the logo, title and OK button label once, at construction.
 * Username, schema and password are read and written through properties that pass straight through
 * to the widgets. The password goes through a PasswordEntry wrapper rather than a plain entry.
 */
using System;

using Gtk;
using Gdk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;

namespace Client.Views.Login {
	public class MySQLLoginView : BaseModalDialog {
		[Builder.Object] private readonly Button butOk;
		[Builder.Object] private readonly Image imgLogo;
		[Builder.Object] private readonly Label lblTitle;
		[Builder.Object] private readonly Entry txtUsername;
		[Builder.Object] private readonly Entry txtSchema;

		private readonly PasswordEntry txtPassword;

		public MySQLLoginView(bool isOfflinePrompt) : this(isOfflinePrompt, BuilderHelper.CreateBuilder()) {
			
		}

		private MySQLLoginView(bool isOfflinePrompt, Builder builder) : base(builder.GetRawOwnedObject("MainWidget")) {
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			imgLogo.Pixbuf = isOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceMySQLLarge;
			lblTitle.Text = isOfflinePrompt ? UIResources.FrmOfflineSecurity_WizardTitle : UIResources.FrmMySQLLogin_WizardTitle;
			butOk.Label = isOfflinePrompt ? UIResources.butGoOffline : UIResources.butLogin;
			
			new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
			// PasswordEntry wraps the password widget and receives the visibility button, fetched
			// from the same builder.
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);
		}
		
		public string Password {
			get => txtPassword.Password;
			set => txtPassword.Password = value;
		}
		
		public string Schema {
			get => txtSchema.Text;
			set => txtSchema.Text = value;
		}
		
		public string Username {
			get => txtUsername.Text;
			set => txtUsername.Text = value;
		}

		/// <summary>
		/// Turning this off greys out the username field; Username can still set its text.
		/// </summary>
		public bool UsernameEditable {
			get => txtUsername.Sensitive;
			set => txtUsername.Sensitive = value;
		}
	}
}
