/*
 * Batch-edit page for log settings. On top of the shared override model it adds only a key-value
 * observable "overrideLogs" flag and a typed View accessor.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditGeneralLogViewController")]
    public class BatchEditGeneralLogViewController : BaseBatchEditGeneralViewController
    {
        private bool insOverrideLogs;

        /// <summary>
        /// Only the private setter changes the flag, and it raises notifications for controls bound
        /// to "overrideLogs".
        /// </summary>
        [Export("overrideLogs")]
        public bool OverrideLogs
        {
            get
            {
                return insOverrideLogs;
            }
            private set
            {
                WillChangeValue("overrideLogs");
                insOverrideLogs = value;
                DidChangeValue("overrideLogs");
            }
        }

        public BatchEditGeneralLogViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchEditGeneralLogViewController(NSCoder coder) : base(coder)
        {
        }

        public BatchEditGeneralLogViewController() : base("BatchEditGeneralLogViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the view loaded from the nib is not a
        /// BatchEditGeneralLogView.
        /// </summary>
        public new BatchEditGeneralLogView View
        {
            get
            {
                return (BatchEditGeneralLogView)base.View;
            }
        }
    }
}
