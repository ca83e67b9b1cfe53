/*
 * Shows a dialog that counts up once a second toward closing a VPN, with a postpone button that
 * stops it. A one-second timer raises CurrentValue on the main thread until it reaches Maximum
 * (60), then stops and clicks the dialog's OK button, which is titled to close the VPN. The
 * exported key-value properties feed the view's bindings, so their setters send change notices.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VPNAutocloseConfirmationViewController")]
    public class VPNAutocloseConfirmationViewController : BaseViewController
    {
        /// <summary>
        /// These bounds are exposed as maximum and minimum. At one tick per second the count
        /// reaches 60 after about a minute, and the tick after that triggers OK.
        /// </summary>
        const int countdownTime = 60;
        const int minTime = 0;
        NSButton uxPostponeButton;
        int uxCurrentValue;
        string uxVpnName;

        readonly System.Timers.Timer uxTimer = new System.Timers.Timer(1000);

        public VPNAutocloseConfirmationViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public VPNAutocloseConfirmationViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// With no connection, VPNName stays null.
        /// </summary>
        public VPNAutocloseConfirmationViewController(Connection connection = null) : base("VPNAutocloseConfirmationViewController", NSBundle.MainBundle)
        {
            if (connection == null)
            {
                return;
            }

            VPNName = connection.Name;
        }

        [Outlet]
        HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            headerView?.Dispose();
            headerView = null;
        }

        /// <summary>
        /// The array is built on every read, so it holds the postpone button only after
        /// AwakeFromNib has created it.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { uxPostponeButton };
        [Export("currentValue")]
        public int CurrentValue
        {
            get { return uxCurrentValue; }
            set
            {
                // The Will/Did pair around the assignment lets observers bound to currentValue see
                // the new value.
                WillChangeValue("currentValue");
                uxCurrentValue = value;
                DidChangeValue("currentValue");
            }
        }

        [Export("maximum")]
        public int Maximum { get { return countdownTime; } }

        [Export("minimum")]
        public int Minimum { get { return minTime; } }

        [Export("vpnName")]
        public string VPNName
        {
            get { return uxVpnName; }
            set
            {
                WillChangeValue("vpnName");
                uxVpnName = value;
                DidChangeValue("vpnName");
            }
        }

        public new VPNAutocloseConfirmationView View => (VPNAutocloseConfirmationView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.lblVPNAutocloseConfirmation;
            headerView.Image = ImageResources.RibbonVPNLarge;

            uxPostponeButton = new NSButton
            {
                Title = UIResources.butPostpone,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13),
            };

            uxPostponeButton.SetButtonType(NSButtonType.MomentaryPushIn);
            // Postponing disables the timer before closing, so the countdown no longer advances or
            // clicks OK.
            uxPostponeButton.Activated += ButCancel_Activated;

            DialogHost.OKButton.Title = UIResources.butCloseVPN;

            uxTimer.Elapsed += UxTimer_Elapsed;
            uxTimer.Enabled = true;
        }

        void UxTimer_Elapsed(object sender, EventArgs e)
        {
            // Elapsed is raised off the main thread, so both the increment and the OK click are
            // marshalled through ThreadManager.Invoke.
            if (CurrentValue < Maximum)
            {
                // Set on the main thread, so the change notice goes out on that thread.
                ThreadManager.Invoke(new Action(() => CurrentValue++));
            }
            else
            {
                // The timer is disabled first, so later ticks don't queue another OK click.
                uxTimer.Enabled = false;
                ThreadManager.Invoke(new Action(ClickOKButton));
            }
        }

        void ButCancel_Activated(object sender, EventArgs e)
        {
            uxTimer.Enabled = false;
            DialogHost.Close();
        }

        void ClickOKButton()
        {
            DialogHost.OKButton.PerformClick(DialogHost.OKButton);
        }
    }
}
