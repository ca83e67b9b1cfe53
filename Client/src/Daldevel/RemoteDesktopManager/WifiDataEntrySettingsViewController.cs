/*
 * Serves as the settings editor for DataEntryWifiConnectionTypeDescriptor entries. It loads the
 * "WifiDataEntrySettingsView" nib from the main bundle and wires three password controls, for the
 * base station, the wireless network and attached storage, through Cocoa bindings. Each control's
 * text goes to a matching key on this controller, and its visibility follows this controller's
 * EditPassword. Its own EditPassword tracks the connection model's EditPassword.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Client.EditorForTypeDescriptor(typeof(DataEntryWifiConnectionTypeDescriptor))]
    [Foundation.Register(nameof(WifiDataEntrySettingsViewController))]
    public class WifiDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        public WifiDataEntrySettingsViewController (IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public WifiDataEntrySettingsViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Builds the editor in code: the descriptor and the nib name go to the base class, which
        /// loads the view from the main bundle.
        /// </summary>
        public WifiDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "WifiDataEntrySettingsView", Foundation.NSBundle.MainBundle)
        {
        }
        new public WifiDataEntrySettingsView View
        {
            // The cast throws InvalidCastException if the nib's root view is not a
            // WifiDataEntrySettingsView.
            get { return (WifiDataEntrySettingsView)base.View; }
        }

		#region Outlet

		[Foundation.Outlet]
		Client.Controls.RDMPasswordView pvAttachedStoragePassword { get; set; }

		[Foundation.Outlet]
		Client.Controls.RDMPasswordView pvBaseStationPassword { get; set; }

		[Foundation.Outlet]
		Client.Controls.RDMPasswordView pvWirelessNetworkPassword { get; set; }

		/// <summary>
		/// The null checks let this run more than once, and setting each outlet to null stops later
		/// use of a disposed native object.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (pvBaseStationPassword != null) {
				pvBaseStationPassword.Dispose ();
				pvBaseStationPassword = null;
			}

			if (pvWirelessNetworkPassword != null) {
				pvWirelessNetworkPassword.Dispose ();
				pvWirelessNetworkPassword = null;
			}

			if (pvAttachedStoragePassword != null) {
				pvAttachedStoragePassword.Dispose ();
				pvAttachedStoragePassword = null;
			}
		}

		#endregion

        public override void ViewDidLoad ()
        {
			// The base setup runs first, and the outlets must already be connected from the nib
			// because they are dereferenced below without null checks.
			base.ViewDidLoad ();

			pvBaseStationPassword.ShowToggleButton = true;
			pvWirelessNetworkPassword.ShowToggleButton = true;
			pvAttachedStoragePassword.ShowToggleButton = true;

			// Password
			pvBaseStationPassword.TextField.Bind("value", this, "BaseStationPassword", Foundation.NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromInt32(1), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The value 1 in the options dictionary turns continuous updating on, so the bound key
			// changes on each keystroke rather than only when editing ends.
			pvBaseStationPassword.Bind(NSStringConstants.Hidden.ToNSString(), this, "EditPassword", ObjectHelper.NSDictionaryEmpty);
            pvBaseStationPassword.Bind("EditPassword".ToNSString(), ConnectionModel, "EditPassword", ObjectHelper.NSDictionaryEmpty);

			// Password
			pvWirelessNetworkPassword.TextField.Bind("value", this, "WirelessNetworkPassword", Foundation.NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromInt32(1), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvWirelessNetworkPassword.Bind(NSStringConstants.Hidden.ToNSString(), this, "EditPassword", ObjectHelper.NSDictionaryEmpty);
            pvWirelessNetworkPassword.Bind("EditPassword".ToNSString(), ConnectionModel, "EditPassword", ObjectHelper.NSDictionaryEmpty);

			// Password
			pvAttachedStoragePassword.TextField.Bind("value", this, "StoragePassword", Foundation.NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromInt32(1), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvAttachedStoragePassword.Bind(NSStringConstants.Hidden.ToNSString(), this, "EditPassword", ObjectHelper.NSDictionaryEmpty);
            pvAttachedStoragePassword.Bind("EditPassword".ToNSString(), ConnectionModel, "EditPassword", ObjectHelper.NSDictionaryEmpty);
        }
    }
}
