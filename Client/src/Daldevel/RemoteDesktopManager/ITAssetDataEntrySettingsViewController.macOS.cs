/*
 * Shows the IT asset settings by hosting a ConnectionMetaInformationViewController: LoadView
 * creates it and takes its view, and OnBeforeOKClick hands the OK handling to it.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DataEntryITAssetConnectionTypeDescriptor))]
	public class ITAssetDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		private ConnectionMetaInformationViewController controller;
		
		/// <summary>
		/// No nib is named, so the view comes only from LoadView; the engine argument is not passed
		/// on.
		/// </summary>
		public ITAssetDataEntrySettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, null)
		{
		}

		public override void LoadView()
		{
			this.controller = new ConnectionMetaInformationViewController(true);
			this.controller.ConnectionModel = ConnectionModel;
			this.View = this.controller.View;
		}
		
		public override bool OnBeforeOKClick()
		{
			return this.controller.OnBeforeOKClick();
		}
	}
}
