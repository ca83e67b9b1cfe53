/*
 * Edits the Duo integration key, secret key, API hostname and, when supportDefault is set, a
 * username. ValidateData checks the required fields, loads either the typed keys or the data
 * source's default keys into DuoManager, and runs a Check request. OnValidate copies the entries
 * into the public properties and answers Accept. OnCheck only reports success. The Set*Visibility
 * helpers show or hide widgets according to supportDefault and the selected mode.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Views.Controls;

namespace Client.Windows.TwoFactorAuthentication
{
	public partial class DuoSettingsWindow : TwoFactorWindow
	{


#pragma warning disable 649
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblDuoUsername;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtDuoUsername;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butCancel;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butValidate;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butCheck;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.SizeGroup sgDuoGeneralSettings;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.SizeGroup sgMode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.ComboBox cbDuoGeneralSettings;
#pragma warning restore 649
		/// <summary>
		/// These password entries hold the key values that OnValidate copies into the matching
		/// public properties.
		/// </summary>
		private readonly PasswordEntry txtIntegrationKey;
		private readonly PasswordEntry txtSecretKey;
		private readonly PasswordEntry txtApiHostname;
		private readonly bool supportDefault;
		private readonly DuoData duoData;

		public DuoSettingsWindow(DuoData data, bool supportDefault = false) : this(data, supportDefault, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/DuoSettingsWindow.cs"))
		{
		}

		public string DuoIntegrationKey { get; set; }

		public string DuoSecretKey { get; set; }

		public string DuoApiHostname { get; set; }

		public string DuoUsername { get; set; }

		public bool ForcePublicIPValidation { get; set; }

		/// <summary>
		/// Without supportDefault the mode is always Custom, so all three key fields are required.
		/// With supportDefault it is whatever value cbDuoGeneralSettings currently holds.
		/// </summary>
		private DuoTwoFactorSettingsMode GeneralSettingsMode
		{
			get
			{
				return supportDefault ? WidgetUtils.GetSelectedValue<DuoTwoFactorSettingsMode>(cbDuoGeneralSettings, -1) : DuoTwoFactorSettingsMode.Custom;
			}
		}

		/// <summary>
		/// The properties are written only after ValidateData passes, including its Check request,
		/// so a failed check leaves them unchanged.
		/// </summary>
		private void OnValidate(object sender, EventArgs args)
		{
			if (!ValidateData())
				return;

			this.DuoIntegrationKey = this.txtIntegrationKey.Password;
			this.DuoSecretKey = this.txtSecretKey.Password;
			this.DuoApiHostname = this.txtApiHostname.Password;
			this.DuoUsername = this.txtDuoUsername.Text;
			this.Respond(Gtk.ResponseType.Accept);
			this.Hide();
		}
		private void OnCheck(object sender, EventArgs args)
		{
			if (!ValidateData())
				return;

			UIService.ShowMessage(MsgResources.Success);
		}

		/// <summary>
		/// The username is required only while its entry is visible, which happens only under
		/// supportDefault. In Default mode, the data source's keys and a system-settings error
		/// message replace the typed values. If those settings are null, the typed keys and the
		/// generic message are kept.
		/// </summary>
		private bool ValidateData()
		{
			var currentMode = this.GeneralSettingsMode;

			if (currentMode is DuoTwoFactorSettingsMode.Custom && string.IsNullOrEmpty(this.txtIntegrationKey.Password))
			{
				UIService.ShowValidationMessage(MsgResources.IntegrationKeyIsRequired);
				return false;
			}

			if (currentMode is DuoTwoFactorSettingsMode.Custom && string.IsNullOrEmpty(this.txtSecretKey.Password))
			{
				UIService.ShowValidationMessage(MsgResources.SecretKeyIsRequired);
				return false;
			}

			if (currentMode is DuoTwoFactorSettingsMode.Custom && string.IsNullOrEmpty(this.txtApiHostname.Password))
			{
				UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			if (this.txtDuoUsername.Visible && string.IsNullOrEmpty(this.txtDuoUsername.Text))
			{
				UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}

			var errorMessage = MsgResources.DuoSettingsInvalid;
			string integrationKey = this.txtIntegrationKey.Password;
			string secretKey = this.txtSecretKey.Password;
			string apiHostname = this.txtApiHostname.Password;

			if (supportDefault && this.GeneralSettingsMode is DuoTwoFactorSettingsMode.Default)
			{
				var def = Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine.DataSourceSettings;
				if (def is not null)
				{
					errorMessage = MsgResources.DuoIsNotProperlyConfiguredInTheSystemSettings;
					integrationKey = def.DuoIntegrationKey;
					secretKey = def.DuoSecretKey;
					apiHostname = def.DuoAPIHostname;
				}
			}

			// SetSettings reporting anything but Ok counts as invalid settings without any network call.
			if (DuoManager.SetSettings(integrationKey, secretKey, apiHostname) != DuoManager.InitResult.Ok)
			{
				UIService.ShowValidationMessage(errorMessage);
				return false;
			}

			// A rejected Check shows the message and also logs the returned status next to it.
			var response = DuoManager.Check();
			if (response.Status == DuoStatus.Ok)
				return true;

			UIService.ShowValidationMessage(errorMessage);
			LogManager.LogSilentError($"{errorMessage} : {response.Status}", true);

			return false;
		}

		private void SetUserNameVisibility(Gtk.Widget widget)
		{
			// The username field appears only when default settings are supported.
			widget.Visible = this.supportDefault;
		}

		private void SetDefaultSettingVisibility(Gtk.Widget widget)
		{
			// Widgets for default settings appear only when defaults are supported and Default is
			// selected.
			widget.Visible = this.supportDefault && GeneralSettingsMode == DuoTwoFactorSettingsMode.Default;
		}

		private void SetCustomSettingVisibility(Gtk.Widget widget)
		{
			// Custom key widgets show whenever defaults are unsupported or Custom is selected.
			widget.Visible = !this.supportDefault || GeneralSettingsMode == DuoTwoFactorSettingsMode.Custom;
		}
	}
}
