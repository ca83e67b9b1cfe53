/*
 * Prompts for a share passphrase inside a header-decorated view. The password control's text field
 * is bound to the exported "passphrase" key, so typing updates Passphrase. Setting Passphrase from
 * code raises change notifications, so the field follows.
 */
using System;

using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PromptSharePasswordView")]
	public class PromptSharePasswordView : Client.BaseView
	{
        public PromptSharePasswordView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public PromptSharePasswordView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("PromptSharePasswordViewController")]
    public class PromptSharePasswordViewController : Client.BaseViewController
	{
		/// <summary>
		/// Starts empty so that callers reading Passphrase before any input get an empty string,
		/// not null.
		/// </summary>
		private string _passphrase = string.Empty;

		[Outlet]
		RDMPasswordView pvPassphrase { get; set; }

		[Outlet]
		Client.HeaderView hvHeader { get; set; }

		public PromptSharePasswordViewController(IntPtr handle) : base(handle) { }
		[Export("initWithCoder:")]
		public PromptSharePasswordViewController(NSCoder coder) : base(coder) { }

		public PromptSharePasswordViewController() 
			: base("PromptSharePasswordViewController", NSBundle.MainBundle) { }

		[Export("passphrase")]
		public string Passphrase
		{
			get { return _passphrase; }
			// The Will/DidChangeValue pair lets the bound text field see values set from code. The
			// key string must match the Export name.
			set
			{
				WillChangeValue("passphrase");
				_passphrase = value;
				DidChangeValue("passphrase");
			}
		}

		public new PromptSharePasswordView View { get { return (PromptSharePasswordView)base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            pvPassphrase.ShowOptionButton = false;
            pvPassphrase.ShowToggleButton = true;
            // The bound key "passphrase" must match the Export attribute on Passphrase, or the
            // binding fails.
            pvPassphrase.TextField.Bind("value", this, "passphrase", ObjectHelper.NSDictionaryEmpty);
            hvHeader.Image = ImageResources.RibbonSecurityProviderLarge;
			hvHeader.Title = UIResources.FrmPromptForSharePassword_WizardTitle;
		}

		/// <summary>
		/// Disposes each outlet and nulls it, so a second call skips them.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvPassphrase != null)
			{
				pvPassphrase.Dispose();
				pvPassphrase = null;
			}

			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}
		}
	}
}
