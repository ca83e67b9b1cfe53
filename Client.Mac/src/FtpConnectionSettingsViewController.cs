/*
 * Top-level FTP settings editor that shows one child settings controller per sub-mode inside a
 * box. AwakeFromNib observes the model's ftp.application key and shows the child for the current
 * SubMode. Each change notification switches the child, creating it on first use and caching it by
 * sub-mode number. Sub-mode 0 gets the FTP application panel, which shares this controller's
 * connection model through a binding, while every other value gets a not-supported placeholder. OK
 * validation requires a host and then defers to the active child when that child is a settings
 * controller.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using AppKit;
	using Business;
	using Client;
	using CoreGraphics;
	using Foundation;
	using Properties;

	[Register ("FtpConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(FtpConnectionTypeDescriptor))]
	public class FtpConnectionSettingsViewController : BaseSettingsViewController
	{
		NSBox boxSettingsOutlet;

		/// <summary>
		/// Children are cached by sub-mode and never removed, so each one keeps its state across
		/// switches.
		/// </summary>
		readonly Dictionary<int, NSViewController> childViews = new Dictionary<int ,NSViewController>();

		public FtpConnectionSettingsViewController (IntPtr handle) : base (handle) { }

		[Export ("initWithCoder:")]	
		public FtpConnectionSettingsViewController(NSCoder coder) : base (coder)
		{
		}

		public FtpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "FtpConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		[Outlet]
		NSBox boxSettings
		{
			get
			{
				return boxSettingsOutlet;
			}
			set
			{
				boxSettingsOutlet = value;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (boxSettings != null)
			{
				boxSettings.Dispose();
				boxSettings = null;
			}
		}

		/// <summary>
		/// The child currently in boxSettings, which OK validation and sizing both read.
		/// </summary>
		NSViewController settingsViewController;

		public override void AwakeFromNib() {
			base.AwakeFromNib();

			// New entries start with passive mode off.
			if (IsNew) {
				ConnectionModel.FTP.PassiveMode = false;
			}

			ConnectionModel.AddObserver(this, "ftp.application", NSKeyValueObservingOptions.New, IntPtr.Zero);
			SwitchSettingsController(ConnectionModel.SubMode);
		}
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.RemoveObserver(this, "ftp.application", IntPtr.Zero);

			return true;
		}

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context) {
			if (observedObject == this.ConnectionModel) {
				if (keyPath == "ftp.application") {
					// A missing or non-numeric new value is ignored, and the current child stays
					// in place.
					var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as NSNumber;

					if(newValue == null) {
						return;
					}

					var subMode = newValue.Int32Value;
					SwitchSettingsController(subMode);
					return;
				}
			}

			base.ObserveValue (keyPath, observedObject, change, context);
		}

		public override bool OnBeforeOKClick() {
		    if (!base.OnBeforeOKClick()) {
		        return false;
		    }

		    if (string.IsNullOrEmpty(ConnectionModel.FTP.Host)) {
		        Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
		        return false;
		    }

		    // Any sub-mode other than 0 resets the FTP application to NotSet before the child
		    // validates. The reset is kept even if that validation then fails.
		    if (ConnectionModel.SubMode != 0) {
		        ConnectionModel.FTP.Application = FtpApplication.NotSet;
		    }

		    var subSettings = settingsViewController as BaseSettingsViewController;
		    if (subSettings != null) {
		        return subSettings.OnBeforeOKClick();				
		    }

		    return true;
		}

		void SwitchSettingsController(int newApplication) {
			// On the reuse path, a cached child is put back and resized without setting edit mode
			// or bindings again.
			if (childViews.ContainsKey(newApplication))
			{
				settingsViewController = childViews[newApplication];
				boxSettings.ContentView = settingsViewController.View;
				UpdateViewSize();
				return;
			}

			NSViewController childView = null;

			switch (newApplication)
			{
				case 0:
					childView = new FtpApplicationConnectionSettingsViewController(this.ConnectionTypeDescriptor);
				    // On first entry to sub-mode 0, NotSet or WebInBrowser is replaced by
				    // FileTransferProtocol. Other existing values are kept.
				    if (ConnectionModel.FTP.Application == FtpApplication.NotSet || ConnectionModel.FTP.Application == FtpApplication.WebInBrowser) {
				        ConnectionModel.FTP.Application = FtpApplication.FileTransferProtocol;
				    }
			        break;
				// Sub-mode 2 and every other value besides 0 get the same placeholder.
				case 2:
					childView = new FeatureNotSupportedViewController();
					break;
			    default:
			        childView = new FeatureNotSupportedViewController();
			        break;
			}

			if (childView == null) {
				return;
			}

			// Settings children inherit the edit mode and new-entry flag, and bind their
			// connectionModel to this one so both edit the same model. The placeholder receives
			// none of this.
			var subSettings = childView as BaseSettingsViewController;
			if (subSettings != null) {
				subSettings.ConnectionEditMode = this.ConnectionEditMode;
			    subSettings.IsNew = IsNew;
				subSettings.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
			}

			// The earlier cache check returns for any known sub-mode, so this Add never meets a
			// duplicate key.
			childViews.Add(newApplication, childView);
			settingsViewController = childView;
			boxSettings.ContentView = settingsViewController.View;

			UpdateViewSize();
		}

		void UpdateViewSize() {
			var subSettings = settingsViewController as BaseSettingsViewController;
			// A child that is not a settings controller leaves the preferred size as it was.
			if (subSettings == null) {
				return;
			}

			// Fixed margins are added to the child's size: for example, a 400×300 child gives
			// 420×346.
			View.PreferredSize = new CGSize(subSettings.View.PreferredSize.Width + 20, subSettings.View.PreferredSize.Height + 46);
		}

		[Export("availableSubModes")]
		public NSArray AvailableSubModes
		{
			get
			{
				// Sub-mode names come from the descriptor. Without a descriptor, the list is
				// empty.
				if (this.ConnectionTypeDescriptor != null)
					return NSArray.FromStrings(this.ConnectionTypeDescriptor.GetSubModes());

				return new NSArray();
			}
		}

		public new FtpConnectionSettingsView View
		{
			get
			{
				return (FtpConnectionSettingsView)base.View;
			}
		}
	}
}
