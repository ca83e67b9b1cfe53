/*
 * Settings editor registered for the AWS console connection descriptor. It loads its view from the
 * "AwsConnectionSettingsView" nib in the main bundle. Once the nib has awakened, it sets up the
 * secret key password control and binds that control's text to the connection model.
 */
using System;
using Foundation;
using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Logging;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls.PasswordField;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(AwsConsoleConnectionTypeDescriptor))]
	[Register ("AwsConnectionSettingsViewController")]
	public partial class AwsConnectionSettingsViewController : BaseSettingsViewController
	{
		public AwsConnectionSettingsViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public AwsConnectionSettingsViewController(NSCoder coder) : base(coder) { }

		public AwsConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AwsConnectionSettingsView", NSBundle.MainBundle){}

		#region Properties

		/// <summary>
		/// Hides the base View with a typed accessor; the cast throws if the loaded view is of
		/// another non-null type.
		/// </summary>
		public new AwsConnectionSettingsView View
		{
			get { return (AwsConnectionSettingsView)base.View; }
		}

		#endregion

		#region BaseSettingsViewController

		/// <summary>
		/// Runs after outlets are connected, so pvSecretAccessKeyId is usable here; ConnectionModel
		/// and its Aws object must already exist or the Bind line throws.
		/// </summary>
		public override void AwakeFromNib()
		{
			// Shows both extra buttons of the password control before the binding is made.
			this.pvSecretAccessKeyId.ShowToggleButton = true;
			this.pvSecretAccessKeyId.ShowOptionButton = true;
			// Two-way binding: edits in the text field write straight into
			// ConnectionModel.Aws.SecretAccessKey, so no explicit save step is needed.
			this.pvSecretAccessKeyId.TextField.Bind("Value", this.ConnectionModel.Aws,"secretAccessKey",ObjectHelper.NSDictionaryEmpty);
		}

		#endregion
	}
}
