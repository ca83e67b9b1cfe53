/*
 * Modal dialog whose properties read and write the widgets directly. Callers set the caption,
 * image and fields before showing it and read the fields afterwards. The username, password and
 * domain setters turn null into an empty string. OnTextChange enables OK only when both username
 * and password are non-empty; the domain is never required.
 */
using System;
using Client.Views.Controls;
using Client.Windows;
using Gdk;
using Gtk;

namespace Client.Views.Login
{
	public class UserLoginView : BaseModalDialog
	{
		[Builder.Object] readonly Entry txtDomain;
		[Builder.Object] readonly Entry txtUsername;
		[Builder.Object] readonly Label lblDomain;
		[Builder.Object] readonly Label lblTitle;
		[Builder.Object] readonly Gtk.Image imgTitle;
		[Builder.Object] readonly Button butOk;

		readonly PasswordEntry txtPassword;

		public UserLoginView(string connectionName = null) : this(connectionName, Helpers.BuilderHelper.CreateBuilder())
		{
		}

		UserLoginView(string connectionName, Builder builder) : base(builder.GetRawOwnedObject("UserLoginView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			if (!string.IsNullOrEmpty(connectionName))
			{
				// A null or empty connection name leaves the builder's title as it is.
				this.Title += " - " + connectionName;
			}

			var passwordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility"));
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butTogglePasswordVisibility") as Button);
		}

		public string WindowTitle
		{
			get => lblTitle.Text;
			set => lblTitle.Text= value;
		}

		public Pixbuf Image
		{
			get => imgTitle.Pixbuf;
			set => imgTitle.Pixbuf = value;
		}

		public string Username
		{
			get => txtUsername.Text;
			set => txtUsername.Text = value ?? string.Empty;
		}

		public string Password
		{
			get => txtPassword.Password;
			set => txtPassword.Password = value ?? string.Empty;
		}

		public string Domain
		{
			get => txtDomain.Text;
			set => txtDomain.Text = value ?? string.Empty;
		}

		public bool IsDomainVisible
		{
			get => txtDomain.Visible;
			// The chained assignment shows or hides the label and the entry together; the getter
			// reads only the entry.
			set => txtDomain.Visible = lblDomain.Visible = value;
		}

		public void OnTextChange(object sender, EventArgs args)
		{
			this.butOk.Sensitive = !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
		}
	}
}
