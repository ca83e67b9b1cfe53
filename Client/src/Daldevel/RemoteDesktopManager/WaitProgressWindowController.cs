/*
 * Shows a wait window with a message, the application's large image and either a spinning
 * indicator or a determinate progress bar. The constructor taking maxProgress picks the mode: a
 * positive value makes it determinate. Determinate, MaxProgress and Progress are exported
 * properties that notify key-value observers when set. SetMessage and SetProgress store values and
 * then push them to the UI through Kernel.UIService.Invoke, while AwakeFromNib applies the stored
 * message once the outlets exist.
 */
using System;
using AppKit;
using Client;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using static Daldevel.RemoteDesktopManager.A;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaitProgressWindowController")]
    public class WaitProgressWindowController : BaseWindowController, IWaitProgressWindow
    {
        /// <summary>
        /// Number of steps that SetProgress divides the range into; with MaxProgress 1000, each
        /// step covers 5 units.
        /// </summary>
        private const int ProgressIncrements = 200;

        public WaitProgressWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WaitProgressWindowController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Leaves Determinate false, so AwakeFromNib starts the spinning indicator.
        /// </summary>
        public WaitProgressWindowController(string message) : base(c00d()[11])
        {
            _message = message;
        }

        /// <summary>
        /// With maxProgress 0 or below, the window is indeterminate and MaxProgress stays 0.
        /// </summary>
        public WaitProgressWindowController(int maxProgress = 0, string message = "Loading...") : base(c00d()[11])
        {
            this.Determinate = maxProgress > 0;

            if (this.Determinate)
            {
                this.MaxProgress = maxProgress;
            }

            _message = message;
        }

        [Outlet]
        private NSImageView imgApp { get; set; }

        [Outlet]
        private NSTextField lblLoadingMessage { get; set; }

        [Outlet]
        private NSProgressIndicator piDeterminateProgress { get; set; }

        [Outlet]
        private NSProgressIndicator piProgress { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (lblLoadingMessage != null)
            {
                lblLoadingMessage.Dispose();
                lblLoadingMessage = null;
            }

            if (piDeterminateProgress != null)
            {
                piDeterminateProgress.Dispose();
                piDeterminateProgress = null;
            }

            if (piProgress != null)
            {
                piProgress.Dispose();
                piProgress = null;
            }

            if (imgApp != null)
            {
                imgApp.Dispose();
                imgApp = null;
            }
        }

        [Export("determinate")]
        public bool Determinate
        {
            get { return _determinate; }
            set
            {
                // The WillChangeValue and DidChangeValue calls around the assignment notify
                // key-value observers; without them, observers would keep the old value.
                this.WillChangeValue(c00d()[10]);
                _determinate = value;
                this.DidChangeValue(c00d()[10]);
            }
        }

        [Export("maxProgress")]
        public int MaxProgress
        {
            get { return _maxProgress; }
            set
            {
                this.WillChangeValue(c00d()[9]);
                _maxProgress = value;
                this.DidChangeValue(c00d()[9]);
            }
        }

        [Export("progress")]
        public int Progress
        {
            get { return _progress; }
            set
            {
                this.WillChangeValue(c00d()[8]);
                _progress = value;
                this.DidChangeValue(c00d()[8]);
            }
        }

        public new WaitProgressWindow Window
        {
            get { return (WaitProgressWindow)base.Window; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Only the indeterminate indicator is animated here; the determinate bar follows
            // Progress.
            if (!this.Determinate)
            {
                this.piProgress.StartAnimation(this);
            }

            // Applies a message stored before the nib loaded, since SetMessage skips the label
            // while it is null.
            this.lblLoadingMessage.StringValue = this._message;

            this.imgApp.Image = NSImage.ImageNamed(ApplicationManager.Descriptor.ApplicationLarge.ImageName);
        }

        private bool _determinate;
        private int _maxProgress;
        private string _message = string.Empty;
        private int _progress;
        private int _percentage;

        /// <summary>
        /// Shows a new message under the bar (before the window loads, it is kept for AwakeFromNib).
        /// </summary>
        public void SetMessage(string message)
        {
            // A null message becomes empty, so the label never receives null.
            _message = message ?? string.Empty;
            Kernel.UIService.Invoke(() =>
            {
                if (this.lblLoadingMessage != null)
                {
                    this.lblLoadingMessage.StringValue = _message;
                }
            });
        }

        public void SetProgress(int progress)
        {
            var newProgress = progress;

            // Clamps into 0..MaxProgress; for example, 250 with MaxProgress 200 becomes 200.
            if (newProgress < 0)
            {
                newProgress = 0;
            }

            if (newProgress > this.MaxProgress)
            {
                newProgress = this.MaxProgress;
            }

            // Maps the clamped value onto 0..200 steps; for example, 37 of 150 gives round(49.33)
            // = 49.
            var percentage = (int)Math.Round(((double)newProgress / this._maxProgress) * ProgressIncrements);
            Action setProgressAction = () =>
            {
                this.Progress = newProgress;
                this.Window.DisplayIfNeeded();
                // Pumps the main run loop for 5 ms only when the step differs from the stored
                // _percentage or the maximum is reached, so the bar repaints without a pause on
                // every call.
                if(percentage != this._percentage || this.Progress == this.MaxProgress)
                    NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(0.005));
            };

            Kernel.UIService.Invoke(setProgressAction);

            // Stores this step for the next call's comparison; it is assigned only after Invoke
            // returns.
            this._percentage = percentage;
        }
    }
}
