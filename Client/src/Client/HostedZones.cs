/*
 * Lists Route 53 hosted zones in a table and declares the view classes used by that panel and by
 * the traffic policies panel. LoadDataInControls asks AwsManager.GetHostedZones for the zones. It
 * either shows a server error that carries a code and returns, or fills the acHostedZones array
 * controller with one HostedZoneBinding per zone. The binding turns each HostedZone into strings
 * under the key paths the nib columns bind to.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using AppKit;
using Foundation;

using Amazon.Route53.Model;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Aws;

namespace Client
{
    [Register ("AwsHostedZonesView")]
    public class AwsHostedZonesView : BaseView
    {
        public AwsHostedZonesView (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsHostedZonesView (NSCoder coder) : base (coder) { }
    }

    /// <summary>
    /// The registered name must match the nib's class name so nib loading can create this
    /// controller.
    /// </summary>
    [Register ("AwsHostedZonesViewController")]
    public class AwsHostedZonesViewController : BaseViewController, IEmbeddedAwsPanel
    {
        public AwsHostedZonesViewController (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsHostedZonesViewController (NSCoder coder) : base (coder) { }

        public AwsHostedZonesViewController () : base ("AwsHostedZonesView", NSBundle.MainBundle) { }

        public new AwsHostedZonesView View => (AwsHostedZonesView) base.View;

        [Outlet]
        NSArrayController acHostedZones { get; set; }

        /// <summary>
        /// An error with an empty ErrorCode is not reported. A null list, or one with fewer than
        /// one zone, clears the table.
        /// </summary>
        public void LoadDataInControls (AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            AwsManager.AwsErrorInfo errorInfo;
            var hostedZonesList = AwsManager.GetHostedZones (awsApiCallInfo, out errorInfo);

            if (errorInfo != null)
            {
                if (!string.IsNullOrEmpty (errorInfo.ErrorCode))
                {
                    UIManager.ShowErrorMessage (MsgResources.TheServerReturnedAnError, errorInfo.Message);
                    // Leaves the previous rows in place; only the list branch below clears the
                    // table.
                    return;
                }
            }

            if (hostedZonesList == null || hostedZonesList.Count < 1)
            {
                acHostedZones.Content = new NSMutableArray();
                return;
            }

            var bindingHostedZonesList = new List<HostedZoneBinding>();
            foreach (var item in hostedZonesList)
            {
                bindingHostedZonesList.Add(new HostedZoneBinding(item));
            }

            var arr = new NSMutableArray();
            arr.AddObjects(bindingHostedZonesList.ToArray());

            acHostedZones.Content = arr;
        }

        void ReleaseDesignerOutlets ()
        {
            if (acHostedZones != null)
            {
                acHostedZones.Dispose ();
                acHostedZones = null;
            }
        }

        /// <summary>
        /// Exported keys are read by the table bindings through key-value coding; private C# access
        /// does not hide them from Objective-C.
        /// </summary>
        class HostedZoneBinding : NSObject
        {
            private readonly HostedZone _hostedZone;

            public HostedZoneBinding (HostedZone hostedZone)
            {
                _hostedZone = hostedZone;
            }

            [Export ("domainName")]
            private string DomainName => _hostedZone.Name;

            [Export ("hostedZoneDescription")]
            private string HostedZoneDescription => _hostedZone.Config.Comment;

            /// <summary>
            /// Keeps the text after the last slash, so an Id of "a/b/Z1" shows as "Z1" and an Id
            /// with no slash shows unchanged; a null Id gives null.
            /// </summary>
            [Export ("hostedZoneID")]
            private string HostedZoneID => _hostedZone.Id?.Split('/').Last();

            /// <summary>
            /// Any value other than true shows the public label.
            /// </summary>
            [Export ("hostedZoneType")]
            private string HostedZoneType => _hostedZone.Config.PrivateZone == true ? UIResources.gbPrivate : UIResources.gbPublic;

            /// <summary>
            /// Converted to text here because every exported property is a string.
            /// </summary>
            [Export ("recordCount")]
            private string RecordCount => _hostedZone.ResourceRecordSetCount.ToString();
        }
    }

    /// <summary>
    /// Registered under this name so a nib can instantiate it; it adds nothing beyond BaseView's
    /// constructors.
    /// </summary>
    [Register ("AwsTrafficPoliciesView")]
    public class AwsTrafficPoliciesView : BaseView
    {
        public AwsTrafficPoliciesView (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsTrafficPoliciesView (NSCoder coder) : base (coder) { }
    }
}
