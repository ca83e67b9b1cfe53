/*
 * Declares an AppKit view registered with the Objective-C runtime as DashboardSmartFolderView; it
 * adds no behaviour of its own and only passes its native handle or coder arguments to
 * RDMBaseView.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Brokers;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Core.EventArg;
using Core.Managers.Args;
using Daldevel.RemoteDesktopManager.MacOS.Helper;
using CoreMedia;
using Daldevel.RemoteDesktopManager.MacOS;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DashboardSmartFolderView")]
	public class DashboardSmartFolderView : RDMBaseView
	{
		/// <summary>
		/// Used when the runtime wraps an existing native view instance.
		/// </summary>
		public DashboardSmartFolderView(IntPtr handle) : base(handle)
		{
		}

		public DashboardSmartFolderView(NSCoder coder) : base(coder)
		{
		}
	}
}
