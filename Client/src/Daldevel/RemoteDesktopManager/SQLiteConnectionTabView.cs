/*
 * Cocoa view class for the SQLite connection tab; it adds no members, and its constructors only
 * pass through to BaseView.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Managers;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.AddOn.Core.Data;
using Daldevel.RemoteDesktopManager.AddOn.Extensions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Controllers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.TransportLayer;
using Daldevel.Utils;
using Foundation;
using ImageResources = Daldevel.RemoteDesktopManager.Managers.ImageResources;
using Actions = Daldevel.RemoteDesktopManager.Actions;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLiteConnectionTabView")]
	public class SQLiteConnectionTabView : BaseView
	{
		#region Constructors

		public SQLiteConnectionTabView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Exported as initWithCoder: so the Objective-C runtime can create the view when decoding
		/// it from a nib, while the IntPtr constructor wraps an existing native object.
		/// </summary>
		[Export("initWithCoder:")]
		public SQLiteConnectionTabView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
