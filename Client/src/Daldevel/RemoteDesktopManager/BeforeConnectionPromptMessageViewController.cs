/*
 * Asks the user to answer a prompt before a connection opens, and lets the dialog's OK go through
 * only on a valid answer. The constructors copy the prompt message and the pass code out of the
 * ConnectionEvents. The nib binds to the exported question, promptInput and passCodeLabel keys.
 * OnBeforeOKClick compares the typed input with the pass code, except in PromptVariable mode,
 * where any input passes.
 */
using System;

using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BeforeConnectionPromptMessageViewController")]
    public class BeforeConnectionPromptMessageViewController : BaseViewController
    {
        #pragma warning disable 0169
        #pragma warning disable 0649

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        NSTextField txtPasscode { get; set; }

        #pragma warning restore 0169
        #pragma warning restore 0649

        private readonly string passCode;
        private readonly EventMessagePromptMode promptMode;
        private string promptInput;
        private string question;   

        public BeforeConnectionPromptMessageViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BeforeConnectionPromptMessageViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Defaults to Question mode, so OK will require the typed input to match the pass code.
        /// </summary>
        public BeforeConnectionPromptMessageViewController(ConnectionEvents connectionEvents) : base("BeforeConnectionPromptMessageViewController", NSBundle.MainBundle)
        {
            this.promptMode = EventMessagePromptMode.Question;
            this.Question = connectionEvents.BeforeConnectionPromptMessage;
            this.passCode = connectionEvents.BeforeConnectionPassCode;
        }

        public BeforeConnectionPromptMessageViewController(ConnectionEvents connectionEvents, EventMessagePromptMode promptMode) : base("BeforeConnectionPromptMessageViewController", NSBundle.MainBundle)
        {
            this.promptMode = promptMode;
            this.Question = connectionEvents.BeforeConnectionPromptMessage;
            this.passCode = connectionEvents.BeforeConnectionPassCode;
        }

        [Export("question")]
        public string Question
        {
            get { return this.question; }
            set { this.question = value; }
        }

        public new BeforeConnectionPromptMessageView View
        {
            get { return (BeforeConnectionPromptMessageView)base.View; }
        }

        [Export("promptInput")]
        public string PromptInput
        {
            get { return this.promptInput; }
            // Wraps the assignment in will/did change notifications so that key-value observers,
            // such as bindings, see the new value.
            set { this.WillChangeValue("promptInput"); this.promptInput = value; this.DidChangeValue("promptInput"); }
        }

        [Export("passCodeLabel")]
        private string PassCodeLabel
        {
            get
            {
                // Every mode except PromptVariable asks for a pass code, so the label follows the
                // same split as the OK check in OnBeforeOKClick.
                if (this.promptMode != EventMessagePromptMode.PromptVariable)
                {
                    return UIResources.lblPasscode;
                }

                return UIResources.lblPromptVariableValue;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.headerView.Title = UIResources.FrmBeforeConnectionPromptMessage_WizardTitle;
            this.headerView.Image = ImageManager.ApplicationLarge;
        }

        public override bool OnBeforeOKClick()
        {
            // The base class gets the first say, and if it refuses, the input is never checked.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (this.promptMode != EventMessagePromptMode.PromptVariable)
            {
                // The comparison is exact and case-sensitive: with a pass code of "1234", the
                // input "1234 " returns false and the dialog stays open.
                if (!this.passCode.Equals(this.promptInput))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
