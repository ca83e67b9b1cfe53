/*
 * Declares an AppKit view registered with the Objective-C runtime under its class name, so a XIB
 * or native code can create it through either constructor; it adds no behaviour beyond what
 * BaseView supplies.
 */
using System;
using System.Linq;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.PropertiesForms;

using Client;
using Core;
using Device;
using Daldevel.Utils;


namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedInventoryReportView")]
	public class EmbeddedInventoryReportView : BaseView
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public EmbeddedInventoryReportView(IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public EmbeddedInventoryReportView (NSCoder coder) : base (coder)
		{
		}
		
		#endregion

		#region Instances Methods

		/// <summary>
		/// Empty, since this view holds no outlets of its own to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
		}

		#endregion
	}
}
