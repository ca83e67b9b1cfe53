/*
 * A view registered with the Objective-C runtime as ConnectionListView, created either from an
 * existing native handle or decoded through initWithCoder: from an archived interface.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Daldevel.Mac.UI.Extensions;
using Daldevel.Mac.AddOn;
using Client.Controls;
using Debug = System.Diagnostics.Debug;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionListView")]
	public class ConnectionListView : BaseView
	{
		#region Constructors

		public ConnectionListView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionListView (Foundation.NSCoder coder) : base (coder)
		{
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Its body is empty, so calling it has no effect.
		/// </summary>
		private void CloseAllSessions ()
		{
	
		}
		#endregion
	}
}
