/*
 * Builds a VPN preferences pane with one row in which a numeric text field and a stepper are both
 * bound to the DefaultVPNRefreshPause key of this controller. Because the two controls share one
 * key, a change made in either one is pushed to the other through key-value observing. Labels
 * around them give the unit and a secondary-colored note.
 */
using CoreGraphics;

using Foundation;
using AppKit;

using Daldevel.IO;
using Daldevel.UIGrid;
using Daldevel.ADAL.Cloud;
using Daldevel.Protocols.RemoteExecutionItem;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNs;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI.Form;
using Daldevel.RemoteDesktopManager.Shared;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.Utils;
using Daldevel.Utils.CommonModel;
using Daldevel.RemoteDesktopManager.Business.MacOS;

namespace Daldevel.RemoteDesktopManager
{
	public class VPNPreferencesViewController : BasePreferencesViewController
    {
        #region Constructors

		public VPNPreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		public VPNPreferencesViewController() : base()
		{
		}

        #endregion

        #region Override Properties

		public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);

        #endregion

        #region Overrides

		public override void LoadView()
        {
            var grid = new UIGrid(150 + 210);

			var vpnBox = grid.CreateBox(UIResources.gbVPN);
            var vpnRefreshPause = vpnBox.CreateRow(32);
			var pauseLabel = new UILabelCell(UIResources.lblVPNDefaultPause, 160, true);
            // The field and the stepper take the same 0 and 180 arguments, so the two controls
            // agree on the values they accept.
            var secondText = new UINumFieldCell(60, 0, 180) { RightPadding = 1 };
            // With ContinuouslyUpdatesValue, the value is written on each edit rather than only
            // when editing ends. The NullToZeroTransformer turns an empty field into 0 instead of
            // null.
            secondText.NativeControl.Bind(new NSString("value"), this, "DefaultVPNRefreshPause", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            var secondStepper = new UIStepperCell(0, 180);
            secondStepper.NativeControl.Bind(new NSString("value"), this, "DefaultVPNRefreshPause", null);
            var secondLabel = new UILabelCell(UIResources.lblSec, 40, false) { NativeLabel = { Alignment = NSTextAlignment.Left } };
            // The note has no width argument and is aligned to the left.
            var minusOneLabel = new UILabelCell(UIResources.lblUsedIfVPNSettingIsMinusOne, false) { NativeLabel = { Alignment = NSTextAlignment.Left, TextColor = NSColor.SecondaryLabelColor } };
            vpnRefreshPause.AddCells(pauseLabel, secondText, secondStepper, secondLabel, minusOneLabel);

            View = new BaseView(new CGRect(0, 0, 600, 200));
			grid.EmbedUnder(View);
        }

        protected override void Initialize()
        {
            Title = UIResources.gbVPN;

            base.Initialize();
        }

        #endregion
    }
}
