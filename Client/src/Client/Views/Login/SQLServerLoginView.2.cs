/*
 * Modal dialog that collects database credentials and also serves as an offline-security prompt.
 * The public constructor first stores its arguments in properties and then calls SetControlStates,
 * which copies them into the entries. SetControlStates must therefore run after those assignments.
 * Each entry can be edited only when its starting value is empty. OK copies the three entries back
 * and sets Cancel false; Cancel sets Cancel true.
 */
using System;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Client.Windows;

namespace Client.Views.Login
{
	public class SQLServerLoginView : BaseModalDialog
	{
		[Builder.Object] readonly Button butGoOffline;
		[Builder.Object] readonly Button butOk;
		[Builder.Object] readonly Gtk.Image imgLogo;
		[Builder.Object] readonly Gtk.Image imgShowPassword;
		[Builder.Object] readonly Label lblTitle;
		[Builder.Object] readonly Entry txtUsername;
		[Builder.Object] readonly Entry txtPassword;
		[Builder.Object] readonly Entry txtDatabase;

		bool showGoOffline;

		public SQLServerLoginView(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt, bool isUnlockMode, bool rememberCredentialsVisible) : this(Helpers.BuilderHelper.CreateBuilder())
		{
			// Receives the rememberCredentialsVisible argument.
			RememberCredentials = rememberCredentialsVisible;
			UserName = userName;
			UserNameEditable = userNameEditable;
			this.database = database;
			Domain = domain;
			this.integratedSecurity = integratedSecurity;
			IsOfflinePrompt = isOfflinePrompt;
			this.isUnlockMode = isUnlockMode;
			SetControlStates();
		}

		SQLServerLoginView(Builder builder) : base(builder.GetRawOwnedObject("SQLServerLoginView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);
		}

		bool CanChangeUser { get; set; }

		bool UserNameEditable { get; set; }

		bool integratedSecurity { get; set; }

		bool isUnlockMode { get; set; }

		bool IsOfflinePrompt { get; set; }

		public bool Cancel { get; private set; }

		public string Domain { get; private set; }

		public string database { get; private set; }

		public string Password { get; private set; }

		public bool RememberCredentials { get; private set; }

		public string UserName { get; private set; }

		void SetControlStates()
		{
			this.txtUsername.Text = this.UserName;
			this.txtDatabase.Text = this.database;
			// Password has not been assigned when this runs from the constructor, so the password
			// entry stays editable.
			this.txtPassword.Text = this.Password;
			// A supplied user name or database locks its entry, for example a database "Sales" is
			// shown but cannot be edited.
			this.txtUsername.Sensitive = string.IsNullOrEmpty(this.UserName);
			this.txtDatabase.Sensitive = string.IsNullOrEmpty(this.database);
			this.txtPassword.Sensitive = string.IsNullOrEmpty(this.Password);
			this.imgLogo.Pixbuf = this.IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceDPSLarge;
			this.lblTitle.Text = this.IsOfflinePrompt ? UIResources.gbOfflineSecurity : UIResources.lblLogin;

			// Sets the logo and caption again, so outside offline mode the SQL Server image and
			// database-login text are what shows.
			this.imgLogo.Pixbuf = this.IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceSQLServerLarge;
			this.lblTitle.Text = this.IsOfflinePrompt ? UIResources.gbOfflineSecurity : UIResources.gbDatabaseLogin;
			this.Title = this.IsOfflinePrompt ? UIResources.gbOfflineSecurity : UIResources.gbDatabaseLogin;
		}

		void OnCancel(object sender, EventArgs args)
		{
			this.Cancel = true;
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		void OnOk(object sender, EventArgs args)
		{
			this.UserName = this.txtUsername.Text;
			this.Password = this.txtPassword.Text;
			this.database = this.txtDatabase.Text;
			this.Cancel = false;
			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
