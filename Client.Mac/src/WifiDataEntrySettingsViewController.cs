/*
 * Supplies the macOS settings editor for the Wi-Fi data entry connection type, which the
 * EditorForTypeDescriptor attribute ties to its descriptor. When the view loads, it turns on
 * reveal toggles for three password views. It then binds each view's text to a controller property
 * of the same key and to the matching ConnectionModel property.
 */
using System;
using Foundation;
using IoFile = System.IO.File;
using AppKit;

using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(DataEntryWifiConnectionTypeDescriptor))]
    [Register("WifiDataEntrySettingsViewController")]
    public partial class WifiDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        public WifiDataEntrySettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WifiDataEntrySettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib whose name matches this class from the main bundle, so the nib and the
        /// class must keep the same name.
        /// </summary>
        public WifiDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(WifiDataEntrySettingsViewController), NSBundle.MainBundle)
        {
        }

        public WifiDataEntrySettingsView View
        {
            // Throws InvalidCastException if the loaded root view is not a
            // WifiDataEntrySettingsView.
            get { return (WifiDataEntrySettingsView)base.View; }
        }

        public override void ViewDidLoad()
        {
            // Runs first so the base controller's setup is done before the password outlets are
            // configured and bound.
            base.ViewDidLoad();

            pvBaseStationPassword.ShowToggleButton = true;
            pvWirelessNetworkPassword.ShowToggleButton = true;
            pvAttachedStoragePassword.ShowToggleButton = true;

            // The continuous-update option, set to 1 (true), pushes each keystroke to the bound
            // property instead of waiting for editing to end.
            pvBaseStationPassword.TextField.Bind("Value".ToNSString(), this, "BaseStationPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvBaseStationPassword.Bind("Value".ToNSString(), this, "BaseStationPassword", ObjectHelper.NSDictionaryEmpty);
            pvBaseStationPassword.Bind("Value".ToNSString(), ConnectionModel, "BaseStationPassword", ObjectHelper.NSDictionaryEmpty);

            // Same three-step binding as the base-station password, keyed by
            // WirelessNetworkPassword.
            pvWirelessNetworkPassword.TextField.Bind("Value".ToNSString(), this, "WirelessNetworkPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvWirelessNetworkPassword.Bind("Value".ToNSString(), this, "WirelessNetworkPassword", ObjectHelper.NSDictionaryEmpty);
            pvWirelessNetworkPassword.Bind("Value".ToNSString(), ConnectionModel, "WirelessNetworkPassword", ObjectHelper.NSDictionaryEmpty);

            // Same pattern again, and the keys must match the bound objects' property names
            // exactly for key-value coding.
            pvAttachedStoragePassword.TextField.Bind("Value".ToNSString(), this, "AttachedStoragePassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvAttachedStoragePassword.Bind("Value".ToNSString(), this, "AttachedStoragePassword", ObjectHelper.NSDictionaryEmpty);
            pvAttachedStoragePassword.Bind("Value".ToNSString(), ConnectionModel, "AttachedStoragePassword", ObjectHelper.NSDictionaryEmpty);


        }
    }
}
