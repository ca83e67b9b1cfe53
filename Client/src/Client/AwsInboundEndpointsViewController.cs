/*
 * Shows the Route 53 Resolver endpoints of one direction in an embedded AWS panel.
 * LoadDataInControls asks AwsManager for the endpoints of the direction given at construction and
 * reports a server error through UIManager. Otherwise it wraps each ResolverEndpoint in a private
 * NSObject whose exported keys the acInboundEndpoints array controller can read. The direction
 * never changes after construction, so one instance always reloads the same direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Amazon.Route53Resolver.Model;

using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client {
	[Register ("AwsInboundEndpointsViewController")]
	public class AwsInboundEndpointsViewController : BaseViewController, IEmbeddedAwsPanel {
		
		#region Constructors

		// Called when created from unmanaged code
		public AwsInboundEndpointsViewController (IntPtr handle) : base (handle) {}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AwsInboundEndpointsViewController (NSCoder coder) : base (coder) {}
		
		// Call to load from the XIB/NIB file
		public AwsInboundEndpointsViewController(string direction) : base ("AwsInboundEndpointsViewController", NSBundle.MainBundle)
		{
			// Only this constructor sets the direction; instances built from a handle or a coder
			// keep the empty default, and LoadDataInControls then returns without loading
			// anything.
			_direction = direction;
		}


		#endregion

		public new AwsInboundEndpointsView View => (AwsInboundEndpointsView)base.View;
		
		#region Methods

		readonly string _direction = string.Empty;
		public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
		{
			if (string.IsNullOrEmpty(_direction))
			{
				return;
			}

				var inBoundEndpoints = AwsManager.GetEndpoints(awsApiCallInfo, _direction, out AwsManager.AwsErrorInfo awsErrorInfo);

				// Only a non-empty ErrorCode aborts the load; an error info that comes back with
				// an empty code is ignored and the endpoints are still shown.
				if (awsErrorInfo != null && !string.IsNullOrEmpty(awsErrorInfo.ErrorCode)) {
					UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
					return;
				}

				// Unlike the other panels in these files, a null or empty result returns without
				// touching Content, so rows from an earlier load stay visible.
				if (inBoundEndpoints == null || inBoundEndpoints.Count <= 0) {
					return;
				}
				var result = new List<AwsInboundEndpoint>();
				foreach (ResolverEndpoint resolverEndpoint in inBoundEndpoints) {
					result.Add(new AwsInboundEndpoint(resolverEndpoint));
				}
				var resolverEndpointArray = new NSMutableArray();		
				resolverEndpointArray.AddObjects(result.ToArray());
				acInboundEndpoints.Content = resolverEndpointArray;

		}

		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acInboundEndpoints { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acInboundEndpoints != null) {
				acInboundEndpoints.Dispose ();
				acInboundEndpoints = null;
			}
		}

		#endregion

		#region AwsInboundEndpoint

		/// <summary>
		/// Wraps one ResolverEndpoint; Export gives its private properties Objective-C key names
		/// such as iPAddressesCount, and the array controller reads each column value through those
		/// keys.
		/// </summary>
		private class AwsInboundEndpoint : NSObject
		{
			readonly ResolverEndpoint resolverEndpoint;
			public AwsInboundEndpoint(ResolverEndpoint resolverEndpoint)
			{
				this.resolverEndpoint = resolverEndpoint;
			}

			[Export("id")]
			private string ID => resolverEndpoint.Id;

			[Export("iPAddressesCount")]
			private string IPAddressesCount => resolverEndpoint.IpAddressCount.ToString();

			[Export("name")]
			private string Name => resolverEndpoint.Name;

			[Export("status")]
			private string Status => resolverEndpoint.Status;

			[Export("vPCId")]
			private string VPCId => resolverEndpoint.HostVPCId;

		}
		#endregion
	}
}
