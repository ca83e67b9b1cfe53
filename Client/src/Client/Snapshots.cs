/*
 * Shows EBS snapshots in a table fed from AwsManager.GetSnapshots. LoadDataInControls either
 * reports a server error that carries a code and stops, or replaces the acSnapshots controller
 * content with SnapshotBinding wrappers, one per Snapshot. The nib's columns bind to their
 * exported keys. Start times go through FormatManager, the same as the created column of the
 * volumes panel.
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
    [Register ("AwsSnapshotsView")]
    public class AwsSnapshotsView : BaseView
    {
        public AwsSnapshotsView (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsSnapshotsView (NSCoder coder) : base (coder) { }
    }

    /// <summary>
    /// The registered name is the one nib loading uses to find this controller class.
    /// </summary>
    [Register ("AwsSnapshotsViewController")]
    public class AwsSnapshotsViewController : BaseViewController, IEmbeddedAwsPanel
    {
        public AwsSnapshotsViewController (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public AwsSnapshotsViewController (NSCoder coder) : base (coder) { }

        /// <summary>
        /// Used from code; loads the AwsSnapshotsView nib from the main bundle.
        /// </summary>
        public AwsSnapshotsViewController () : base ("AwsSnapshotsView", NSBundle.MainBundle) { }

        public new AwsSnapshotsView View => (AwsSnapshotsView) base.View;

        [Outlet]
        NSArrayController acSnapshots { get; set; }

        /// <summary>
        /// Errors are reported only when ErrorCode is non-empty. A null or empty snapshot list
        /// clears the table and returns early.
        /// </summary>
        public void LoadDataInControls (AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            AwsManager.AwsErrorInfo errorInfo;
            var snapshotsList = AwsManager.GetSnapshots (awsApiCallInfo, out errorInfo);

            if (errorInfo != null)
            {
                if (!string.IsNullOrEmpty (errorInfo.ErrorCode))
                {
                    UIManager.ShowErrorMessage (MsgResources.TheServerReturnedAnError, errorInfo.Message);
                    // Returns before the list checks, so a failed call leaves the table as it was.
                    return;
                }
            }

            if (snapshotsList == null || snapshotsList.Count <= 0)
            {
                // An empty array clears the table instead of keeping the previous snapshots.
                acSnapshots.Content = new NSMutableArray ();
                return;
            }

            var bindingSnapshotsList = new List<SnapshotBinding> ();
            foreach (var item in snapshotsList)
            {
                bindingSnapshotsList.Add (new SnapshotBinding (item));
            }

            var arr = new NSMutableArray ();
            arr.AddObjects (bindingSnapshotsList.ToArray ());

            acSnapshots.Content = arr;
        }

        void ReleaseDesignerOutlets ()
        {
            if (acSnapshots != null)
            {
                acSnapshots.Dispose ();
                acSnapshots = null;
            }
        }

        /// <summary>
        /// Wraps one Snapshot so the NSArrayController can read its fields by key-value coding; the
        /// Export strings must match the key paths in the nib bindings.
        /// </summary>
        class SnapshotBinding : NSObject
        {
            private readonly Snapshot _snapshot;

            public SnapshotBinding (Snapshot snapshot)
            {
                _snapshot = snapshot;
            }

            [Export("encryption")]
            private string Encryption => _snapshot.Encrypted.ToString();

            [Export("kMSKeyID")]
            private string KMSKeyID => _snapshot.KmsKeyId;

            [Export("name")]
            private string Name => _snapshot.Tags.SingleOrDefault(x => x.Key == "Name")?.Value ?? string.Empty;

            /// <summary>
            /// Progress is passed through as the text the API returned.
            /// </summary>
            [Export("progress")]
            private string Progress => _snapshot.Progress;

            [Export("snapshotDescription")]
            private string SnapshotDescription => _snapshot.Description;

            [Export("snapshotID")]
            private string SnapshotID => _snapshot.SnapshotId;

            [Export("started")]
            private string Started => FormatManager.FormatDateTime (_snapshot.StartTime);
        }
    }
}
