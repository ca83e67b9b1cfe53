/*
 * Drives a password prompt with a header and a password field. After the nib loads, the field's
 * text is bound through Cocoa bindings to the exported passphrase key, so what the user types ends
 * up in Passphrase. Setting Passphrase from code updates the field in turn.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PromptSharePasswordViewController")]
	public class PromptSharePasswordViewController : BaseViewController
	{
		[Outlet]
		HeaderView hvHeader { get; set; }

		[Outlet]
		RDMPasswordView pvPassphrase { get; set; }

		[Export("passphrase")]
		public string Passphrase
		{
			get
			{
				return _passphrase;
			}
			set
			{
				// The change notices around the assignment let the bound text field refresh when
				// code sets Passphrase. Without them the field would keep showing the old text.
				WillChangeValue("passphrase");
				_passphrase = value;
				DidChangeValue("passphrase");
			}
		}
		/// <summary>
		/// Starts empty rather than null, so Passphrase yields an empty string if nothing is typed.
		/// </summary>
		string _passphrase = string.Empty;

		public PromptSharePasswordView View => (PromptSharePasswordView) base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassphrase.ShowOptionButton = false;
			// Only the show/hide toggle is shown; the option button is turned off.
			pvPassphrase.ShowToggleButton = true;
			pvPassphrase.TextField.Bind("value".ToNSString(), this, "passphrase", ObjectHelper.NSDictionaryEmpty);

			hvHeader.Image = ImageResources.RibbonSecurityProviderLarge;
			hvHeader.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmPromptForSharePassword_WizardTitle;
		}

		public PromptSharePasswordViewController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public PromptSharePasswordViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the interface from the nib named after this class in the main bundle.
		/// </summary>
		public PromptSharePasswordViewController() : base("PromptSharePasswordViewController", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Each outlet is disposed and then set to null, so a second call skips it.
		/// </summary>
		void ReleaseDesignerOutlets ()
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
