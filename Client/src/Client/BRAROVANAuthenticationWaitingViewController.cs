/*
 * Drives a modal waiting dialog for server authentication: a spinning progress indicator and a
 * bindable message, with the host's OK button relabelled as Cancel and its own Cancel button
 * hidden. Callers update the text with UpdateText, or switch the dialog into an error state with
 * ProcessError, which stops and hides the spinner and relabels the button Close. Pressing the
 * button raises OnCancel unless an Exception has been recorded, then closes the dialog. Close is
 * guarded by a flag, so the spinner is stopped and the host closed only once, however many paths
 * call it.
 */
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Client
{
    [Register("BRAROVANAuthenticationWaitingViewController")]
    public class BRAROVANAuthenticationWaitingViewController : BaseViewController
    {
        /// <summary>
        /// Set on the first Close call; later calls do nothing.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Text shown before any UpdateText or ProcessError call.
        /// </summary>
        private string message = UIResources.lblWaitingForDaldevelServerAuthentication;

        public BRAROVANAuthenticationWaitingViewController(NativeHandle handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public BRAROVANAuthenticationWaitingViewController(NSCoder coder) : base(coder)
        {

        }
        public BRAROVANAuthenticationWaitingViewController() : base("BRAROVANAuthenticationWaitingView", NSBundle.MainBundle)
        {

        }

        public event Action OnCancel;

        public Exception Exception { get; set; }

        public new BRAROVANAuthenticationWaitingView View => (BRAROVANAuthenticationWaitingView)base.View;

        /// <summary>
        /// Exported for key-value coding so the nib can bind a label to it; the Will/Did change
        /// calls make a setter write refresh that label.
        /// </summary>
        [Export("message")]
        string Message
        {
            get => message;
            set
            {
                WillChangeValue("message");
                message = value;
                DidChangeValue("message");
            }
        }

        [Outlet]
        NSProgressIndicator progressIndicator { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.lblCancel;
                DialogHost.CancelButton.Hidden = true;
            }

            progressIndicator.StartAnimation(this);
        }

        /// <summary>
        /// Safe to call repeatedly: only the first call stops the spinner and closes the host, with
        /// the result it was given.
        /// </summary>
        public void Close(DialogResult dialogResult)
        {
            if (!this.closed)
            {
                this.closed = true;
                progressIndicator.StopAnimation(this);
                DialogHost?.Close(dialogResult);
            }
        }

        /// <summary>
        /// Always returns false; the dialog is closed here with Cancel instead.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Cancellation is reported only while no error has been recorded; after an error the
            // button just closes the dialog.
            if (this.Exception is null)
                OnCancel?.Invoke();

            this.Close(DialogResult.Cancel);

            return false;
        }

        public void ProcessError(string description)
        {
            Message = description;

            if (DialogHost != null) DialogHost.OKButton.Title = UIResources.lblClose;

            progressIndicator.StopAnimation(this);
            progressIndicator.Hidden = true;
        }

        public void UpdateText(string text)
        {
            Message = text;
        }

        private void ReleaseDesignerOutlets()
        {
            if (progressIndicator != null)
            {
                progressIndicator.Dispose();
                progressIndicator = null;
            }
        }
    }
}
