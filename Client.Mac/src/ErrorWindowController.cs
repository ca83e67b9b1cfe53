/*
 * Shows an unexpected error in a window with a warning header, the full exception chain as
 * bindable ErrorDetail text, and buttons to expand that text, close the window or send a report.
 * Exported properties raise key-value notifications so interface bindings follow them.
 * ReportSending and ReportSent track a report that is sent from a worker thread, with its outcome
 * written back on the main thread. Closing also stops the application's modal loop, so the window
 * is meant to run modally.
 */
using System;
using System.Threading;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ErrorWindowController")]
	public class ErrorWindowController : BaseWindowController
    {
        /// <summary>
        /// The exception being shown; only the exception constructor sets it, and the handle and
        /// coder constructors leave it null.
        /// </summary>
        private readonly Exception exception; 
		
        public ErrorWindowController(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public ErrorWindowController(NSCoder coder) : base(coder)
        {
            
        }

        public ErrorWindowController(Exception exception) : base("ErrorWindow")
        {
            this.exception = exception;
        }

        #region UI Properties

        [Outlet]
		private NSButton butClose { get; set; }
		
		[Outlet]
		private NSButton butSendReport { get; set; }
		
		[Outlet]
		private HeaderView  hvHeaderView { get; set; }
		
		[Outlet]
		private NSTextField lblReportStatus { get; set; }
		
		[Outlet]
		private NSProgressIndicator progReportSending { get; set; }
		
		[Outlet]
		private NSScrollView scrollErrorDetail { get; set; }
		
		[Outlet]
		private NSTextView txtErrorDetail { get; set; }

		#endregion

		#region Actions

		[Action("butClose_Click:")]
		private void butClose_Click(Foundation.NSObject sender)
		{
		    // Hides the window, closes it, then ends the modal loop so the code that started it
		    // carries on.
		    Window.OrderOut(sender);
		    Window.Close();
		    NSApplication.SharedApplication.StopModal();
		}

		[Action("butExpandErrorDetail_Click:")]
		private void butExpandErrorDetail_Click(Foundation.NSObject sender)
		{
		    const float expandSize = 200;
		    
            // The sender is a toggle button whose On state means the details are shown;
            // ShowErrorDetail is set before the animation so bindings update at once.
            bool showDetail = ((NSButton)sender).State == NSCellStateValue.On;
		    ShowErrorDetail = showDetail;
		    
            var newHeight = showDetail ? expandSize : 0;

		    // Both frames animate together over 0.2 seconds at a linear pace. The scroll view
		    // height goes to 200 or 0, and the window gains or loses 200 while its Y moves by half
		    // that. For a window at Y 300 with height 400, expanding gives Y 200 and height 600,
		    // so the top edge rises from 700 to 800 and the window grows evenly up and down. The
		    // completion handler does nothing.
		    NSAnimationContext.RunAnimation(context =>
		    {
		        context.Duration = 0.2;
		        context.TimingFunction = CoreAnimation.CAMediaTimingFunction.FromName(CoreAnimation.CAMediaTimingFunction.Linear);
                ((NSView)scrollErrorDetail.Animator).Frame = new CoreGraphics.CGRect( scrollErrorDetail.Frame.X, scrollErrorDetail.Frame.Y, scrollErrorDetail.Frame.Width, newHeight);
                ((NSWindow)Window.Animator).SetFrame(new CoreGraphics.CGRect(Window.Frame.X, showDetail? Window.Frame.Y - (expandSize / 2) : Window.Frame.Y + (expandSize / 2),Window.Frame.Width, showDetail? Window.Frame.Height + expandSize : Window.Frame.Height - expandSize), true);
            }, () =>
		    {
		    });
		}
		
		[Action("butSendReport_Click:")]
		private void butSendReport_Click(Foundation.NSObject sender)
		{
		    // The finally block below clears ReportSending on the main thread whatever the
		    // outcome.
		    ReportSending = true;
		    string report = string.Empty;

		    // Built on the calling thread before the worker starts, so the worker never reads
		    // ErrorDetail.
		    string reportInfo = GetReportInfo();
		    
		    new Thread(() =>
		    {
		        try
		        {
		            bool sent = false;
		            // sent and report are filled inside this delegate and read after it returns.
		            ThreadManager.Invoke(() =>
		            {
		                sent = RDMOManager.SendErrorMessage(reportInfo, string.Empty);
		                if (sent)
		                    report = MsgResources.YourErrorMessageWasSentToUsThankYou;
		                else
		                    report = "Error: Report failed"; 
		            }, false, false);
		            
		            // ReportSent follows the result returned by SendErrorMessage.
		            InvokeOnMainThread(() => ReportSent = sent);
		        }
		        catch (Exception ex)
		        {
                    // An exception on the send path gives the same failure text, is logged, and
                    // clears ReportSent.
                    report = "Error: Report failed";
		            LogManager.LogError(ex);
		            
		            InvokeOnMainThread(() => ReportSent = false);
		        }
		        finally
		        {
		            // These go through InvokeOnMainThread because this code runs on the worker
		            // thread.
		            InvokeOnMainThread(() => lblReportStatus.StringValue = report);
		            InvokeOnMainThread(() => ReportSending = false);
                }
		        
		    }).Start();
		}

        #endregion

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so a repeated call does nothing.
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
        
        #region Export Properties
                
		private NSString _errorDetail;
		[Export("errorDetail")]
		public NSString ErrorDetail
		{
			get
			{
				return _errorDetail;
			}
			set
			{
				// Observers are notified only when the reference changes.
				if (value != _errorDetail)
				{
					WillChangeValue("errorDetail");
					_errorDetail = value;
					DidChangeValue("errorDetail");
				}
			}
		}
		
		[Export("exceptionMessage")]
		public string ExceptionMessage
        {
            get
            {
                // Returns empty when there is no exception or its message is null, empty or
                // whitespace.
                if (exception == null || string.IsNullOrWhiteSpace(exception.Message))
                {
                    return string.Empty;
                }
                
                return exception.Message;
            }
        }

        private bool _reportSending;
		[Export("reportSending")]
		public bool ReportSending
		{
			get
			{
				return _reportSending;
			}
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
	    
        private bool _reportSent;
		[Export("reportSent")]
		public bool ReportSent
		{
			get
			{
				return _reportSent;
			}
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
		
		private bool _showErrorDetail;
		[Export("showErrorDetail")]
		public bool ShowErrorDetail
		{
			get
			{
				return _showErrorDetail;
			}
			set
			{
				// Unlike the other exported setters, this one notifies observers on every
				// assignment, even with an unchanged value.
				WillChangeValue("showErrorDetail");
				_showErrorDetail = value;
				DidChangeValue("showErrorDetail");
			}
		}

        #endregion

        /// <summary>
        /// The window loaded for this controller must be an ErrorWindow, or this cast throws.
        /// </summary>
        public new ErrorWindow Window => (ErrorWindow)base.Window;

        public override void AwakeFromNib()
        {
            hvHeaderView.Image = ImageResources.WarningLarge;
            hvHeaderView.Title = UIResources.lblAnUnexpectedErrorHasOccured;

            txtErrorDetail.Delegate = new ErrorDetialTextViewDelegate();
            
            // Built from the exception passed to the constructor.
            ErrorDetail = GetExceptionString(exception).ToNSString();
            
            base.AwakeFromNib();
        }
        
		private string GetExceptionString(Exception ex)
		{
		    // Each level gives type name, message and stack trace separated by CRLF; an inner
		    // exception is formatted by this same method and appended, so a chain of three
		    // exceptions yields three nested blocks in order.
		    string errorString = $"Exception type: {ex.GetType().Name}\r\nException message: {ex.Message}\r\nStack trace: {ex.StackTrace}";

            // Check if there is an inner exception.
            if (ex.InnerException != null)
		        errorString += $"\r\nInner exception: {GetExceptionString(ex.InnerException)}";

		    return errorString;
		}
		
		private string GetReportInfo()
		{
		    string dataSource = string.Empty;

		    // With no data source the Data source line stays empty.
		    if (ConnectionService.DataSource != null)
				dataSource = ConnectionService.DataSource.DataSourceType.ToString();
			
            return $"{Environment.NewLine}Data source: {dataSource}{Environment.NewLine}{Environment.NewLine}Error Message: {ErrorDetail}{Environment.NewLine}";
		}

		/// <summary>
		/// Rejects every edit, in one range or several, so the error detail cannot be changed by
		/// typing or pasting.
		/// </summary>
		private class ErrorDetialTextViewDelegate : NSTextViewDelegate
        {
            public override bool ShouldChangeTextInRange(NSTextView textView, Foundation.NSRange affectedCharRange, string replacementString)
            {
                return false;
            }

            public override bool ShouldChangeTextInRanges(NSTextView textView, Foundation.NSValue[] affectedRanges, string[] replacementStrings)
            {
                return false;
            }
        }
	}
}
