/*
 * Declares the view and controller for a table of EBS volumes and fills it from
 * AwsManager.GetVolumes. LoadDataInControls either shows a server error that carries a code and
 * stops, or replaces the acVolumes controller content with one VolumeBinding per Volume. The nib's
 * columns bind to the keys that VolumeBinding exports. Non-string volume fields are turned into
 * text inside the binding, so every exported value is a string.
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
    /// Registered under the name the nib refers to; it only forwards the two native construction
    /// paths to BaseView.
    /// </summary>
    [Register ("AwsVolumesView")]
    public class AwsVolumesView : BaseView
    {
        public AwsVolumesView (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsVolumesView (NSCoder coder) : base (coder) { }
    }

    [Register ("AwsVolumesViewController")]
    public class AwsVolumesViewController : BaseViewController, IEmbeddedAwsPanel
    {
        public AwsVolumesViewController (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsVolumesViewController (NSCoder coder) : base (coder) { }

        /// <summary>
        /// Used from code; the IntPtr and NSCoder constructors are used by the runtime and by nib
        /// decoding.
        /// </summary>
        public AwsVolumesViewController () : base ("AwsVolumesView", NSBundle.MainBundle) { }

        public new AwsVolumesView View => (AwsVolumesView) base.View;

        [Outlet]
        NSArrayController acVolumes { get; set; }

        /// <summary>
        /// Same rule as the other panels: an error with an empty ErrorCode is not shown, and a null
        /// or empty list clears the table.
        /// </summary>
        public void LoadDataInControls (AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            AwsManager.AwsErrorInfo errorInfo;
            var volumeList = AwsManager.GetVolumes (awsApiCallInfo, out errorInfo);

            if (errorInfo != null)
            {
                if (!string.IsNullOrEmpty (errorInfo.ErrorCode))
                {
                    UIManager.ShowErrorMessage (MsgResources.TheServerReturnedAnError, errorInfo.Message);
                    // A coded error ends the call before the table is touched, so earlier rows
                    // stay visible.
                    return;
                }
            }

            if (volumeList == null || volumeList.Count <= 0)
            {
                acVolumes.Content = new NSMutableArray ();
                return;
            }

            acVolumes.Content = new NSMutableArray ();

            var bindingVolumeList = new List<VolumeBinding> ();
            foreach (var item in volumeList)
            {
                bindingVolumeList.Add (new VolumeBinding (item));
            }

            var arr = new NSMutableArray ();
            arr.AddObjects (bindingVolumeList.ToArray ());

            acVolumes.Content = arr;
        }

        void ReleaseDesignerOutlets ()
        {
            if (acVolumes != null)
            {
                acVolumes.Dispose ();
                acVolumes = null;
            }
        }

        /// <summary>
        /// Wraps one Volume for key-value coding. The Export strings are the key paths the nib
        /// binds to, so they must stay in step with the bindings even though the properties are
        /// private.
        /// </summary>
        class VolumeBinding : NSObject
        {
            private readonly Volume _volume;

            public VolumeBinding (Volume volume)
            {
                _volume = volume;
            }

            /// <summary>
            /// Shows only the first attachment as instance:device:state. For example, instance i-1
            /// on /dev/sdf in state attached gives "i-1:/dev/sdf:attached"; a volume with no
            /// attachments shows an empty cell.
            /// </summary>
            [Export("attachment")]
            private string Attachment => _volume.Attachments.Count >= 1
                ? string.Format ("{0}:{1}:{2}", _volume.Attachments[0].InstanceId, _volume.Attachments[0].Device, _volume.Attachments[0].State)
                : string.Empty;

            [Export("availabilityZone")]
            private string AvailabilityZone => _volume.AvailabilityZone;

            /// <summary>
            /// Uses the same FormatManager call as the Started column of the snapshots panel.
            /// </summary>
            [Export("created")]
            private string Created => FormatManager.FormatDateTime (_volume.CreateTime);

            [Export("encryption")]
            private string Encryption => _volume.Encrypted.ToString ();

            [Export("iOPS")]
            private string IOPS => _volume.Iops.ToString ();

            [Export("kMSKeyID")]
            private string KMSKeyID => _volume.KmsKeyId;

            [Export("multiAttachEnabled")]
            private string MultiAttachEnabled => _volume.MultiAttachEnabled.ToString ();

            /// <summary>
            /// Empty when no tag is keyed Name; SingleOrDefault throws if more than one is.
            /// </summary>
            [Export("name")]
            private string Name => _volume.Tags.SingleOrDefault (x => x.Key == "Name")?.Value ?? string.Empty;

            [Export("size")]
            private string Size => _volume.Size.ToString ();

            [Export("snapshotID")]
            private string SnapshotID => _volume.SnapshotId;

            [Export("state")]
            private string State => _volume.State;

            [Export("throughput")]
            private string Throughput => _volume.Throughput.ToString ();

            [Export("type")]
            private string Type => _volume.VolumeType;

            [Export("volumeID")]
            private string VolumeID => _volume.VolumeId;
        }
    }
}
