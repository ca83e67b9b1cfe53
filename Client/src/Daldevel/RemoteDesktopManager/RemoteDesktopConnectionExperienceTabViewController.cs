/*
 * Runs the experience tab of a remote desktop connection editor: when the connection's network
 * connection type changes, it applies a preset of visual-experience flags to the connection model.
 * AwakeFromNib registers this controller as a key-value observer of the type. ObserveValue filters
 * notifications down to that key and object, and onNetworkConnectionTypeChange writes the preset.
 * Release removes the observer, so each AwakeFromNib registration needs a matching successful
 * Release.
 */
using System;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteDesktopConnectionExperienceTabViewController")]
	public class RemoteDesktopConnectionExperienceTabViewController : BaseSettingsViewController
	{
        #region Constructors

        public RemoteDesktopConnectionExperienceTabViewController (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionExperienceTabViewController (NSCoder coder) : base (coder)
        {
        }

        public RemoteDesktopConnectionExperienceTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "RemoteDesktopConnectionExperienceTabViewController", NSBundle.MainBundle)
        {
        }

        #endregion
        
        public new RemoteDesktopConnectionExperienceTabView View => (RemoteDesktopConnectionExperienceTabView)base.View;

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Only New is requested, so no preset is applied for the type already set when the tab
            // loads; the observer stays registered until Release.
            ConnectionModel.RDPConnection.AddObserver(this, "NetworkConnectionTypeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);            
        }

        public override bool Release()
        {
            // If the base release fails, false is returned before the observer is removed, leaving
            // it registered.
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RDPConnection.RemoveObserver(this, "NetworkConnectionTypeValue", IntPtr.Zero);
            return true;
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (keyPath == "NetworkConnectionTypeValue")
            {
                // Notifications for this key from any other object fall through to the base
                // implementation.
                if (ConnectionModel.RDPConnection == observed)
                {
                    var value = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    // A null or non-EnumValueModel new value applies nothing, yet the notification
                    // is still treated as handled and not forwarded.
                    if (value != null)
                    {
                        onNetworkConnectionTypeChange((RDPNetworkConnectionType)value.Value);
                    }

                    return;
                }
            }
            base.ObserveValue(keyPath, observed, change, context);
        }

        private void onNetworkConnectionTypeChange(RDPNetworkConnectionType obj)
        {
            // Each listed type overwrites all seven flags, so manual choices made earlier are lost
            // on a type change; any type not listed leaves the flags as they were. Bitmap caching
            // stays enabled in every listed case.
            switch (obj)
            {
                // Modem is the only case that also disables themes.
                case RDPNetworkConnectionType.Modem:
                    ConnectionModel.DisableWallpaper = true;
                    ConnectionModel.FontSmoothing = false;
                    ConnectionModel.DesktopComposition = false;
                    ConnectionModel.DisableFullWindowDrag = true;
                    ConnectionModel.DisableMenuAnims = true;
                    ConnectionModel.DisableThemes = true;
                    ConnectionModel.DisableBitmapCache = false;
                    break;
                // Desktop composition is off only in this case and for Modem.
                case RDPNetworkConnectionType.LowSpeedBroadbandUpto128Kbps:
                    ConnectionModel.DisableWallpaper = true;
                    ConnectionModel.FontSmoothing = false;
                    ConnectionModel.DesktopComposition = false;
                    ConnectionModel.DisableFullWindowDrag = true;
                    ConnectionModel.DisableMenuAnims = true;
                    ConnectionModel.DisableThemes = false;
                    ConnectionModel.DisableBitmapCache = false;
                    break;
                case RDPNetworkConnectionType.SatelliteLinkUpto512Kbps:
                    ConnectionModel.DisableWallpaper = true;
                    ConnectionModel.FontSmoothing = false;
                    ConnectionModel.DesktopComposition = true;
                    ConnectionModel.DisableFullWindowDrag = true;
                    ConnectionModel.DisableMenuAnims = true;
                    ConnectionModel.DisableThemes = false;
                    ConnectionModel.DisableBitmapCache = false;
                    break;
                // Same preset as the satellite case above.
                case RDPNetworkConnectionType.HighSpeedBrodbandUpto2Mbps :
                    ConnectionModel.DisableWallpaper = true;
                    ConnectionModel.FontSmoothing = false;
                    ConnectionModel.DesktopComposition = true;
                    ConnectionModel.DisableFullWindowDrag = true;
                    ConnectionModel.DisableMenuAnims = true;
                    ConnectionModel.DisableThemes = false;
                    ConnectionModel.DisableBitmapCache = false;
                    break;
                case RDPNetworkConnectionType.LowSpeedLANUpto10Mbps:
                    ConnectionModel.DisableWallpaper = false;
                    ConnectionModel.FontSmoothing = true;
                    ConnectionModel.DesktopComposition = true;
                    ConnectionModel.DisableFullWindowDrag = false;
                    ConnectionModel.DisableMenuAnims = false;
                    ConnectionModel.DisableThemes = false;
                    ConnectionModel.DisableBitmapCache = false;
                    break;
                // Same preset as the low-speed LAN case, with every visual feature kept on.
                case RDPNetworkConnectionType.HighSpeedLANGreaterThan10Mbps:
                    ConnectionModel.DisableWallpaper = false;
                    ConnectionModel.FontSmoothing = true;
                    ConnectionModel.DesktopComposition = true;
                    ConnectionModel.DisableFullWindowDrag = false;
                    ConnectionModel.DisableMenuAnims = false;
                    ConnectionModel.DisableThemes = false;
                    ConnectionModel.DisableBitmapCache = false;
                    break;
            }
        }

        #endregion
    }
}
