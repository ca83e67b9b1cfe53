/*
 * Builds the embedded Wayk view for a connection after making sure the credentials its preferred
 * auth type needs are present. Missing values are asked for from the user and written back onto
 * the connection's Wayk settings. A cancelled or still-empty prompt returns null instead of a
 * view.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Client.ConnectorForConnectionTypeDescriptor(typeof(Business.WaykConnectionTypeDescriptor), embedded: true)]
	public class EmbeddedWaykConnector : EmbeddedConnector
	{
		public EmbeddedWaykConnector() : base()
		{
		}

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			var type = result.Connection.Wayk.PreferredAuthType;

			switch (type)
			{
				case WaykAuthType.Username:
				case WaykAuthType.Token:
					{
						// Username and Token both need only the password. If it is still empty
						// after the prompt, no view is created.
						if (string.IsNullOrEmpty(result.Connection.Wayk.Password))
						{
							result.Connection.Wayk.Password = Kernel.UIService.ShowLoginPassword(UIResources.lblPassword);
						}

						if (string.IsNullOrEmpty(result.Connection.Wayk.Password))
						{
							return null;
						}
					}
					break;

				case WaykAuthType.UsernamePassword:
					// The dialog appears when either value is missing, and it replaces both, so a
					// stored username is overwritten by what the dialog returns.
					if (string.IsNullOrEmpty(result.Connection.Wayk.Password) || string.IsNullOrEmpty(result.Connection.Wayk.Username))
					{
						LoginUsernamePasswordViewController loginController = new LoginUsernamePasswordViewController();
						if (DialogHelper.RunSheetForController(loginController) != System.Windows.Forms.DialogResult.OK)
						{
							return null;
						}

						result.Connection.Wayk.Username = loginController.Username;
						result.Connection.Wayk.Password = loginController.Password;
					}
					break;
			}

			// Any other auth type reaches here with no credential check.
			return new EmbeddedWaykViewController(result);
		}
	}
}
