/*
 * Shows a wait dialog that counts seconds up to a given limit and then closes itself with an OK
 * result. OK, titled close now, ends it early, and Cancel is hidden and disabled. A one-second
 * timer raises PassedTime on the main thread; the setter also announces remainingTime, which is
 * derived from it, so bound labels update together.
 */
using System;
using System.Timers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaitingForVPNViewController")]
    public class WaitingForVPNViewController : BaseViewController
    {
        const int minTime = 0;
        readonly string uxMessage;
        int uxMaxTime;
        int uxPassedTime;

        readonly System.Timers.Timer uxTimer = new System.Timers.Timer(1000);

        public WaitingForVPNViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public WaitingForVPNViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// waitTime counts timer ticks, that is seconds. customMessage replaces the default text
        /// when it is non-empty.
        /// </summary>
        public WaitingForVPNViewController(int waitTime, string customMessage = null) : base("WaitingForVPNViewController", NSBundle.MainBundle)
        {
            uxMaxTime = waitTime;
            uxMessage = customMessage;
        }

        public new WaitingForVPNView View => (WaitingForVPNView)base.View;

        [Export("message")]
        string Message => !string.IsNullOrEmpty(uxMessage) ? uxMessage : UIResources.lblWaitingForVPNText;

        [Export("maxTime")]
        public int MaxTime
        {
            get { return uxMaxTime; }
            set
            {
                WillChangeValue("maxTime");
                uxMaxTime = value;
                DidChangeValue("maxTime");
            }
        }

        [Export("minTime")]
        public int MinTime => minTime;

        [Export("passedTime")]
        public int PassedTime
        {
            get { return uxPassedTime; }
            set
            {
                WillChangeValue("passedTime");
                // remainingTime is computed from uxPassedTime, so it gets its own change notice
                // around the same assignment.
                WillChangeValue("remainingTime");
                uxPassedTime = value;
                DidChangeValue("passedTime");
                DidChangeValue("remainingTime");
            }
        }

        [Export("remainingTime")]
        public string RemainingTime => (MaxTime - uxPassedTime) + " s";

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            DialogHost.CancelButton.Transparent = true;
            DialogHost.CancelButton.Enabled = false;
            DialogHost.OKButton.Title = UIResources.butCloseNow;

            uxTimer.Elapsed += UxTimer_Elapsed;
            uxTimer.Enabled = true;
        }
        
        public override bool OnBeforeOKClick()
        {
            // The timer stops only when the base allows the OK click, so a refused click leaves
            // the countdown running.
            if (base.OnBeforeOKClick())
            {
                uxTimer.Stop();
                return true;
            }

            return false;
        }

        void UxTimer_Elapsed(object sender, EventArgs e)
        {
            if (PassedTime < MaxTime)
            {
                ThreadManager.Invoke(new Action(() => PassedTime++));
            }
            else
            {
                uxTimer.Enabled = false;
                // The close runs on the main thread and is skipped if DialogHost is null at that
                // point.
                ThreadManager.Invoke(new Action(() =>
                {
                    if (DialogHost != null)
                        DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }));
            }
        }
    }
}
