/*
 * Backs a dialog that waits a given number of seconds for a VPN, showing a custom or default
 * message and a remaining-seconds label. The constructor stores the wait time. AwakeFromNib
 * disables Cancel and starts a one-second timer, and each tick advances PassedTime through
 * ThreadManager until it reaches MaxTime. At that point the host is closed with OK. Pressing OK
 * earlier stops the timer through OnBeforeOKClick, provided the base allows the click.
 */
using System;
using AppKit;
using Client;
using Foundation;
using System.Timers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaitingForVPNViewController")]
	public partial class WaitingForVPNViewController : BaseViewController
	{
        #region Variables

        private const int MIN_TIME = 0;
        private readonly string _customMessage;
        private int _maxTime;
        private int _passedTime;

        #endregion

        private readonly Timer _timer = new Timer(1000);

		public WaitingForVPNViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaitingForVPNViewController(NSCoder coder)
			: base(coder)
		{
		}

		/// <summary>
		/// waitTime is the number of one-second ticks before the dialog closes by itself; a null or
		/// empty customMessage falls back to the default text.
		/// </summary>
		public WaitingForVPNViewController(int waitTime, string customMessage = null) : base("WaitingForVPNView", NSBundle.MainBundle)
        {
            _maxTime = waitTime;
            this._customMessage = customMessage;
        }
        #region Properties

        [Export("maxTime")]
        public int MaxTime
        {
            get { return _maxTime; }
            set
            {
                this.WillChangeValue("maxTime");
                // remainingTime is derived from maxTime, so both keys are announced together.
                this.WillChangeValue("remainingTime");

                _maxTime = value;

                this.DidChangeValue("maxTime");
                this.DidChangeValue("remainingTime");
            }
        }

        [Export("minTime")]
        public int MinTime
        {
            get { return MIN_TIME; }
        }

        [Export("passedTime")]
        public int PassedTime
        {
            get { return _passedTime; }
            set
            {
                this.WillChangeValue("passedTime");
                // PassedTime also feeds remainingTime, so observers of that key are notified as
                // well.
                this.WillChangeValue("remainingTime");

                _passedTime = value;

                this.DidChangeValue("passedTime");
                this.DidChangeValue("remainingTime");
            }
        }

        [Export("remainingTime")]
	    public string RemainingTime => (MaxTime - _passedTime) + " s remaining";

	    [Export("message")]
	    private string Message => !string.IsNullOrEmpty(this._customMessage)
	        ? this._customMessage
	        : UIResources.lblWaitingForVPNText;

        public new WaitingForVPNView View
        {
            get
            {
                return (WaitingForVPNView)base.View;
            }
        }
        #endregion

#region Events

        void TimerEvent(object sender, EventArgs e)
        {
            // With a wait time of 0 or less, the first tick already takes the close branch.
            if (_passedTime < _maxTime)
            {
                ThreadManager.Invoke(() => PassedTime++, false, false);
            }
            else
            {
                // Stopping the timer before the close keeps later ticks from closing the host
                // again.
                _timer.Enabled = false;
                ThreadManager.Invoke(() =>
                {
                    this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
                }, false, false);
            }
        }
        #endregion
        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Cancel is made transparent and disabled, so only OK, relabelled to close now, can
            // end the wait early.
            this.DialogHost.CancelButton.Transparent = true;
            this.DialogHost.CancelButton.Enabled = false;
            this.DialogHost.OKButton.Title = UIResources.butCloseNow;
            this._timer.Elapsed += TimerEvent;
            this._timer.Enabled = true;
        }

        public override bool OnBeforeOKClick()
		{
            if (base.OnBeforeOKClick())
            {
                this._timer.Stop();
                return true;
            }
            else
                return false;
		}
		#endregion
	}
}
