/*
 * Defines the experience settings tab view and its controller, which presets the RDP
 * visual-experience options whenever the network connection type changes. In AwakeFromNib the
 * controller registers itself as a KVO observer on the model's RDP settings. ObserveValue handles
 * the matching notifications, and Release removes the observer once the base release succeeds.
 * Each handled connection type writes a fixed combination of wallpaper, font smoothing,
 * composition, window drag, menu animation, theme and bitmap cache flags to the model.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Views;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RemoteDesktopConnectionExperienceTabView")]
	public class RemoteDesktopConnectionExperienceTabView : Client.BaseView
	{
		public RemoteDesktopConnectionExperienceTabView(IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RemoteDesktopConnectionExperienceTabView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register ("RemoteDesktopConnectionExperienceTabViewController")]
	public class RemoteDesktopConnectionExperienceTabViewController : BaseSettingsViewController
	{
		public RemoteDesktopConnectionExperienceTabViewController(IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionExperienceTabViewController(NSCoder coder)
			: base(coder)
		{
		}

        public RemoteDesktopConnectionExperienceTabViewController(Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor)
			: base(descriptor, "RemoteDesktopConnectionExperienceTabView", NSBundle.MainBundle)
		{
		}

        public new RemoteDesktopConnectionExperienceTabView View {
			get { return (RemoteDesktopConnectionExperienceTabView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			// Only New is requested, so the current type is not applied on load; presets change
			// only on later changes of the type.
			ConnectionModel.RDPConnection.AddObserver(this, new NSString("RDPNetworkConnectionTypeValue"), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}
        public override void ObserveValue (NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Only this key from the model's own RDP settings object is handled here; everything
            // else goes to the base so its observations keep working.
            if (keyPath == "RDPNetworkConnectionTypeValue")
            {
                if (ConnectionModel.RDPConnection == observed)
                {
                    var changed = change [AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    // A missing value, or one that is not an EnumValueModel, is ignored, yet the
                    // return below still stops it from reaching the base.
                    if (changed != null)
                    {                        
                        this.OnRDPNetworkConnectionTypeValueChanged ((RDPNetworkConnectionType)changed.Value);
                    }

                    return;
                }
            }
            
            base.ObserveValue (keyPath, observed, change, context);
        }

		public override bool Release()
		{
            // The observer is removed only when the base release reports success; a false result
            // leaves it registered.
            if (!base.Release ())
                return false;

            ConnectionModel.RDPConnection.RemoveObserver(this, "RDPNetworkConnectionTypeValue", IntPtr.Zero);
            return true;
		}
			
		private void OnRDPNetworkConnectionTypeValueChanged(RDPNetworkConnectionType newValue)
        {
			// Slower links turn off more effects: low broadband also disables themes, and WAN
			// turns composition back on. LAN, auto-detect and the Windows 7 high-broadband type
			// share the full set of effects, the bitmap cache stays enabled in every case, and
			// unlisted types leave the model untouched.
			switch (newValue)
			{
			case RDPNetworkConnectionType.BroadbandLow_200Kbps_50_0_2Mbs:
				ConnectionModel.DisableWallpaper = true;
				ConnectionModel.FontSmoothing = false;
				ConnectionModel.DesktopComposition = false;
				ConnectionModel.DisableFullWindowDrag = true;
				ConnectionModel.DisableMenuAnims = true;
				ConnectionModel.DisableThemes = true;
				ConnectionModel.DisableBitmapCache = false;
				break;
			case RDPNetworkConnectionType.BroadbandHigh_2_10Mbs:
				ConnectionModel.DisableWallpaper = true;
				ConnectionModel.FontSmoothing = false;
				ConnectionModel.DesktopComposition = false;
				ConnectionModel.DisableFullWindowDrag = true;
				ConnectionModel.DisableMenuAnims = true;
				ConnectionModel.DisableThemes = false;
                ConnectionModel.DisableBitmapCache = false;
				break;
			case RDPNetworkConnectionType.WANRTTAbove_25ms_2_10Mbps:
				ConnectionModel.DisableWallpaper = true;
				ConnectionModel.FontSmoothing = false;
				ConnectionModel.DesktopComposition = true;
				ConnectionModel.DisableFullWindowDrag = true;
				ConnectionModel.DisableMenuAnims = true;
				ConnectionModel.DisableThemes = false;
                ConnectionModel.DisableBitmapCache = false;
				break;
			case RDPNetworkConnectionType.LANsAbove_10Mbps:
				ConnectionModel.DisableWallpaper = false;
				ConnectionModel.FontSmoothing = true;
				ConnectionModel.DesktopComposition = true;
				ConnectionModel.DisableFullWindowDrag = false;
				ConnectionModel.DisableMenuAnims = false;
				ConnectionModel.DisableThemes = false;
                ConnectionModel.DisableBitmapCache = false;
				break;
			case RDPNetworkConnectionType.AutoSelect_DetectBandwidth:
				ConnectionModel.DisableWallpaper = false;
				ConnectionModel.FontSmoothing = true;
				ConnectionModel.DesktopComposition = true;
				ConnectionModel.DisableFullWindowDrag = false;
				ConnectionModel.DisableMenuAnims = false;
				ConnectionModel.DisableThemes = false;
                ConnectionModel.DisableBitmapCache = false;
				break;
			case RDPNetworkConnectionType.BBandHighListedInWindows7Experi_10Mbs:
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
	}
}
