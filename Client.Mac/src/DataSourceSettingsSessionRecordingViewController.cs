/*
 * Session recording page of the data source settings; when the nib loads, it binds the port
 * selector's port and enabled state to the settings model.
 */
namespace Daldevel.RemoteDesktopManager {
	using AppKit;
	using Client;
	using Client.Controls;
	
	using Foundation;

	[Register("DataSourceSettingsSessionRecordingViewController")]
	public partial class DataSourceSettingsSessionRecordingViewController : BgalvoTecSourceSettingsViewController
	{
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Continuous updates write the port into recordingServerCommunicationPort while it is
			// being edited.
			psPort.Bind("port", DataSourceSettingsModel, "recordingServerCommunicationPort", new NSObjectExtensions.BindingOptions(){ ContinuouslyUpdatesValue = true });
			psPort.Bind("enabled", DataSourceSettingsModel, "recordingServerEnabled", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
		}
	}
}
