/*
 * An empty view class registered as DataSourceSettingsSerialTabView, so the nib of that name can
 * create it from a native handle or an archive.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceSettingsSerialTabView")]
	public partial class DataSourceSettingsSerialTabView : BaseView
	{
		#region Constructors

		public DataSourceSettingsSerialTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsSerialTabView (NSCoder coder) : base (coder)
		{
		}

		#endregion
		
		#region Methods
		#endregion
	}
}
