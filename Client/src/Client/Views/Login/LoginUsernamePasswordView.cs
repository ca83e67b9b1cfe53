/*
 * Modal dialog that collects a username and password, pre-filled from constructor arguments, with
 * an optional title and logo. On OK the entries are copied into Username and Password and the
 * dialog responds Ok. Cancel sets both to empty and responds Cancel. With validate on, a field is
 * required only if it arrived pre-filled.
 */
using System;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Login
{
	public class LoginUsernamePasswordView : BaseModalDialog
	{
		[Builder.Object] readonly Label lblTitle;
		[Builder.Object] readonly Gtk.Image imgLogo;
		[Builder.Object] readonly Entry txtUsername;
		
		readonly PasswordEntry txtPassword;
		bool validate;
		/// <summary>
		/// Records at construction whether a non-empty username was supplied; later edits do not
		/// change it.
		/// </summary>
		bool hasUsername;
		/// <summary>
		/// Records at construction whether a non-empty password was supplied; later edits do not
		/// change it.
		/// </summary>
		bool hasPassword;

		public LoginUsernamePasswordView(string username, string password, string title, Daldevel.Drawing.Image icon, bool hideClearButton, bool validate) : this(username, password, title, icon, hideClearButton, validate, Helpers.BuilderHelper.CreateBuilder())
		{
		}

		LoginUsernamePasswordView(string username, string password, string title, Daldevel.Drawing.Image icon, bool hideClearButton, bool validate, Builder builder) : base(builder.GetRawOwnedObject("LoginUsernamePasswordView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			this.validate = validate;
			var passwordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility"));
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butTogglePasswordVisibility") as Button);
			hasUsername = !string.IsNullOrEmpty(username);
			hasPassword = !string.IsNullOrEmpty(password);
			
			if (hasUsername)
			{
				this.txtUsername.Text = username;
			}
			
			if (hasPassword)
			{
				this.txtPassword.Password = password;
			}

			// A null or empty title keeps the label text from the builder definition.
			if (!string.IsNullOrEmpty(title))
			{
				lblTitle.Text = title;
			}
			
			if (icon != null)
			{
				imgLogo.Pixbuf = icon.ToPixbuf();
			}
		}

		public string Password { get; private set; }

		public string Username { get; private set; }

		void OnCancel(object sender, EventArgs args)
		{
			Password = string.Empty;
			Username = string.Empty;
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		void OnOk(object sender, EventArgs args)
		{
			if (validate)
			{
				// For example, built with username "admin" and an empty password: clearing the
				// username shows a message and keeps the dialog open, but an empty password is
				// accepted.
				if (hasUsername && (string.IsNullOrEmpty(this.txtUsername.Text)))
				{
					UIManager.ShowMessage(MsgResources.TheUserNameIsRequired);
					return;
				}

				if (hasPassword && string.IsNullOrEmpty(this.txtPassword.Password))
				{
					UIManager.ShowMessage(MsgResources.ThePasswordIsRequired);
					return;
				}
			}

			// Copied only here, so Username and Password stay null until OK or Cancel is pressed.
			this.Password = txtPassword.Password;
			this.Username = this.txtUsername.Text;
			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
