/*
 * A plain BaseView subclass, registered under its own name so interface files can create it
 * through either constructor.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectHubDataSourceHostView")]
	public class SelectHubDataSourceHostView : BaseView
	{
		#region Constructors

		public SelectHubDataSourceHostView (IntPtr handle)
			: base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectHubDataSourceHostView (NSCoder coder)
			: base (coder)
		{
		}

		#endregion
	}
}
