/*
 * Builds the VPN preferences page: a single row where a numeric field and a stepper both bind to
 * the exported DefaultValue key, which reads and writes Model.VPNExistingSessionWaitTime. Both
 * controls are limited to 0 through 180 seconds. A seconds label and a caption that explains when
 * the value applies follow them.
 */
using AppKit;

using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class VPNPreferencesViewController : BasePreferencesViewController
    {
        #region Constructors

        public VPNPreferencesViewController (NSCoder coder) : base (coder)
        {
        }
        public VPNPreferencesViewController() : base()
        {
        }
        #endregion

        public override NSImage Icon
        {
            get { return NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork); }
        }

        /// <summary>
        /// The default pause as the page binds it, answered from its Model: the wait for an existing VPN session, used by
        /// an entry whose own wait is -1.
        /// </summary>
        [Export("DefaultValue")]
        public int DefaultValue { get => Model.VPNExistingSessionWaitTime; set => Model.VPNExistingSessionWaitTime = value; }

        #region NSViewController

        public override void LoadView()
        {
            var grid = new Daldevel.UIGrid.UIGrid("vpnGrid");

            var boxVPN = grid.CreateBox(UIResources.gbVPN);
            var rowVPN = boxVPN.CreateRow(32, null);

            var lblVPNDefaultPause = new UILabelCell(UIResources.lblVPNDefaultPause, 160, true);

            // The field's 0 to 180 limits match the stepper's range, so neither control can set a
            // value the other cannot show.
            var textboxPause = new UINumFieldCell(width: 60, minValue: 0, maxValue: 180)
            {
                RightPadding = 1
            };
            // ContinuouslyUpdatesValue writes each edit to DefaultValue as it is typed, rather
            // than only when editing ends.
            textboxPause.NativeControl.Bind("value", this, "DefaultValue", new NSObjectExtensions.BindingOptions() { 

                ValueTransformer = new NullToZeroTransformer(), 
                ContinuouslyUpdatesValue = true });

            var stepper = new UIStepperCell(0, 180);
            // The stepper binds the same key with no value transformer.
            stepper.NativeControl.Bind("value", this, "DefaultValue", null);

            var lblSec = new UILabelCell(UIResources.lblSec, 40, false);
            lblSec.NativeLabel.Alignment = NSTextAlignment.Left;

            var lblCaption = new UILabelCell(UIResources.lblUsedIfVPNSettingIsMinusOne, false);
            lblCaption.NativeLabel.Alignment = NSTextAlignment.Left;
            // The caption is drawn in the secondary label color, separate from the controls.
            lblCaption.NativeLabel.TextColor = NSColor.SecondaryLabelColor;

            rowVPN.AddCells(lblVPNDefaultPause, textboxPause, stepper, lblSec, lblCaption);

            // The grid is embedded under a 600 by 200 base view.
            View = new BaseView(new CGRect(0, 0, 600, 200));
            var scrollview = grid.EmbedUnder(View);
        }

        #endregion

        protected override void Initialize()
        {
            // The title is set before base initialization runs.
            Title = UIResources.gbVPN;

            base.Initialize();
        }
    }
}
