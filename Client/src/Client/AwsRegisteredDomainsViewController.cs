/*
 * Shows registered Route 53 domains in an embedded AWS panel. LoadDataInControls asks AwsManager
 * for the domains and reports a server error through UIManager. Otherwise it replaces the content
 * of the acRegisteredDomains array controller with one NSObject wrapper per DomainSummary, so
 * every successful call rebuilds the full list.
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
	[Register ("AwsRegisteredDomainsViewController")]
	public class AwsRegisteredDomainsViewController : BaseViewController, IEmbeddedAwsPanel {
		
		#region Constructors

		// Called when created from unmanaged code
		public AwsRegisteredDomainsViewController (IntPtr handle) : base (handle) {}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AwsRegisteredDomainsViewController (NSCoder coder) : base (coder) {}
		
		// Call to load from the XIB/NIB file
		public AwsRegisteredDomainsViewController () : base ("AwsRegisteredDomainsViewController", NSBundle.MainBundle) {}

		#endregion

		public new AwsRegisteredDomainsView View => (AwsRegisteredDomainsView)base.View;
		
		#region Methods

		/// <summary>
		/// An error returns early, leaving whatever content the controller already had; an empty
		/// or null list clears that content.
		/// </summary>
		public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
		{
			var domains = AwsManager.GetRegisteredDomains(awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo);

			// An error stops the load only when ErrorCode is non-empty; an error info whose code
			// is empty lets the domain list through.
			if (awsErrorInfo != null && !string.IsNullOrEmpty(awsErrorInfo.ErrorCode)) {
				UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
				return;
			}

			if (domains == null || domains.Count <= 0) {
				acRegisteredDomains.Content = new NSMutableArray();
				return;
			}
			// Each DomainSummary is wrapped because array controller content has to hold NSObjects
			// that answer to key names.
			var result = new List<AwsRegisteredDomain>();
			foreach (DomainSummary domain in domains) {
				result.Add(new AwsRegisteredDomain(domain));
			}
			var domainArray = new NSMutableArray();		
			domainArray.AddObjects(result.ToArray());
			acRegisteredDomains.Content = domainArray;

		}

		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acRegisteredDomains { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acRegisteredDomains != null) {
				acRegisteredDomains.Dispose ();
				acRegisteredDomains = null;
			}
		}

		#endregion

		#region AwsRegisteredDomain

		/// <summary>
		/// Wraps one DomainSummary and uses Export to expose autoRenew, domainName, expiry and
		/// transferLock as Objective-C keys, each returning a string.
		/// </summary>
		private class AwsRegisteredDomain : NSObject
		{
			readonly DomainSummary domainSummary;
			public AwsRegisteredDomain(DomainSummary domainSummary)
			{
				this.domainSummary = domainSummary;
			}

			/// <summary>
			/// AutoRenew and TransferLock are turned into text with ToString, so these keys return
			/// strings like every other key.
			/// </summary>
			[Export("autoRenew")]
			private string AutoRenew => domainSummary.AutoRenew.ToString();

			[Export("domainName")]
			private string DomainName => domainSummary.DomainName;

			/// <summary>
			/// Expiry is passed through FormatManager.FormatDateTime rather than shown as the raw
			/// date value.
			/// </summary>
			[Export("expiry")]
			private string Expiry => FormatManager.FormatDateTime(domainSummary.Expiry);

			[Export("transferLock")]
			private string TransferLock => domainSummary.TransferLock.ToString();

		}
		#endregion
	}
}
