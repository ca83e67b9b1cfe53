/*
 * A modal login dialog for an RDMS data source. Callers set the plain properties, then call
 * SetControlStates to push them into the widgets. On OK the entries are copied back, the dialog
 * responds Ok and hides. The go-offline button shows only when it was requested, offline mode is
 * available for the current data source, and the dialog is not in unlock mode.
 */
using System;
using Gtk;
using Gdk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client.Helpers;
using Client.Windows;

namespace Client.Views.Login {
	public class RDMSLoginView : BaseModalDialog {
		[Builder.Object] private readonly Button butGoOffline;
		[Builder.Object] private readonly Button butOk;
		[Builder.Object] private readonly Image imgLogo;
		[Builder.Object] private readonly Image imgShowPassword;
		[Builder.Object] private readonly Label lblTitle;
		[Builder.Object] private readonly Entry txtUsername;
		[Builder.Object] private readonly Entry txtPassword;

		private bool showGoOffline;

		public RDMSLoginView() : this(BuilderHelper.CreateBuilder()) {
			
		}

		private RDMSLoginView(Builder builder) : base(builder.GetRawOwnedObject("RDMSLoginWindow")) {
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			imgShowPassword.Pixbuf = ImageResources.RibbonViewSmall;
		}

		public bool CanChangeUser { get; set; }

		public bool IsOfflinePrompt { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }

		public bool ShowGoOffline
		{
			// Needs both the caller's flag and OfflineManager reporting that offline mode is
			// available for the current DataSourceManager data source.
			get => showGoOffline && OfflineManager.OfflineModeAvailable(DataSourceManager.DataSource, true, null);
			set => showGoOffline = value;
		}

		public bool UnlockMode { get; set; }

		public void SetControlStates() {
			butGoOffline.Visible = ShowGoOffline && !UnlockMode;
			butOk.Label = UnlockMode ? UIResources.butUnlock : UIResources.butOk;

			// Property values reach the widgets only here, so changes made after this call stay
			// hidden until it runs again.
			txtUsername.Text = Username;
			txtUsername.Sensitive = CanChangeUser;

			txtPassword.Text = Password;

			imgLogo.Pixbuf = IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceDPSLarge;
			lblTitle.Text = IsOfflinePrompt ? UIResources.FrmOfflineSecurity_WizardTitle : UIResources.FrmRDMSLogin_WizardTitle;
		}

		private void OnOk(object sender, EventArgs args) {
			// The entries are copied back before Respond so the caller can read the typed values
			// from Username and Password.
			Username = txtUsername.Text;
			Password = txtPassword.Text;
            Respond(ResponseType.Ok);
            Hide();
		}

		private void TogglePasswordVisibility(object sender, EventArgs args)
		{
			// Switches the password masking and changes the icon to match the new state.
			txtPassword.Visibility = !txtPassword.Visibility;
			imgShowPassword.Pixbuf = txtPassword.Visibility ? ImageResources.RibbonViewPasswordSmall : ImageResources.RibbonViewSmall;
		}
	}
}
