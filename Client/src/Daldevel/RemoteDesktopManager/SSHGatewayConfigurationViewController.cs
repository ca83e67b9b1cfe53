/*
 * Edits one SSH gateway for a connection through an SSHGatewayModel, exposed under the gateway key
 * for bindings. The public constructors wrap either a new gateway or what Clone returns for the
 * given one, and both load the view through the private constructor. When OK is clicked, the form
 * is validated first. The private key and credential mode chosen in the view are then written into
 * the model's gateway.
 */
using System;
using Client;
using Client.Scaffolds;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SSHGatewayConfigurationViewController")]
	public partial class SSHGatewayConfigurationViewController : BaseViewController
	{
		readonly Connection connection;
		readonly SSHGatewayModel gatewayModel;

		public SSHGatewayConfigurationViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public SSHGatewayConfigurationViewController (NSCoder coder) : base (coder)
		{
		}

		public SSHGatewayConfigurationViewController(Connection connection) : this()
		{
			this.connection = connection;
			this.gatewayModel = new SSHGatewayModel(new SSHGateway());
		}

		public SSHGatewayConfigurationViewController(Connection connection, SSHGateway gateway) : this()
		{
			this.connection = connection;
			// The model wraps what gateway.Clone() returns rather than the caller's instance.
			this.gatewayModel = new SSHGatewayModel(gateway.Clone());
		}

		SSHGatewayConfigurationViewController() : base(Properties.UIResources.SSHGatewayConfigurationView, NSBundle.MainBundle)
		{
		}


		[Export("gateway")]
		public SSHGatewayModel Gateway => gatewayModel;

		#region Outlets

		[Outlet]
		CredentialSelector credentialSelector { get; set; }

		[Outlet]
		PrivateKeyView pkGatewayPrivateKeyView { get; set; }

		[Outlet]
		PortSelectorView psGatewayPort { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (psGatewayPort != null)
			{
				psGatewayPort.Dispose();
				psGatewayPort = null;
			}

			if (pkGatewayPrivateKeyView != null)
			{
				pkGatewayPrivateKeyView.Dispose();
				pkGatewayPrivateKeyView = null;
			}

			if (credentialSelector != null)
			{
				credentialSelector.Dispose();
				credentialSelector = null;
			}
		}

		#endregion Outlets

		public new SSHGatewayConfigurationView View => (SSHGatewayConfigurationView)base.View;

		/// <summary>
		/// Each check returns false at the first failure, before anything is written to the
		/// gateway. The key type is always copied, but the key itself is stored only when the type
		/// is not NoPrivateKey.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
            {
				return false;
            }
			
			if (!ValidateForm())
            {
				return false;
            }

			if (!pkGatewayPrivateKeyView.OnBeforeOKClick())
			{
				return false;
			}


			var privateKey = pkGatewayPrivateKeyView.PrivateKey.DataPrivateKey;

			gatewayModel.SSHGateway.PrivateKeyType = privateKey.PrivateKeyType;

			if (gatewayModel.SSHGateway.PrivateKeyType != PrivateKeyType.NoPrivateKey)
			{
				gatewayModel.SSHGateway.SetPrivateKey(privateKey);
			}

			gatewayModel.SSHGateway.SaveCredentialModeInfo(credentialSelector.GetCredentialModeInfo());

			return true;
		}

		/// <summary>
		/// Host is the only required field; a null or empty host shows an error and blocks OK.
		/// </summary>
		private bool ValidateForm()
		{
			if (string.IsNullOrEmpty(gatewayModel.Host))
			{
				var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);

				return false;
			}

			return true;
		}
	}
}
