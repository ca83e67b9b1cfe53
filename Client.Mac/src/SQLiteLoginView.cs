/*
 * Registered view class for the SQLite login nib; it only forwards the native handle and coder
 * constructors to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Components;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SQLiteLoginView")]
	public class SQLiteLoginView : BaseView
	{
		#region Constructors

		public SQLiteLoginView(nint handle) : base(handle) { }
		
		[Export ("initWithCoder:")]
		public SQLiteLoginView(NSCoder coder) : base(coder) { }
		#endregion

		/// <summary>
		/// There are no outlets on this view, so there is nothing to release.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
		}
	}
}
