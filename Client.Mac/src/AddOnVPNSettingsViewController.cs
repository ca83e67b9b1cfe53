/*
 * Hosts an add-on VPN editor by creating a nested VPNSettingsViewController for the same
 * connection type descriptor once the nib loads, then placing its view inside an outlet box. Edit
 * mode and the new-connection flag are copied to the nested controller once. Four connection and
 * credential properties are bound to this controller. Settings and advanced views, OK validation,
 * saving and reset are forwarded to the nested controller. When the factory yields null, the views
 * are null, saving and reset do nothing, and OK depends only on the base check.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(AddOnVPNTypeDescriptor))]
	[Register("AddOnVPNSettingsViewController")]
	public class AddOnVPNSettingsViewController : VPNSettingsViewController
	{
		private NSBox addOnSettingsBox;
		private VPNSettingsViewController addOnViewController;

		public AddOnVPNSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AddOnVPNSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public AddOnVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AddOnVPNSettingsViewController", NSBundle.MainBundle)
		{
			
		}

		[Outlet]
		private NSBox boxAddOnSettingsView
		{
			// Backing field for the nib outlet.
			get => this.addOnSettingsBox;
			set => this.addOnSettingsBox = value;
		}

		private void ReleaseDesignerOutlets()
		{
			// Disposes the box and clears the outlet so a second release call finds null and
			// skips.
			if (this.boxAddOnSettingsView != null)
			{
				this.boxAddOnSettingsView.Dispose();
				this.boxAddOnSettingsView = null;
			}
		}

		public AddOnVPNSettingsView View => (AddOnVPNSettingsView)base.View;

		public override NSView AdvancedView
		{
			get
			{
				// Null when no add-on controller was created, so callers must handle a missing
				// advanced view.
				return (this.addOnViewController != null) ? this.addOnViewController.AdvancedView : null;
			}
		}

		public override NSView SettingsView
		{
			get
			{
				return (this.addOnViewController != null) ? this.addOnViewController.SettingsView : null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The explicit cast throws if the factory returns a non-null object that is not a
			// VPNSettingsViewController.
			this.addOnViewController = (VPNSettingsViewController)ViewControllerFactories.AddOnSettingsView.CreateController(base.ConnectionTypeDescriptor);
			if (this.addOnViewController != null)
			{
				// These are one-time copies, not bindings, so later changes on this controller do
				// not reach the nested one.
				this.addOnViewController.ConnectionEditMode = base.ConnectionEditMode;
				this.addOnViewController.IsNew = base.IsNew;
				this.addOnViewController.Bind(new NSString("SelectedConnection"), this, "SelectedConnection", ObjectHelper.NSDictionaryEmpty);
				this.addOnViewController.Bind(new NSString("OverrideCredentials"), this, "OverrideCredentials", ObjectHelper.NSDictionaryEmpty);
				this.addOnViewController.Bind(new NSString("CredentialConnection"), this, "CredentialConnection", ObjectHelper.NSDictionaryEmpty);
				this.addOnViewController.Bind(new NSString("PromptForCredentials"), this, "PromptForCredentials", ObjectHelper.NSDictionaryEmpty);

				// Outlets are connected before AwakeFromNib runs, so the box is available here.
				this.boxAddOnSettingsView.ContentView = this.addOnViewController.View;
			}
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			// Short-circuit: the nested check runs only after the base check passes, and an absent
			// nested controller counts as valid.
			return this.addOnViewController == null || this.addOnViewController.OnBeforeOKClick();
		}

		public override void SaveConnectionFromControls(Connection connection)
		{
			// Only the nested controller writes to the connection; base saving is not invoked
			// here.
			if (this.addOnViewController != null)
			{
				this.addOnViewController.SaveConnectionFromControls(connection);
			}
		}

		

		public override void SetToDefault()
		{
			if (this.addOnViewController != null)
			{
				this.addOnViewController.SetToDefault();
			}
		}
	}
}
