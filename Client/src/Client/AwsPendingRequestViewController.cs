/*
 * Shows pending Route 53 Domains operations in an embedded AWS panel. LoadDataInControls asks
 * AwsManager for the pending requests and reports a server error through UIManager. Otherwise it
 * replaces the content of the acPendingRequests array controller with one NSObject wrapper per
 * OperationSummary, so each reload rebuilds the whole list instead of merging rows into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Amazon.Route53Domains.Model;

using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client {
	[Register ("AwsPendingRequestViewController")]
	public class AwsPendingRequestViewController : BaseViewController, IEmbeddedAwsPanel {
		
		#region Constructors

		// Called when created from unmanaged code
		public AwsPendingRequestViewController (IntPtr handle) : base (handle) {}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AwsPendingRequestViewController (NSCoder coder) : base (coder) {}
		
		// Call to load from the XIB/NIB file
		public AwsPendingRequestViewController () : base ("AwsPendingRequestViewController", NSBundle.MainBundle) {}

		#endregion

		public new AwsPendingRequestView View => (AwsPendingRequestView)base.View;
		
		#region Methods

		/// <summary>
		/// An error returns early, leaving whatever content the controller already had; an empty
		/// or null list clears that content.
		/// </summary>
		public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
		{
			var pendingRequests = AwsManager.GetPendingRequests(awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo);

			// Only a non-empty ErrorCode aborts the load; an error info without a code falls
			// through to the list handling below.
			if (awsErrorInfo != null && !string.IsNullOrEmpty(awsErrorInfo.ErrorCode)) {
				UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
				return;
			}

			if (pendingRequests == null || pendingRequests.Count <= 0) {
				acPendingRequests.Content = new NSMutableArray();
				return;
			}
			var result = new List<AwsPendingRequest>();
			foreach (OperationSummary request in pendingRequests) {
				result.Add(new AwsPendingRequest(request));
			}
			// Array controller content has to hold NSObjects, which is why each OperationSummary
			// is wrapped before it is added.
			var requestArray = new NSMutableArray();		
			requestArray.AddObjects(result.ToArray());
			acPendingRequests.Content = requestArray;

		}

		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acPendingRequests { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acPendingRequests != null) {
				acPendingRequests.Dispose ();
				acPendingRequests = null;
			}
		}

		#endregion

		#region AwsPendingRequest

		/// <summary>
		/// Wraps one OperationSummary and uses Export to expose id, status and timeStamp as
		/// Objective-C keys, each returning a string.
		/// </summary>
		private class AwsPendingRequest : NSObject
		{
			readonly OperationSummary operationSummary;
			public AwsPendingRequest(OperationSummary operationSummary)
			{
				this.operationSummary = operationSummary;
			}

			[Export("id")]
			private string ID => operationSummary.OperationId;

			[Export("status")]
			private string Status => operationSummary.Status;

			/// <summary>
			/// The submission date is passed through FormatManager.FormatDateTime, so the column
			/// shows the text that method produces rather than the raw date value.
			/// </summary>
			[Export("timeStamp")]
			private string TimeStamp => FormatManager.FormatDateTime(operationSummary.SubmittedDate);

		}
		#endregion
	}
}
