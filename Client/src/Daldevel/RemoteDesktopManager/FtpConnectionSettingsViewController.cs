/*
 * Hosts the settings panel for FTP-type connections and swaps a child controller into boxSettings
 * according to the model's SubMode. AwakeFromNib observes SubMode, so each change runs
 * ProcessSubModel, which builds one child per sub-mode, caches it, binds it to the same
 * ConnectionModel and resizes this view around it. OnBeforeOKClick checks the host, sets the
 * application for non-zero sub-modes, then lets the current child decide. Release removes the
 * observer that AwakeFromNib added.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(FtpConnectionTypeDescriptor))]
	[Register("FtpConnectionSettingsViewController")]
	public class FtpConnectionSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Child controllers keyed by sub-mode, so returning to an earlier sub-mode reuses the same
		/// instance and its state.
		/// </summary>
		private readonly Dictionary<int, NSViewController> controllers = new Dictionary<int, NSViewController>();
		/// <summary>
		/// Child whose view is in boxSettings; OnBeforeOKClick and ResizeView read it.
		/// </summary>
		private NSViewController currentController;

		public FtpConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FtpConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public FtpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "FtpConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Sub-mode names from the descriptor, or an empty array when no descriptor is set.
		/// </summary>
		[Export("availableSubModes")]
		public NSArray AvailableSubModes
		{
			get
			{
                if (this.ConnectionTypeDescriptor is {})
				{
                    return NSArray.FromStrings(this.ConnectionTypeDescriptor.GetSubModes());
				}

				return new NSArray();
			}
		}

		public FtpConnectionSettingsView View => (FtpConnectionSettingsView) base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// New connections start with passive mode off; existing ones keep their stored value.
			if (this.IsNew)
			{
				this.ConnectionModel.FTP.PassiveMode = false;
			}

			// The observer only reports new values, not the initial one, so ProcessSubModel is
			// called directly right after to show the panel for the current sub-mode.
			this.ConnectionModel.AddObserver(this, nameof(this.ConnectionModel.SubMode).ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
			this.ProcessSubModel(this.ConnectionModel.SubMode);
		}

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			if (observedObject == this.ConnectionModel)
			{
				switch ((string)keyPath)
				{
					case nameof(this.ConnectionModel.SubMode):
						// A change without an NSNumber new value is dropped and not passed on to
						// base.
						if (!(change[AppkitConstants.NSKeyValueChangeNewKey] is NSNumber subMode))
							return;
						this.ProcessSubModel(subMode.Int32Value);
						return;
				}
			}

			base.ObserveValue(keyPath, observedObject, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// An empty host is allowed only when the host repository is used.
			if (string.IsNullOrEmpty(this.ConnectionModel.FTP.Host))
			{
				if (!this.ConnectionModel.UseHostRepository)
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
					return false;
				}
			}

			// Any sub-mode other than 0 saves with Application set to FileExplorer, whatever was
			// picked before.
			if (this.ConnectionModel.SubMode != 0)
			{
				this.ConnectionModel.FTP.Application = FtpApplication.FileExplorer;
			}

			// Passes when the child is not a BaseSettingsViewController; otherwise the child's own
			// check decides.
			return !(this.currentController is BaseSettingsViewController currentController) || currentController.OnBeforeOKClick();
		}

		public override bool Release()
		{
			// If base refuses, the observer stays registered and false is returned.
			if (!base.Release())
			{
				return false;
			}

			this.ConnectionModel.RemoveObserver(this, nameof(this.ConnectionModel.SubMode), IntPtr.Zero);

			return true;
		}

		private void ResizeView()
		{
            if (!(this.currentController is BaseSettingsViewController currentController))
                return;

			// resize view
			this.View.PreferredSize = new CGSize(currentController.View.PreferredSize.Width + 20, currentController.View.PreferredSize.Height + 46);
		}

		private void ProcessSubModel(int subMode)
		{
			// Cached path skips the setup below, so the sub-mode 0 application reset runs only
			// when that child is first built.
			if (this.controllers.ContainsKey(subMode))
			{
				this.currentController = this.controllers[subMode];
				this.boxSettings.ContentView = this.currentController.View;
				this.ResizeView();
				return;
			}

			NSViewController controller = null;
			switch (subMode)
			{
				case 0:
					controller = new FtpApplicationConnectionSettingsViewController(this.ConnectionTypeDescriptor);
					// Sub-mode 0 cannot keep FileExplorer or CommandLine, which switch to XCmd;
					// other applications are kept.
					if (this.ConnectionModel.FTP.Application == FtpApplication.FileExplorer ||
					    this.ConnectionModel.FTP.Application == FtpApplication.CommandLine)
					{
						this.ConnectionModel.FTP.Application = FtpApplication.XCmd;
					}

					break;
				// Any other sub-mode value gets a placeholder controller.
				default:
					controller = new FeatureNotSupportedViewController();
					break;
			}

			if (controller == null)
			{
				return;
			}

			if (controller is BaseSettingsViewController baseController)
			{
				// The child shares edit mode and the new flag, and its ConnectionModel is bound to
				// this controller's, so its edits land in the same model.
				baseController.ConnectionEditMode = this.ConnectionEditMode;
				baseController.IsNew = this.IsNew;

                baseController.Bind(nameof(this.ConnectionModel).ToNSString(), this, nameof(this.ConnectionModel), ObjectHelper.NSDictionaryEmpty);
			}

			// The key is known to be absent from the check above, so Add does not throw.
			this.controllers.Add(subMode, controller);
			this.currentController = controller;
			this.boxSettings.ContentView = this.currentController.View;
			this.ResizeView();
		}

		[Outlet]
		private NSBox boxSettings { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (this.boxSettings != null)
			{
				this.boxSettings.Dispose();
				this.boxSettings = null;
			}
		}
	}
}
