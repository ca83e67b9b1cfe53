using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Dialog asking for the passcode configured on a connection before it is opened.
    /// </summary>
    [Register("BeforeConnectionPromptMessageViewController")]
    public class BeforeConnectionPromptMessageViewController : BaseViewController
    {
        private readonly string BeforeConnectionPasscode;
        private string question;

        public BeforeConnectionPromptMessageViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public BeforeConnectionPromptMessageViewController(Foundation.NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the "BeforeConnectionPromptMessageView" nib and keeps the message and expected
        /// passcode from the connection's events.
        /// </summary>
        public BeforeConnectionPromptMessageViewController(ConnectionEvents connectionEvents) : base("BeforeConnectionPromptMessageView", NSBundle.MainBundle)
        {
            Question = connectionEvents.BeforeConnectionPromptMessage;
            BeforeConnectionPasscode = connectionEvents.BeforeConnectionPassCode;
        }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSTextField txtPasscode { get; set; }

        [Export("question")]
        public string Question
        {
            get { return this.question; }
            set
            {
                this.question = value;
            }
        }

        public new BeforeConnectionPromptMessageView View
        {
            get
            {
                return (BeforeConnectionPromptMessageView)base.View;
            }
        }

        public override void AwakeFromNib()// I would have better put this code on view did load but my window don't appear yet --> no connection maneger
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmBeforeConnectionPromptMessage_WizardTitle;
            this.headerView.Image = ImageManager.ApplicationLarge;
        }

        public override bool OnBeforeOKClick()
        {
            // Hackish - we should use the value passed onto the ViewController completition handler instead, but I don't remember where it's actually
            // passed as not all the signature base OnBeforeOKClick do accept the Passcode parameters
            if (!this.BeforeConnectionPasscode.Equals(this.txtPasscode.StringValue)) return false;

            return base.OnBeforeOKClick();
        }

    }
}
