/*
 * Declares the view class for the CSV import page, registered with the Objective-C runtime and
 * constructible from a native handle or through initWithCoder: when loaded from a nib.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ImportCsvOpenPasteView")]
	public class ImportCsvOpenPasteView : BaseView
	{
		public ImportCsvOpenPasteView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ImportCsvOpenPasteView(NSCoder coder) : base(coder) { }
	}
}
