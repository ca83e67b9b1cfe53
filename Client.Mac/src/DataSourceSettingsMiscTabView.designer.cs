namespace Daldevel.RemoteDesktopManager
{
	using System;

	using System.CodeDom.Compiler;

	using Foundation;

	using Client;

	[Register ("DataSourceSettingsMiscTabView")]
	public class DataSourceSettingsMiscTabView : BaseView
	{
		public DataSourceSettingsMiscTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsMiscTabView (NSCoder coder) : base (coder)
		{
		}
	}
}
