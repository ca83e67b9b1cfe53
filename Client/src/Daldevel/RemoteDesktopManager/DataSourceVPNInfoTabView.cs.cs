/*
 * Declares the view registered as DataSourceVPNInfoTabView, which
 * DataSourceVPNInfoTabViewController exposes as its typed View; it adds no behaviour to
 * Client.BaseView.
 */
using AppKit;
using ObjCRuntime;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Connectors.InitializationArgs;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	#region Generated
	[Register ("DataSourceVPNInfoTabView")]
	public class DataSourceVPNInfoTabView : Client.BaseView
	{
		/// <summary>
		/// AppKit calls this when it wraps an existing native object, and initWithCoder: when it
		/// unarchives the view from the nib, so both must exist even though they are empty.
		/// </summary>
		public DataSourceVPNInfoTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceVPNInfoTabView (NSCoder coder) : base (coder)
		{
		}
	}
	#endregion
}
