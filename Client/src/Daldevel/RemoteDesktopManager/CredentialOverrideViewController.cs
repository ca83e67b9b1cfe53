/*
 * Shows a credential-override page that hosts a full credential connection editor. LoadView wraps
 * the override's Credentials in a temporary Connection and shows it through
 * ConnectionCredentialsOverrideViewController inside a ConnectionHostViewController that has a
 * sidebar and a changeable type. On OK, it copies the override flag, user name and password back
 * to the override. Release tears down both child controllers.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public class CredentialOverrideViewController : BaseOverrideTabHostController
	{
		#region Constructors

		public CredentialOverrideViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public CredentialOverrideViewController (NSCoder coder) : base (coder)
		{
		}

		public CredentialOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(String.Empty, connectionOverride, connection, overrideMode)
		{
		}

		#endregion

		private ConnectionHostViewController _hostController;

		private ConnectionCredentialsOverrideViewController _credOverrideController;
		
		public override void LoadView()
		{
			if (this.ConnectionOverride.OverrideCredential)
			{
				// When overriding with no linked credential entry, the inline user name and
				// password seed the editor's credentials.
				if (string.IsNullOrEmpty(this.ConnectionOverride.CredentialConnectionID))
				{
					this.ConnectionOverride.Credentials.UserName = this.ConnectionOverride.UserName;
					this.ConnectionOverride.Credentials.Password = this.ConnectionOverride.Password;
				}
			}

			// The temporary connection carries only the override's Credentials for the editor to
			// work on.
			Connection _conn = new Connection()
			{
				Credentials = this.ConnectionOverride.Credentials,
			};

			_credOverrideController = new ConnectionCredentialsOverrideViewController(_conn);

			_credOverrideController.OverrideCredentials = this.ConnectionOverride.OverrideCredential;

			_hostController = new ConnectionHostViewController(_credOverrideController, _conn, 
				                                                 ConnectionType.Credential,
			                                                     this.overrideMode);
			_hostController.ShowSidebar = true;
			_hostController.CanChangeType = true;
			this.View = _hostController.View;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if(_credOverrideController != null)
			{
				ConnectionOverride.OverrideCredential = _credOverrideController.OverrideCredentials;

				if(ConnectionOverride.OverrideCredential)
				{
					// A user name or password unlinks any credential entry and copies both values
					// into the override's own fields. If both are empty, those fields are blanked.
					if(!string.IsNullOrEmpty(ConnectionOverride.Credentials.UserName) || !string.IsNullOrEmpty(ConnectionOverride.Credentials.Password))
					{
						//Clear credential repository
						ConnectionOverride.CredentialConnectionID = string.Empty;

						ConnectionOverride.UserName = ConnectionOverride.Credentials.UserName;
						ConnectionOverride.Password = ConnectionOverride.Credentials.Password;
					}
					else
					{
						ConnectionOverride.UserName = string.Empty;
						ConnectionOverride.Password = string.Empty;
					}
				}
			}

			return true;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// The children are released only after the base release succeeds. They are then set to
			// null, so a second call does not touch them.
			_credOverrideController?.Release();

			_credOverrideController = null;

			_hostController?.Release();

			_hostController = null;

			return true;
		}

        protected override BaseConnectionOverride CreateOverride()
        {
			var result = base.CreateOverride();

			// A new override starts with the Credentials of a freshly created credential-type
			// connection.
			result.Credentials = Kernel.ConnectionService.CreateConnectionInstance(ConnectionType.Credential, false).Credentials;

			return result;
		}

        /// <summary>
        /// There are no tabs because LoadView supplies the whole view.
        /// </summary>
        protected override void LoadTabs()
        {
        }
    }
}
