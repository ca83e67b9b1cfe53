using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class RegistrationFreeOptionsViewController
	{
		[Outlet]
		AppKit.NSButton rbUseRDMORegistration { get; set; }

		[Outlet]
		AppKit.NSButton rbUseRegisterLater { get; set; }

		[Outlet]
		AppKit.NSButton rbUseSerial { get; set; }

		[Action ("butCreateAFreeAccountClick:")]
		partial void butCreateAFreeAccountClick (Foundation.NSObject sender);

		[Action ("butViewEnterpriseFeaturesClick:")]
		partial void butViewEnterpriseFeaturesClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (rbUseRDMORegistration != null) {
				rbUseRDMORegistration.Dispose ();
				rbUseRDMORegistration = null;
			}

			if (rbUseSerial != null) {
				rbUseSerial.Dispose ();
				rbUseSerial = null;
			}

			if (rbUseRegisterLater != null) {
				rbUseRegisterLater.Dispose ();
				rbUseRegisterLater = null;
			}
		}
	}
}
