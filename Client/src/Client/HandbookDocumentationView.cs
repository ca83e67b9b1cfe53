/*
 * A Cocoa view class registered with the Objective-C runtime as "HandbookDocumentationView"; it
 * adds no behaviour to BaseView and only supplies the two constructors the runtime calls.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using WebKit;
using Client.Controls;

namespace Client
{
    [Register("HandbookDocumentationView")]
	public class HandbookDocumentationView : BaseView
    {
        /// <summary>
        /// Wraps a native object that already exists, when the runtime hands its handle to managed
        /// code.
        /// </summary>
        public HandbookDocumentationView(NativeHandle handle) : base(handle)
		{
		}

		/// <summary>
		/// Runs when the view is unarchived from a nib through initWithCoder:.
		/// </summary>
		[Export("initWithCoder:")]
        public HandbookDocumentationView(NSCoder coder) : base(coder)
		{
		}
	}
}
