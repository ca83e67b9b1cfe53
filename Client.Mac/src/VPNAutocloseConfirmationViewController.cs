/*
 * Backs a confirmation dialog that counts up from 0 to 60 seconds and then clicks the host's OK
 * button, which is labelled to close the VPN. AwakeFromNib sets the header, builds a Postpone
 * button exposed through AdditionalDialogControls, and starts a one-second timer. Each tick
 * arrives on a timer thread, so it hands the counter update or the OK click to ThreadManager.
 * Postpone stops the timer and closes the dialog without clicking OK. CurrentValue, Maximum and
 * Minimum are exported so a bound progress control can show the count.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Controls;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VPNAutocloseConfirmationViewController")]
	public partial class VPNAutocloseConfirmationViewController : BaseViewController
	{
        /// <summary>
        /// Seconds before the automatic OK click, since the timer fires once a second and each tick
        /// adds one.
        /// </summary>
        private const int MAX_TIME = 60; // 1 minute
        private const int MIN_TIME = 0;

        private NSButton _bottomButton;
        /// <summary>
        /// Raises Elapsed every 1000 ms on a thread-pool thread, which is why TimerEvent passes UI
        /// work to ThreadManager.
        /// </summary>
        private readonly Timer _timer = new Timer(1000);

        #region Variables

        private int     currentValue;
	    private string  _vpnName;

	    #endregion
        
		public VPNAutocloseConfirmationViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public VPNAutocloseConfirmationViewController(NSCoder coder)
			: base(coder)
		{
		}

		public VPNAutocloseConfirmationViewController(Connection connection = null) : base("VPNAutocloseConfirmationView", NSBundle.MainBundle)
        {
	        // Without a connection, VPNName stays null.
	        if (connection == null)
		        return;
	        
            VPNName = connection.Name;
        }
        
        [Outlet]
        private HeaderView headerView { get; set; }

        #region Functions

        /// <summary>
        /// _bottomButton is only created in AwakeFromNib, so before then this yields an array
        /// holding null.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new [] { this._bottomButton };

        #endregion

        #region Properties

        [Export("currentValue")]
		public int CurrentValue
		{
			get { return currentValue; }
			set
			{
				this.WillChangeValue("currentValue");

				currentValue = value;

				this.DidChangeValue("currentValue");
			}
		}

        [Export("maximum")]
        public int Maximum
        {
            get { return MAX_TIME; }
        }

        [Export("minimum")]
        public int Minimum
        {
            get { return MIN_TIME; }
        }

        [Export("vpnName")]
        public string VPNName
        {
            get { return _vpnName; }
            set
            {
                this.WillChangeValue("vpnName");

                _vpnName = value;

                this.DidChangeValue("vpnName");
            }
        }

        public new VPNAutocloseConfirmationView View
        {
            get
            {
                return (VPNAutocloseConfirmationView)base.View;
            }
        }

        #endregion
        
        #region Events

        /// <summary>
        /// Example: with CurrentValue at 59 a tick raises it to 60; the next tick finds 60 not
        /// below 60, disables the timer and clicks OK.
        /// </summary>
        void TimerEvent(object sender, EventArgs e)
        {
            if (CurrentValue < Maximum)
                ThreadManager.Invoke(() => CurrentValue++, false, false);
            else
            {
                // Disabling the timer before the click keeps later ticks from clicking OK again.
                this._timer.Enabled = false;

                ThreadManager.Invoke(() => this.DialogHost.OKButton.PerformClick(this.DialogHost.OKButton),
                    false, false);
            }
        }
        
        void PostponeVPN(object sender, EventArgs e)
        {
	        // Postponing stops the countdown and closes the dialog without the OK click, so the
	        // VPN stays open.
	        this._timer.Enabled = false;
	        this.DialogHost.Close();
        }
        
        #endregion
        
        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.lblVPNAutocloseConfirmation;
            this.headerView.Image = ImageResources.RibbonVPNLarge;

            this._bottomButton = new NSButton()
            {
                Title = UIResources.butPostpone,
                BezelStyle = NSBezelStyle.Rounded,
                Font = NSFont.SystemFontOfSize(13),
                Bordered = true
            };
            this._bottomButton.SetButtonType(NSButtonType.MomentaryPushIn);
            this._bottomButton.Activated += PostponeVPN;

            this.DialogHost.OKButton.Title = UIResources.butCloseVPN;
            this._timer.Elapsed += TimerEvent;
            this._timer.Enabled = true;
        }
        #endregion
    }
}
