/*
 * Shows Route 53 traffic policy instances in an embedded AWS panel. LoadDataInControls asks
 * AwsManager for the instances and reports a server error through UIManager. Otherwise it replaces
 * the content of the acPolicyRecords array controller with one NSObject wrapper per
 * TrafficPolicyInstance. The wrappers keep the SDK object and read its fields only when a key is
 * asked for.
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
	[Register ("AwsPolicyRecordsViewController")]
	public class AwsPolicyRecordsViewController : BaseViewController, IEmbeddedAwsPanel {
		
		#region Constructors

		// Called when created from unmanaged code
		public AwsPolicyRecordsViewController (IntPtr handle) : base (handle) {}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AwsPolicyRecordsViewController (NSCoder coder) : base (coder) {}
		
		// Call to load from the XIB/NIB file
		public AwsPolicyRecordsViewController () : base ("AwsPolicyRecordsViewController", NSBundle.MainBundle) {}

		#endregion

		public new AwsPolicyRecordsView View => (AwsPolicyRecordsView)base.View;
		
		#region Methods

		/// <summary>
		/// An error returns early, leaving whatever content the controller already had; an empty
		/// or null list clears that content.
		/// </summary>
		public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
		{
			var policies = AwsManager.GetTrafficPolicyInstances(awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo);

			// Only a non-empty ErrorCode counts as an error here; an error info that has no code
			// is ignored.
			if (awsErrorInfo != null && !string.IsNullOrEmpty(awsErrorInfo.ErrorCode)) {
				UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
				return;
			}

			if (policies == null || policies.Count <= 0) {
				acPolicyRecords.Content = new NSMutableArray();
				return;
			}
			var result = new List<AwsPolicyRecord>();
			foreach (TrafficPolicyInstance policy in policies) {
				result.Add(new AwsPolicyRecord(policy));
			}
			// AddObjects takes the whole wrapper array in one call, and the new array replaces the
			// old Content instead of being appended to it.
			var policyArray = new NSMutableArray();		
			policyArray.AddObjects(result.ToArray());
			acPolicyRecords.Content = policyArray;

		}

		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acPolicyRecords { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acPolicyRecords != null) {
				acPolicyRecords.Dispose ();
				acPolicyRecords = null;
			}
		}

		#endregion

		#region AwsPolicyRecord

		/// <summary>
		/// Exports six string keys. Four of them, dNSType, recordDNSName, status and trafficPolicy,
		/// read differently named SDK fields (TrafficPolicyType, Name, State, TrafficPolicyId), so
		/// a column key does not always match its source property.
		/// </summary>
		private class AwsPolicyRecord : NSObject
		{
			readonly TrafficPolicyInstance trafficPolicyInstance;
			public AwsPolicyRecord(TrafficPolicyInstance trafficPolicyInstance)
			{
				this.trafficPolicyInstance = trafficPolicyInstance;
			}

			[Export("dNSType")]
			private string DNSType => trafficPolicyInstance.TrafficPolicyType;

			[Export("recordDNSName")]
			private string RecordDNSName => trafficPolicyInstance.Name;

			[Export("status")]
			private string Status => trafficPolicyInstance.State;

			[Export("trafficPolicy")]
			private string TrafficPolicy => trafficPolicyInstance.TrafficPolicyId;

			/// <summary>
			/// TTL and version are converted with ToString so every exported key yields a string.
			/// </summary>
			[Export("tTL")]
			private string TTL => trafficPolicyInstance.TTL.ToString();

			[Export("version")]
			private string Version => trafficPolicyInstance.TrafficPolicyVersion.ToString();

		}
		#endregion
	}
}
