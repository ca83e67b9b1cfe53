/*
 * Modal dialog asking only for a username, with a caption and logo. OK copies the entry into
 * Username and responds Ok. Cancel responds Cancel and leaves Username unset.
 */
using System;
using Client.Windows;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.Login
{
	public class LoginUsernameView : BaseModalDialog
	{
		[Builder.Object] readonly Entry txtUsername;
		[Builder.Object] readonly Label lblTitle;
		[Builder.Object] readonly Gtk.Image imgLogo;

		public LoginUsernameView(string title, Daldevel.Drawing.Image icon) : this(title, icon, Helpers.BuilderHelper.CreateBuilder())
		{
		}

		LoginUsernameView(string title, Daldevel.Drawing.Image icon, Builder builder) : base(builder.GetRawOwnedObject("LoginUsernameView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			// Null title becomes an empty caption; null icon clears the logo image.
			this.lblTitle.Text = title ?? "";
			this.imgLogo.Pixbuf = icon != null ? icon.ToPixbuf() : null;
		}
		
		public string Username { get; private set; }

		void OnOk(object sender, EventArgs args)
		{
			this.Username = txtUsername.Text;
			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		void OnCancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}
	}
}
