/*
 * Shows an exception in a modal Cocoa window, with a read-only text view that can be expanded to
 * the full exception chain, and lets the user send an error report. AwakeFromNib sets up the
 * header and builds ErrorDetail from the exception and all of its inner exceptions. The exported
 * properties raise key-value change notifications so observers see their changes. Sending builds a
 * report holding the data source type, runs RDMOManager.SendErrorMessage on a new thread, then
 * posts the status back to the main thread. Closing hides the window and stops the modal loop.
 */
using System;
using AppKit;
using Client;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ErrorWindowController")]
    public class ErrorWindowController : BaseWindowController
    {
        /// <summary>
        /// Set only by the exception constructor; the handle and coder constructors leave it null,
        /// which ExceptionMessage allows for.
        /// </summary>
        private readonly Exception _exception;
        private NSString _errorDetail;
        private bool _reportSending;
        private bool _reportSent;
        private bool _showErrorDetail;

		public ErrorWindowController(nint handle) : base(handle) { }
        [Export("initWithCoder:")]
        public ErrorWindowController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the "ErrorWindow" nib and keeps the exception for AwakeFromNib to format.
        /// </summary>
        public ErrorWindowController(Exception exception) : base("ErrorWindow")
        {
            _exception = exception;
        }

        [Export("errorDetail")]
        public NSString ErrorDetail
        {
            get => _errorDetail;
            set
            {
                // Notifies observers only when the new value differs, so assigning the same value
                // again raises no change events.
                if (value != _errorDetail)
                {
                    WillChangeValue("errorDetail");
                    _errorDetail = value;
                    DidChangeValue("errorDetail");
                }
            }
        }

        [Export("exceptionMessage")]
        public string ExceptionMessage => _exception == null || String.IsNullOrWhiteSpace(_exception.Message) ? string.Empty : _exception.Message;

        [Export("reportSending")]
        public bool ReportSending
        {
            get => _reportSending;
            set
            {
                if (value != _reportSending)
                {
                    WillChangeValue("reportSending");
                    _reportSending = value;
                    DidChangeValue("reportSending");
                }

            }
        }

        [Export("reportSent")]
        public bool ReportSent
        {
            get => _reportSent;
            set
            {
                if (value != _reportSent)
                {
                    WillChangeValue("reportSent");
                    _reportSent = value;
                    DidChangeValue("reportSent");
                }

            }
        }

        [Export("showErrorDetail")]
        public bool ShowErrorDetail
        {
            get => _showErrorDetail;
            set
            {
                // Unlike the other setters, this one notifies on every assignment, even when the
                // value does not change.
                WillChangeValue("showErrorDetail");
                _showErrorDetail = value;
                DidChangeValue("showErrorDetail");
            }
        }

        /// <summary>
        /// Hides the base Window with the typed ErrorWindow; the cast throws InvalidCastException
        /// if the loaded window is some other class.
        /// </summary>
        public new ErrorWindow Window => (ErrorWindow)base.Window;

        public override void AwakeFromNib()
        {
            hvHeaderView.Image = ImageResources.WarningLarge;
            hvHeaderView.Title = UIResources.lblAnUnexpectedErrorHasOccured;
            // The delegate refuses every edit, so the user cannot change the detail text.
            txtErrorDetail.Delegate = new MyTextViewDelegate();
            
            ErrorDetail = GetFullException(_exception).ToNSString();

            base.AwakeFromNib();
        }

        /// <summary>
        /// Recurses down InnerException, outermost first, writing one "TypeName: message" line plus
        /// the stack trace per level, with a blank line between levels. An
        /// InvalidOperationException that wraps an IOException gives two such blocks, the
        /// IOException second.
        /// </summary>
        private string GetFullException(Exception ex)
        {
            string exceptions = $"{ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}";
            if (ex.InnerException != null)
                exceptions += $"\n\n{GetFullException(ex.InnerException)}";
            return exceptions;
        }

        private string GetCompleteErrorMessage()
        {
            string dsname = string.Empty;

	        // With no data source the type name stays empty, but the "DataSourceType" heading is
	        // still written.
	        if (Kernel.ConnectionService.DataSource != null)
				dsname = Kernel.ConnectionService.DataSource.DataSourceType.ToString();

            var msg = "DataSourceType : \n" + dsname + "\n\n Errors : \n" + ErrorDetail + "\n\n Extra Informations\n\n";

            return msg;
        }

        [Outlet]
        private NSButton butClose { get; set; }

        [Outlet]
        private NSButton butSendReport { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTextField lblReportStatus { get; set; }

        [Outlet]
        private NSProgressIndicator progReportSending { get; set; }

        [Outlet]
        private NSScrollView scrollErrorDetail { get; set; }

        [Outlet]
        private NSTextView txtErrorDetail { get; set; }

        [Action("butClose_Click:")]
        private void butClose_Click(NSObject sender)
        {
            // Hides and closes the window, then ends the application's current modal loop so the
            // code that ran this window modally can go on.
            Window.OrderOut(sender);
            Window.Close();
            NSApplication.SharedApplication.StopModal();
        }

        [Action("butExpandErrorDetail_Click:")]
        private void butExpandErrorDetail_Click(NSObject sender)
        {
            // Expanding grows the window by 200 points, split evenly above and below. A window at
            // y=300 with height 250 becomes y=200 with height 450. Collapsing does the reverse,
            // and the scroll view's height moves between 0 and 200.
            const float heightOffset = 200;

            // The toggle button's On state decides both the direction and the height of the scroll
            // view.
            ShowErrorDetail = ((NSButton)sender).State == NSCellStateValue.On;
            var height = ShowErrorDetail ? heightOffset : 0;
            NSAnimationContext.RunAnimation(context =>
            {
                // A 0.2-second linear animation with an empty completion handler.
                context.Duration = 0.2;
                context.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
                ((NSView)scrollErrorDetail.Animator).Frame = new CGRect(scrollErrorDetail.Frame.X, scrollErrorDetail.Frame.Y, scrollErrorDetail.Frame.Width, height);
                ((NSWindow)Window.Animator).SetFrame(new CGRect(Window.Frame.X, ShowErrorDetail ? Window.Frame.Y - (heightOffset / 2) : Window.Frame.Y + (heightOffset / 2), Window.Frame.Width, ShowErrorDetail ? Window.Frame.Height + heightOffset : Window.Frame.Height - heightOffset), true);
            }, () => { });
        }

        [Action("butSendReport_Click:")]
        private void butSendReport_Click(NSObject sender)
        {
            // Set before the thread starts; the finally block always clears it on the main thread.
            ReportSending = true;
            string lblStatus = string.Empty;

            // Built on the calling thread before the worker starts, because it reads ErrorDetail.
            var id = GetCompleteErrorMessage();

            new System.Threading.Thread(() =>
            {
                try
                {
                    // The send runs through ThreadManager.Invoke, and ReportSent follows the
                    // result returned by SendErrorMessage.
                    bool sent = false;
                    // sent and lblStatus are captured variables written inside the delegate; the
                    // values read after Invoke are whatever the delegate had stored by then.
                    ThreadManager.Invoke(() =>
                    {
	                    sent = RDMOManager.SendErrorMessage(id, string.Empty);
	                    if (sent)
		                    lblStatus = MsgResources.YourErrorMessageWasSentToUsThankYou;
	                    else
		                    lblStatus = "";
                    }, false, false);

                    InvokeOnMainThread(() => ReportSent = sent);
                }
                catch (Exception ex2)
                {
                    // On any exception the status text is cleared, the error is logged and
                    // ReportSent is set to false.
                    lblStatus = "";
                    LogManager.LogError(ex2);
                    InvokeOnMainThread(() => ReportSent = false);
                }
                finally
                {
                    // Runs on success and on failure alike. The status label is updated and
                    // ReportSending is cleared through InvokeOnMainThread, since these touch the
                    // view and the observed properties.
                    InvokeOnMainThread(() => lblReportStatus.StringValue = lblStatus);
                    InvokeOnMainThread(() => ReportSending = false);
                }

            }).Start();
        }

        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks let this run more than once
        /// without disposing anything twice.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (scrollErrorDetail != null)
            {
                scrollErrorDetail.Dispose();
                scrollErrorDetail = null;
            }

            if (txtErrorDetail != null)
            {
                txtErrorDetail.Dispose();
                txtErrorDetail = null;
            }

            if (butClose != null)
            {
                butClose.Dispose();
                butClose = null;
            }

            if (progReportSending != null)
            {
                progReportSending.Dispose();
                progReportSending = null;
            }

            if (lblReportStatus != null)
            {
                lblReportStatus.Dispose();
                lblReportStatus = null;
            }

            if (butSendReport != null)
            {
                butSendReport.Dispose();
                butSendReport = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        /// <summary>
        /// Returning false from both the single-range and multi-range checks rejects typing,
        /// pasting and edits across several selections.
        /// </summary>
        private class MyTextViewDelegate : NSTextViewDelegate
        {
            public MyTextViewDelegate()
            {
            }


            public override bool ShouldChangeTextInRange(NSTextView textView, NSRange affectedCharRange, string replacementString)
            {
                return false;
            }

            public override bool ShouldChangeTextInRanges(NSTextView textView, NSValue[] affectedRanges, string[] replacementStrings)
            {
                return false;
            }
        }
    }
}
