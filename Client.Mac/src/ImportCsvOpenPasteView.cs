/*
 * View class registered with the Objective-C runtime; its constructors only pass the native handle
 * or coder to BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ImportCsvOpenPasteView")]
	public class ImportCsvOpenPasteView : BaseView
	{
		#region Constructors

		public ImportCsvOpenPasteView(IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ImportCsvOpenPasteView(NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
