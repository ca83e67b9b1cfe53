/*
 * Modal dialog asking for a share passphrase, with an optional source name appended to its
 * caption. OK copies the password entry into Passphrase and responds Ok. Cancel sets Passphrase to
 * empty and responds Cancel.
 */
using System;
using Client.Views.Controls;
using Client.Windows;
using Gtk;

namespace Client.Views.Login
{
	public class PromptSharePasswordView : BaseModalDialog
	{
		[Builder.Object] readonly Label lblTitle;

		readonly PasswordEntry txtPassword;

		string sourceName;

		public PromptSharePasswordView() : this(Helpers.BuilderHelper.CreateBuilder())
		{
		}

		PromptSharePasswordView(Builder builder) : base(builder.GetRawOwnedObject("PromptSharePasswordView"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			var passwordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility"));
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butTogglePasswordVisibility") as Button);
		}

		public string Passphrase { get; private set; }

		public string SourceName
		{
			get
			{
				return sourceName;
			}
			set
			{
				sourceName = value;
				if (!string.IsNullOrEmpty(SourceName))
				{
					// Appends to the current caption rather than replacing it. For example,
					// caption "Password" set to "A" and then "B" gives "Password - A - B"; a null
					// or empty value leaves it unchanged.
					lblTitle.Text += " - " + SourceName;
				}
			}
		}

		void OnCancel(object sender, EventArgs args)
		{
			Passphrase = string.Empty;
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		void OnOk(object sender, EventArgs args)
		{
			Passphrase = txtPassword.Password;
			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
