/*
 * Keeps the remote desktop experience flags in step with the chosen network connection type.
 * AwakeFromNib registers key-value observation of the popup's selectedTag. ObserveValue turns each
 * new tag into an RDPNetworkConnectionType, and RDPConnectionTypeChanged writes a fixed preset of
 * seven visual-effect flags to the ViewModel. Dispose removes that observer, pairing with the
 * registration.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;

namespace SessionLogs
{
	[Register ("RemoteDesktopConnectionExperienceTabViewController")]
	public sealed class RemoteDesktopConnectionExperienceTabViewController : ConnectionEditorController
	{
		public RemoteDesktopConnectionExperienceTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RemoteDesktopConnectionExperienceTabViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the view from the nib named here in the main bundle, with the given editor
		/// context.
		/// </summary>
		public RemoteDesktopConnectionExperienceTabViewController (EditorContext context) : base (context, "RemoteDesktopConnectionExperienceTabView", Foundation.NSBundle.MainBundle)
		{
		}

		public ExperienceTabView Owner {
			// The cast throws InvalidCastException if the base owner is any other type.
			get { return (ExperienceTabView)base.Owner; }
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Asking for New makes the change dictionary carry ChangeNewKey, which ObserveValue
			// reads.
			ViewModel.popUpNetworkConnectionType.AddObserver (this, "selectedTag", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		protected override void Dispose (bool disposing)
		{
			// The observer is removed before base disposal so that no notification reaches a
			// disposed controller.
			ViewModel.popUpNetworkConnectionType.RemoveObserver (this, "selectedTag", IntPtr.Zero);
			base.Dispose (disposing);
		}

		public override void ObserveValue (NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selectedTag") {
				// Only this popup is handled here; selectedTag changes from other objects fall
				// through to the base.
				if (ViewModel.popUpNetworkConnectionType == observed) {
					var newValue = change [NSObject.ChangeNewKey] as NSNumber;
					// The value is null when the new entry is missing or is not an NSNumber; then
					// no preset is applied, but the notification is still treated as handled.
					if (newValue != null) {
						RDPConnectionTypeChanged ((RDPNetworkConnectionType)newValue.Int32Value);
					}
					return;
				}
			}
			base.ObserveValue (keyPath, observed, change, context);
		}

		void RDPConnectionTypeChanged (RDPNetworkConnectionType type)
		{
			// Each listed case sets all seven flags; an enum value not listed leaves them
			// unchanged. For example, Broadband differs from LAN only in turning FontSmoothing
			// off, and SecondaryBroadband matches CableOrDSL, as Satellite matches ModemDial.
			switch (type) {
			case RDPNetworkConnectionType.LAN:
				ViewModel.WallpaperEnabled = true;
				ViewModel.ThemesEnabled = false;
				ViewModel.MenuFadeEnabled = false;
				ViewModel.DragFullWindowEnabled = true;
				ViewModel.DesktopBackgroundEnabled = true;
				ViewModel.FontSmoothingEnabled = true;
				ViewModel.DesktopCompositionEnabled = false;
				break;

			case RDPNetworkConnectionType.Broadband:
				ViewModel.WallpaperEnabled = true;
				ViewModel.ThemesEnabled = false;
				ViewModel.MenuFadeEnabled = false;
				ViewModel.DragFullWindowEnabled = true;
				ViewModel.DesktopBackgroundEnabled = true;
				ViewModel.FontSmoothingEnabled = false;
				ViewModel.DesktopCompositionEnabled = false;
				break;

			case RDPNetworkConnectionType.SecondaryBroadband:
				ViewModel.WallpaperEnabled = true;
				ViewModel.ThemesEnabled = false;
				ViewModel.MenuFadeEnabled = true;
				ViewModel.DragFullWindowEnabled = true;
				ViewModel.DesktopBackgroundEnabled = true;
				ViewModel.FontSmoothingEnabled = false;
				ViewModel.DesktopCompositionEnabled = false;
				break;

			case RDPNetworkConnectionType.CableOrDSL:
				ViewModel.WallpaperEnabled = true;
				ViewModel.ThemesEnabled = false;
				ViewModel.MenuFadeEnabled = true;
				ViewModel.DragFullWindowEnabled = true;
				ViewModel.DesktopBackgroundEnabled = true;
				ViewModel.FontSmoothingEnabled = false;
				ViewModel.DesktopCompositionEnabled = false;
				break;

			case RDPNetworkConnectionType.Satellite:
				ViewModel.WallpaperEnabled = false;
				ViewModel.ThemesEnabled = true;
				ViewModel.MenuFadeEnabled = true;
				ViewModel.DragFullWindowEnabled = false;
				ViewModel.DesktopBackgroundEnabled = false;
				ViewModel.FontSmoothingEnabled = false;
				ViewModel.DesktopCompositionEnabled = false;
				break;

			case RDPNetworkConnectionType.ModemDial:
				ViewModel.WallpaperEnabled = false;
				ViewModel.ThemesEnabled = true;
				ViewModel.MenuFadeEnabled = true;
				ViewModel.DragFullWindowEnabled = false;
				ViewModel.DesktopBackgroundEnabled = false;
				ViewModel.FontSmoothingEnabled = false;
				ViewModel.DesktopCompositionEnabled = false;
				break;
			}
		}
	}
}
