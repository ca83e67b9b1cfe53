/*
 * Shows a small progress view while a recording starts: a spinner, an icon and a label. The
 * dialog's OK button is relabelled Cancel and its own Cancel button is hidden. LoadView runs
 * RecorderManager.StartRecording on a background task and stores the result in CanProceed. It then
 * closes the dialog with OK on the UI thread, unless the user has already cancelled.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using RecorderManager = Daldevel.RemoteDesktopManager.RecorderManager;

namespace Client
{
    public class RemoteRecordingResolvingViewController : BaseViewController
    {
        private readonly IRecordingViewController controller;
        private readonly (bool gatewayEnabled, string accessToken) gatewayAnswer; 
        
        public RemoteRecordingResolvingViewController(ConnectionEngine engine, IRecordingViewController controller, (bool gatewayEnabled, string accessToken) gatewayAnswer) : base(engine)
        {
            this.controller = controller;
            this.gatewayAnswer = gatewayAnswer;
        }
        
        /// <summary>
        /// Stays false until StartRecording returns, so a dialog cancelled before then reports
        /// false at that point.
        /// </summary>
        public bool CanProceed { get; private set; }

        /// <summary>
        /// Set when the user cancels; the background task checks it so that it does not close the
        /// dialog a second time.
        /// </summary>
        private bool isClosed = false;
       
        public override void LoadView()
        {
            // Buttons
            if (DialogHost != null)
            {
                // The OK button becomes the only visible button and is titled Cancel, so
                // OnBeforeOKClick is where cancellation is handled.
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblCancel;
            }

            PreferredContentSize = new CGSize(400, 72);

            LoadView(new CGRect(new CGPoint(0, 0), PreferredContentSize));

            var speenWheel = new NSProgressIndicator(new CGRect(20, 20, 32, 32));
            speenWheel.ControlSize = NSControlSize.Regular;
            speenWheel.Style = NSProgressIndicatorStyle.Spinning;
            this.View.AddSubview(speenWheel);
            
            speenWheel.StartAnimation(null);
            
            var imageView = new NSImageView(new CGRect(60, 20, 32, 32));
            imageView.Image = ImageResources.DashboardCertificateLarge;
            this.View.AddSubview(imageView);
            
            var label = new NSTextField(new CGRect(100, 28, 280, 16));
            label.StringValue = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuStartRecording;
            label.Editable = false;
            label.Selectable = false;
            label.Bordered = false;
            label.DrawsBackground = false;
            this.View.AddSubview(label);

            Task.Run(() =>
            {
                CanProceed = RecorderManager.StartRecording(controller);
                
                if (!isClosed)
                {
                    // Closing has to happen on the UI thread, so the task hands it to
                    // ThreadManager.Invoke.
                    ThreadManager.Invoke(() =>
                    {
                        DialogHost?.Close(DialogResult.OK);
                    });
                }
            });
        }
        
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Closes with Cancel rather than OK, so the result tells a user cancel apart from a
            // finished start.
            DialogHost?.Close(DialogResult.Cancel);

            isClosed = true;
            
            return true;
        }
    }
}
