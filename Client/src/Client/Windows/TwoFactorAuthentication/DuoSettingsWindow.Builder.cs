using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Enums;

namespace Client.Windows.TwoFactorAuthentication
{
	/// <summary>
	/// The dialog built from its builder: the key fields filled from the Duo data, the mode row and the username
	/// shown only when defaults are supported, the key rows only in custom mode.
	/// </summary>
	public partial class DuoSettingsWindow
	{
		private DuoSettingsWindow(DuoData data, bool supportDefault, Gtk.Builder builder) : base(false, builder.GetRawOwnedObject("DuoSettingsWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.duoData = data;
			this.supportDefault = supportDefault;

			this.txtIntegrationKey = new PasswordEntry(builder.GetRawOwnedObject("txtIntegrationKey")) { Password = data.IntegrationKey ?? string.Empty };
			this.txtSecretKey = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey")) { Password = data.SecretKey ?? string.Empty };
			this.txtApiHostname = new PasswordEntry(builder.GetRawOwnedObject("txtApiHostname")) { Password = data.ApiHostname ?? string.Empty };
			this.txtDuoUsername.Text = data.Username ?? string.Empty;

			// Custom is preselected when the data already holds keys of its own.
			var customKeys = !string.IsNullOrEmpty(data.IntegrationKey) || !string.IsNullOrEmpty(data.SecretKey) || !string.IsNullOrEmpty(data.ApiHostname);
			this.cbDuoGeneralSettings.PopulateLocalized(customKeys ? DuoTwoFactorSettingsMode.Custom : DuoTwoFactorSettingsMode.Default);
			this.cbDuoGeneralSettings.Changed += (sender, args) => this.SetVisibility();

			this.butValidate.Clicked += this.OnValidate;
			this.butCheck.Clicked += this.OnCheck;
			this.butCancel.Clicked += (sender, args) =>
			{
				this.Respond(Gtk.ResponseType.Cancel);
				this.Hide();
			};

			this.SetVisibility();
		}

		private void SetVisibility()
		{
			foreach (var widget in this.sgMode.Widgets)
			{
				widget.Visible = this.supportDefault;
			}

			this.SetUserNameVisibility(this.lblDuoUsername);
			this.SetUserNameVisibility(this.txtDuoUsername);

			foreach (var widget in this.sgDuoGeneralSettings.Widgets)
			{
				if (widget is Gtk.Label)
				{
					this.SetDefaultSettingVisibility(widget);
				}
				else
				{
					this.SetCustomSettingVisibility(widget);
				}
			}
		}
	}
}
