/*
 * Fetches Elastic IP addresses through AwsManager.GetAdresses and shows them in a table through an
 * NSArrayController outlet wired in the AwsElasticIPsView nib. LoadDataInControls either reports a
 * server error that carries a code or replaces the controller's content. Each Address is wrapped
 * in a nested NSObject whose exported keys the nib's column bindings read by key-value coding. The
 * outlet must be connected by nib loading before LoadDataInControls runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Amazon.EC2.Model;

using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    /// <summary>
    /// The registered name must match the class named in the nib, or the runtime cannot create this
    /// controller when loading it.
    /// </summary>
    [Register ("AwsElasticIPsViewController")]
    public class AwsElasticIPsViewController : BaseViewController, IEmbeddedAwsPanel
    {
        public AwsElasticIPsViewController (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsElasticIPsViewController (NSCoder coder) : base (coder) { }

        /// <summary>
        /// Loads the AwsElasticIPsView nib from the main bundle; the IntPtr and NSCoder
        /// constructors serve the runtime and nib decoding.
        /// </summary>
        public AwsElasticIPsViewController () : base ("AwsElasticIPsView", NSBundle.MainBundle) { }

        /// <summary>
        /// The cast throws InvalidCastException if the nib's root view is of another class.
        /// </summary>
        public new AwsElasticIPsView View => (AwsElasticIPsView) base.View;

        [Outlet]
        NSArrayController acAddresses { get; set; }

        /// <summary>
        /// An error shows a message only when ErrorCode is non-empty; an error object without a
        /// code falls through and the list is still used. An empty or null list clears the table.
        /// </summary>
        public void LoadDataInControls (AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            AwsManager.AwsErrorInfo errorInfo;
            var addressList = AwsManager.GetAdresses (awsApiCallInfo, out errorInfo);

            if (errorInfo != null)
            {
                if (!string.IsNullOrEmpty (errorInfo.ErrorCode))
                {
                    UIManager.ShowErrorMessage (MsgResources.TheServerReturnedAnError, errorInfo.Message);
                    // Returning here leaves the table showing whatever content it had before,
                    // rather than clearing it.
                    return;
                }
            }

            if (addressList == null || addressList.Count <= 0)
            {
                acAddresses.Content = new NSMutableArray ();
                return;
            }

            var bindingAddressList = new List<AddressBinding> ();
            foreach (var item in addressList)
            {
                bindingAddressList.Add (new AddressBinding (item));                
            }

            var arr = new NSMutableArray ();
            arr.AddObjects (bindingAddressList.ToArray ());

            acAddresses.Content = arr;
        }

        void ReleaseDesignerOutlets ()
        {
            if (acAddresses != null)
            {
                acAddresses.Dispose ();
                acAddresses = null;
            }
        }

        /// <summary>
        /// Exposes the fields of one Address as Objective-C properties. The Export strings are the
        /// key paths the table bindings use, so renaming one breaks its column even though the C#
        /// properties are private.
        /// </summary>
        class AddressBinding : NSObject
        {
            private readonly Address _address;

            public AddressBinding (Address address)
            {
                _address = address;
            }

            [Export("allocatedIPV4")]
            private string AllocatedIPV4 => _address.PublicIp;

            [Export("allocationID")]
            private string AllocationID => _address.AllocationId;

            [Export("associationID")]
            private string AssociationID => _address.AssociationId;

            [Export("name")]
            private string Name => _address.Tags.SingleOrDefault (x => x.Key == "Name")?.Value ?? string.Empty;

            [Export("networkBorderGroup")]
            private string NetworkBorderGroup => _address.NetworkBorderGroup;

            [Export("networkInterfaceOwnerAccount")]
            private string NetworkInterfaceOwnerAccount => _address.NetworkInterfaceOwnerId;

            [Export("privateIPAddress")]
            private string PrivateIPAddress => _address.PrivateIpAddress;

            [Export("associatedInstanceID")]
            private string AssociatedInstanceID => _address.InstanceId;
        }
    }
}
