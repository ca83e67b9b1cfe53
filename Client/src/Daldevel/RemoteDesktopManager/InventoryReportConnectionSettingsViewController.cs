/*
 * Edits the inventory report part of a connection and is registered as the editor for that
 * connection type descriptor. AwakeFromNib binds the password control to the inventory report
 * model and starts observing the credential source. ObserveValue then keeps LoginEnabled in step
 * with that source. Release removes the observer, so the two calls must stay paired.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Services.Interfaces;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(InventoryReportConnectionTypeDescriptor))]
	[Register ("InventoryReportConnectionSettingsViewController")]
	public class InventoryReportConnectionSettingsViewController : BaseSettingsViewController {

		/// <summary>
		/// Its KVO-exported property drives the password view's "isHiden" binding, and AwakeFromNib
		/// recomputes it from the credential source.
		/// </summary>
		bool loginEnabled = true;

		[Export("loginEnabled")]
		bool LoginEnabled 
		{
			get { return loginEnabled; }
			set
			{
				WillChangeValue("loginEnabled");
                loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		public InventoryReportConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public InventoryReportConnectionSettingsViewController (Foundation.NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// The nib name gets the current application model's Name appended.
		/// </summary>
		public InventoryReportConnectionSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "InventoryReportConnectionSettingsView_"+ Client.ApplicationModel.Current.Name, NSBundle.MainBundle)
		{
		}

		public InventoryReportConnectionSettingsView View { get { return (InventoryReportConnectionSettingsView) base.View; } }

		#region Event handling
		public override void AwakeFromNib()
		{
            base.AwakeFromNib();
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // The password text goes straight to ConnectionModel.InventoryReport through the
            // binding, without code here.
            pvPassword.TextField.Bind("value".ToNSString(), ConnectionModel.InventoryReport, "password", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("isHiden".ToNSString(), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("attachedInfo".ToNSString(), ConnectionModel, "attachedInfo", ObjectHelper.NSDictionaryEmpty);
            // Only New values are delivered, with no initial notification, so LoginEnabled is set
            // by hand on the next line.
            ConnectionModel.AddObserver(this, "credentialSourceModeValue",NSKeyValueObservingOptions.New, IntPtr.Zero);
            // A null credential source or any value other than 0 leaves login disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == 0;
        }

        /// <summary>
        /// Handles only credentialSourceModeValue changes on this controller's own model and
        /// returns early; every other notification goes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (ofObject == ConnectionModel)
            {
				if (keyPath == "credentialSourceModeValue")
				{
					// A missing new value, or one that is not an EnumValueModel, becomes null and
					// disables login.
					var value = change[NSObject.ChangeNewKey] as Client.Scaffolds.EnumValueModel;
					LoginEnabled = value != null && value.Value == 0;
					return;
				}
            }
			base.ObserveValue(keyPath, ofObject, change, context);
        }

        #region Methods
		/// <summary>
		/// The observer is removed only after base Release succeeds, matching the AddObserver in
		/// AwakeFromNib.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release()) return false;
            ConnectionModel.RemoveObserver(this, "credentialSourceModeValue", IntPtr.Zero);
			return true;
		}
        #endregion

        [Outlet]private Client.Controls.RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// A null result from the host picker leaves the current Host as it is.
        /// </summary>
        [Action ("butBrowseClick:")]
        private void BrowseClick(Foundation.NSObject sender)
        {
            string host = Kernel.UIService.SelectHost(null);
            if (host != null)
                ConnectionModel.InventoryReport.Host = host;
        }
        #endregion

    }
}
