/*
 * Drives a dialog page that collects a Yubikey string and lets the host's OK button save it.
 * Yubikey and CanConfigureLater each recompute CanSave: it is true when deferral is checked, and
 * otherwise only when Yubikey is non-empty. In AwakeFromNib, the OK button and a checkbox created
 * in code are bound to those properties' keys. The checkbox is exposed through
 * AdditionalDialogControls and shown only when the constructor allows it. OnBeforeOKClick accepts
 * a visible, checked deferral and otherwise requires YubikeyManager.ValidateKey to pass.
 */
using System;
using System.Collections.Generic;
using A = Dragon.fb13f0b0d7b55b9d17e04002318d0547;
using Dragon;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("YubikeyConfigurationViewController")]
	public class YubikeyConfigurationViewController : BaseViewController
	{
		/// <summary>
		/// Built together with the controller, so the constructor can set its visibility;
		/// AwakeFromNib configures the rest of it.
		/// </summary>
		readonly NSButton configureLaterButton = new NSButton();

		public YubikeyConfigurationViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public YubikeyConfigurationViewController(NSCoder coder)
			: base(coder)
		{
		}

		public YubikeyConfigurationViewController(bool canConfigureLater = false)
			: base(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96095), NSBundle.MainBundle)
		{
			configureLaterButton.Hidden = !canConfigureLater;
		}

		[Outlet]
		HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => new[] { configureLaterButton };

		bool canConfigureLater;
		[Export("canConfigureLater")]
		public bool CanConfigureLater
		{
			get { return canConfigureLater; }
			private set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96045));
				canConfigureLater = value;
				// Example: with the box checked, CanSave is true even when Yubikey is null; with
				// the box unchecked and Yubikey "", it is false.
				CanSave = canConfigureLater ? true : !string.IsNullOrEmpty(Yubikey);
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96045));
			}
		}

		string yubikey;
		[Export("yubikey")]
		public string Yubikey
		{
			get { return yubikey; }
			set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(55995));
				yubikey = value;
				// Reads the canConfigureLater field, so both setters apply one rule and CanSave
				// follows whichever value changed last.
				CanSave = canConfigureLater ? true : !string.IsNullOrEmpty(Yubikey);
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(55995));
			}
		}

		public new YubikeyConfigurationView View { get { return (YubikeyConfigurationView)base.View; } }

		bool canSave;
		[Export ("canSave")]
		bool CanSave
		{
			get { return canSave; }
			set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96080));
				canSave = value;
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96080));
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = Properties.UIResources.FrmYubikeyConfiguration_WizardTitle;
			headerView.Image = ImageResources.RibbonYubikeyLarge;
			
			DialogHost.OKButton.Title = Properties.UIResources.butSave;
			DialogHost.OKButton.Bind(A.cdb4e4dafdd283303a7a2ae4ad7df810c(886).ToNSString(), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(96080), ObjectHelper.NSDictionaryEmpty);
			
			configureLaterButton.SetButtonType(NSButtonType.Switch);
			configureLaterButton.Title = Properties.UIResources.lblConfigureLaterByUser;
			configureLaterButton.Bind(A.cdb4e4dafdd283303a7a2ae4ad7df810c(1416).ToNSString(), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(96045), ObjectHelper.NSDictionaryEmpty);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// A hidden checkbox means deferral was not offered, so CanConfigureLater is not
			// consulted.
			if (!configureLaterButton.Hidden)
			{
				if (CanConfigureLater)
				{
					return true;
				}
			}

			// The empty check runs first, so ValidateKey is never called with null or an empty
			// string.
			if (string.IsNullOrEmpty(Yubikey) || !YubikeyManager.ValidateKey(Yubikey))
			{
				Kernel.UIService.ShowMessage(Properties.MsgResources.UnableToValidateYourYubikey);
				return false;
			}

			return true;
		}
	}
}
