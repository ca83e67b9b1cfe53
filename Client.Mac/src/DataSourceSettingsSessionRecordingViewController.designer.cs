namespace Daldevel.RemoteDesktopManager {
	using System;

	using Foundation;
	using AppKit;
	using Client;
	using Client.Controls;

	public partial class DataSourceSettingsSessionRecordingViewController : BgalvoTecSourceSettingsViewController {
		#region Octo Generated Base Class

		public DataSourceSettingsSessionRecordingViewController (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsSessionRecordingViewController (NSCoder coder) : base (coder)
		{
		}

		#pragma warning disable 1591

		public DataSourceSettingsSessionRecordingViewController () : base (Resources.DataSourceSettingsSessionRecordingView.ID, NSBundle.MainBundle)
		{
		}
		#pragma warning restore 1591

		public new DataSourceSettingsSessionRecordingView View {
			get {
				return (DataSourceSettingsSessionRecordingView)base.View;
			}
		}
		#endregion

		[Outlet]
		PortSelectorView psPort { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (psPort != null) {
				psPort.Dispose ();
				psPort = null;
			}
		}
	}
}
