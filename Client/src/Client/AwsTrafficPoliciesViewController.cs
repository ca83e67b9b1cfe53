/*
 * Shows Route 53 traffic policies in an embedded AWS panel. LoadDataInControls asks AwsManager for
 * the policy summaries and reports a server error through UIManager. Otherwise it replaces the
 * content of the acTrafficPolicies array controller with one NSObject wrapper per
 * TrafficPolicySummary, so each reload rebuilds the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Amazon.Route53.Model;

using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client {
	[Register ("AwsTrafficPoliciesViewController")]
	public class AwsTrafficPoliciesViewController : BaseViewController, IEmbeddedAwsPanel {
		
		#region Constructors

		// Called when created from unmanaged code
		public AwsTrafficPoliciesViewController (IntPtr handle) : base (handle) {}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AwsTrafficPoliciesViewController (NSCoder coder) : base (coder) {}
		
		// Call to load from the XIB/NIB file
		public AwsTrafficPoliciesViewController () : base ("AwsTrafficPoliciesViewController", NSBundle.MainBundle) {}

		#endregion

		public new AwsTrafficPoliciesView View => (AwsTrafficPoliciesView)base.View;
		
		#region Methods

		/// <summary>
		/// An error returns early, leaving whatever content the controller already had; an empty
		/// or null list clears that content.
		/// </summary>
		public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
		{
			var trafficPolicies = AwsManager.GetTrafficPolicies(awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo);

			// Only a non-empty ErrorCode aborts the load; an error info without a code falls
			// through to the list handling.
			if (awsErrorInfo != null && !string.IsNullOrEmpty(awsErrorInfo.ErrorCode)) {
				UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
				return;
			}

			if (trafficPolicies == null || trafficPolicies.Count <= 0) {
				acTrafficPolicies.Content = new NSMutableArray();
				return;
			}
			var result = new List<AwsTrafficPolicy>();
			foreach (TrafficPolicySummary trafficPolicy in trafficPolicies) {
				result.Add(new AwsTrafficPolicy(trafficPolicy));
			}
			// The wrappers are collected first and then added to a new NSMutableArray, which
			// becomes the controller's whole Content.
			var trafficPolicyArray = new NSMutableArray();		
			trafficPolicyArray.AddObjects(result.ToArray());
			acTrafficPolicies.Content = trafficPolicyArray;

		}

		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acTrafficPolicies { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acTrafficPolicies != null) {
				acTrafficPolicies.Dispose ();
				acTrafficPolicies = null;
			}
		}

		#endregion

		#region AwsTrafficPolicy

		/// <summary>
		/// Wraps one TrafficPolicySummary and uses Export to expose name and versionsNumber as
		/// Objective-C keys, each returning a string.
		/// </summary>
		private class AwsTrafficPolicy : NSObject
		{
			readonly TrafficPolicySummary trafficPolicySummary;
			public AwsTrafficPolicy(TrafficPolicySummary trafficPolicySummary)
			{
				this.trafficPolicySummary = trafficPolicySummary;
			}

			[Export("name")]
			private string Name => trafficPolicySummary.Name;

			/// <summary>
			/// The versionsNumber key reads TrafficPolicyCount and converts it with ToString.
			/// </summary>
			[Export("versionsNumber")]
			private string VersionsNumber => trafficPolicySummary.TrafficPolicyCount.ToString();

		}
		#endregion
	}
}
