/*
 * Supplies the embedded view for CyberArk dashboard connections after two guards: the result must
 * carry a connection, and the CyberArk Vault product must be licensed. Only when both pass does
 * NewFrame build an EmbeddedCyberArkDashboardView from the engine and the connection result.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using System.Reflection;
using Daldevel.Licensing.Enums;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using EmbeddedCyberArkDashboardView = Client.Views.Embedded.EmbeddedCyberArkDashboardView;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
#pragma warning disable 1591
	/// <summary>
	/// The descriptor attribute appears twice, once with true and once with false, so this
	/// connector is registered under both values of that flag for the same descriptor.
	/// </summary>
	[Obfuscation]

	[ConnectorForConnectionTypeDescriptor(typeof(CyberArkDashboardConnectionTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof(CyberArkDashboardConnectionTypeDescriptor), false)]
	public class EmbeddedCyberArkDashboardConnector : EmbeddedConnector
	{
		public EmbeddedCyberArkDashboardConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		/// <summary>
		/// A missing connection or a missing license stops the open before the view is built. An
		/// invalid license is logged against the connection, and no message is shown here.
		/// </summary>
		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
		{
			if (result.Connection == null)
			{
				return null;
			}
			
			if (!RegistrationManager.IsLicensed(Engine, Product.CyberArkVault, true))
			{
				// The connection was checked for null above, so the log entry can always name it.
				LogManager.LogInvalidLicense(result.Connection, ProductLicense.ProductTypes.CyberArk);
				return null;
			}

			return NewFrame(engine, result);
		}

		private static IEmbeddedView NewFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
		{			
			return new EmbeddedCyberArkDashboardView(engine, connectionResult);
		}		
	}
}
