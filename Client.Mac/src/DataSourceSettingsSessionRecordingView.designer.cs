namespace Daldevel.RemoteDesktopManager {
	using System;

	using Foundation;
	using AppKit;
	using ObjCRuntime;
	using Client;
	using Client.Controls;

	[Register ("DataSourceSettingsSessionRecordingView")]
	public partial class DataSourceSettingsSessionRecordingView : BaseView {
		#region Octo Generated Base Class

		public DataSourceSettingsSessionRecordingView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsSessionRecordingView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
