/*
 * An empty view class registered as DataSourceSettingsVersionTabView, so a nib can create it from
 * a native handle or an archive.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceSettingsVersionTabView")]
	public partial class DataSourceSettingsVersionTabView : BaseView
	{
		#region Constructors

		public DataSourceSettingsVersionTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsVersionTabView (NSCoder coder) : base (coder)
		{
		}

		#endregion
		
		#region Methods
		#endregion
	}
}
