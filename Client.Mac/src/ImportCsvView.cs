/*
 * Registers the CSV import view with the Objective-C runtime and supplies the handle and coder
 * constructors that native code and nib loading call, adding nothing else to BaseView.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Resources;
using Client;
using Daldevel.RemoteDesktopManager.Services;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ImportCsvView")]
	public class ImportCsvView : BaseView
	{
		public ImportCsvView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ImportCsvView (NSCoder coder) : base (coder)
		{
		}
	}
}
