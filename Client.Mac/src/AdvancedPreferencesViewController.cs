/*
 * Drives the advanced preferences page. It edits the shared Model's debug level through a sheet
 * dialog, and shows a restart notice when the offline engine option changes. It also exposes a
 * bindable flag saying a restart is required. On close it copies the auto-go-offline option into
 * NetworkHelper, and from Big Sur on it shows a system symbol as its icon.
 */
using System;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using AppKit;
using System.Windows.Forms;
using static Client.BigSurHelper;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedPreferencesViewController")]
	public partial class AdvancedPreferencesViewController : BasePreferencesViewController
	{
		[Export("initWithCoder:")]
		public AdvancedPreferencesViewController(Foundation.NSCoder coder) : base(coder)
		{

		}

		public AdvancedPreferencesViewController() : base(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12685))
		{
		}

		[Outlet]
		AppKit.NSTextField txtNextRestart { get; set; }

		[Action("butFlagsClick:")]
		void butFlagsClick(NSObject sender)
		{
			var c = new DebugLevelViewController();
			// Model keeps the debug level as an int, so it is cast to the enum for the dialog here
			// and cast back when the dialog result is stored.
			c.DebugLevel = (DebugLevel)this.Model.DebugLevel;
			// Any result other than OK, such as a cancelled sheet, returns early and leaves
			// Model.DebugLevel untouched.
			if (DialogHelper.RunSheetForController((BaseViewController)c, this.View.Window) != DialogResult.OK)
			{
				return;
			}

			this.Model.DebugLevel = (int)c.DebugLevel;
		}

		[Action("cbOfflineEngine_Changed:")]
		void cbOfflineEngineChanged(NSObject sender)
		{
			// This method only ever shows the notice and never hides it.
			this.txtNextRestart.Hidden = false;
		}

		private void ReleaseDesignerOutlets()
		{
			// The null check keeps a second release, or a release before the nib loads, from
			// disposing a missing outlet.
			if (txtNextRestart != null)
			{
				txtNextRestart.Dispose();
				txtNextRestart = null;
			}
		}

		public override NSImage Icon
		{
			get
			{
				// On Big Sur and later the bundled image is replaced by the system "wrench"
				// symbol.
				if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
					return GetSystemSymbol("wrench", null);

				return Daldevel.RemoteDesktopManager.Managers.ImageResources.PreferencesToolsLarge;
			}
		}

		bool restartRequiredForAUGS;
		[Export("restartRequiredForAUGS")]
		public bool RestartRequiredForAUGS
		{
			get { return restartRequiredForAUGS; }
			set
			{
				// Wrapping the assignment in Will/DidChangeValue lets Cocoa bindings observing the
				// exported key see the change, so the key string must match the Export name.
				this.WillChangeValue("restartRequiredForAUGS");
				restartRequiredForAUGS = value;
				this.DidChangeValue("restartRequiredForAUGS");
			}
		}

		public new AdvancedPreferencesView View
		{
			get { return (AdvancedPreferencesView)base.View; }
		}

		public override void OnClose()
		{
			base.OnClose();
			// This runs after base.OnClose, so NetworkHelper gets the option value as it stands
			// when the page closes.
			NetworkHelper.GoOfflineOnNetworkChange = OptionManager.Options.AutoGoOfflineOnNetworkChange;
		}

		protected override void Initialize()
		{
			this.Title = Properties.UIResources.gbAdvanced;
			base.Initialize();
		}
	}
}
