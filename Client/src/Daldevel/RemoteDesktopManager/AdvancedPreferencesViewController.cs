/*
 * Controller for the advanced preferences pane. It edits the shared Model's debug level through a
 * modal sheet and shows a restart notice when the offline-engine option changes. It also exposes
 * an observable restart flag, and when the pane closes it copies the auto-go-offline option into
 * NetworkHelper.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.UniversalWiseGuy.Global;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedPreferencesViewController")]
    public class AdvancedPreferencesViewController : BasePreferencesViewController
    {
        private bool restartRequiredForAUGS;

        public AdvancedPreferencesViewController(NSCoder coder) : base(coder)
        {
            
        }

		public AdvancedPreferencesViewController() : base("AdvancedPreferencesViewController")
		{
		}

        /// <summary>
        /// The setter wraps the assignment in WillChangeValue/DidChangeValue so that key-value
        /// observers and bindings on "restartRequiredForAUGS" see the change. That key string must
        /// match the Export name.
        /// </summary>
        [Export("restartRequiredForAUGS")]
        public bool RestartRequiredForAUGS
        {
			get
			{
                return restartRequiredForAUGS;
			}
			set
			{
                WillChangeValue("restartRequiredForAUGS");

                restartRequiredForAUGS = value;

                DidChangeValue("restartRequiredForAUGS");
            }
        }

		public AdvancedPreferencesView View
		{
			get
			{
				return (AdvancedPreferencesView)base.View;
			}
		}

		[Outlet]
		NSTextField txtNextRestart { get; set; }

		[Action("butFlagsClick:")]
		private void butFlagsClick(NSObject sender)
		{
			var controller = new DebugLevelViewController();
			// The model keeps the debug level as an int, so it is cast to the enum here and back
			// again below. Cancelling the sheet leaves the model unchanged.
			controller.DebugLevel = (DebugLevel)Model.DebugLevel;
			if (DialogHelper.RunSheetForController(controller, View.Window) == DialogResult.OK)
			{
                Model.DebugLevel = (int)controller.DebugLevel;
            }
        }

		[Action("cbOfflineEngine_Changed:")]
		private void comOption_Changed(Foundation.NSObject sender)
		{
            // Only shows the label; nothing in this class hides it again.
            txtNextRestart.Hidden = false;
		}

		void ReleaseDesignerOutlets()
		{
			// The null check makes a second release do nothing.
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
				// On Big Sur or later the icon is the system "gear" symbol; older systems use the
				// bundled image.
				if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
				{
					return BigSurHelper.GetSystemSymbol("gear");
				}

				return ImageResources.PreferencesToolsLarge; 
			}
		}

		public override void OnClose()
        {
			base.OnClose();

            // Runs after the base close so NetworkHelper's runtime flag matches the current option
            // value.
            NetworkHelper.GoOfflineOnNetworkChange = OptionManager.Options.AutoGoOfflineOnNetworkChange;

		}

        protected override void Initialize()
        {
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbAdvanced;
			base.Initialize();

		}
	}
}
