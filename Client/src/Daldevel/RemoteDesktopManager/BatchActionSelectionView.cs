/*
 * Registers a view subclass with the Objective-C runtime; it adds nothing to BaseView beyond the
 * constructors native creation needs.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchActionSelectionView")]
    public partial class BatchActionSelectionView : BaseView
    {
       /// <summary>
       /// Used when the runtime wraps a native instance that already exists.
       /// </summary>
       public BatchActionSelectionView (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Used when the view is unarchived from a nib.
        /// </summary>
        [Export ("initWithCoder:")]
        public BatchActionSelectionView (NSCoder coder) : base (coder)
        {
        }
    }
}
