/*
 * Modal dialog that collects an account username and application password, checks that neither is
 * blank, and writes both into the shared options object on OK. The constructor loads widgets from
 * a builder and autoconnects handlers. It then wraps the raw password entry and reveal button in a
 * PasswordEntry, so the password is read through its Password property. Cancel and OK both set a
 * response before hiding the dialog, so the caller learns the outcome from the response type.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
	public class DaldevelAccountApplicationPasswordPrompt : BaseModalDialog
	{
		public DaldevelAccountApplicationPasswordPrompt()
			: this(BuilderHelper.CreateBuilder())
		{
		}

		private DaldevelAccountApplicationPasswordPrompt(Builder builder)
			: base(builder.GetRawOwnedObject(nameof(DaldevelAccountApplicationPasswordPrompt)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.imgLogo.Pixbuf = Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgLargeImage(SvgNames.ApplicationPassword, ImagePaletteType.Blue, ImageEffect.None).ToPixbuf();

			var butRevealPassword = new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword"));

			this.txtApplicationPassword = new PasswordEntry(builder.GetRawOwnedObject("txtApplicationPassword"), butRevealPassword);

			// The username is pre-filled only when the stored one has non-blank text; otherwise
			// the field keeps its builder default.
			if (!string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername))
			{
				this.txtUsername.Text = OptionManager.Options.DaldevelAccountUsername;
			}
		}

		private void OnCancel(object sender, System.EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		private void OnOk(object sender, System.EventArgs args)
		{
			// Each failed check shows a message tied to the offending field and returns without
			// responding, so the dialog stays open for correction.
			if (string.IsNullOrWhiteSpace(this.txtUsername.Text))
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
				return;
			}

			if (string.IsNullOrWhiteSpace(this.txtApplicationPassword.Password))
			{
				UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtApplicationPassword);
				return;
			}

			// Options are written only after both checks pass, so a rejected submit leaves the
			// stored credentials unchanged.
			OptionManager.Options.DaldevelAccountUsername = this.txtUsername.Text;
			OptionManager.Options.DaldevelAccountApplicationPassword = this.txtApplicationPassword.Password;
			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		[Builder.Object] private readonly Entry txtUsername = default;
		[Builder.Object] private readonly Image imgLogo = default;

		private PasswordEntry txtApplicationPassword;
	}
}
