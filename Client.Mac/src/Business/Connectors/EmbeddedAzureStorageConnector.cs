/*
 * Creates the embedded Azure storage explorer view for connections of the Azure table storage
 * descriptor type named in the attribute.
 */
using System;

using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(AzureTableStorageConnectionTypeDescriptor))]
	public class EmbeddedAzureStorageConnector: EmbeddedConnector
	{
		public EmbeddedAzureStorageConnector()
		{
		}

		/// <summary>
		/// Any exception raised while building the view controller is logged and swallowed, so the
		/// method returns null instead of throwing.
		/// </summary>
		protected override IEmbeddedView CreateFrame (EmbeddedConnectionResult connectionResult)
		{
			try {
				return new EmbeddedAzureStorageExplorerViewController(connectionResult);
			} catch (Exception e) {
				LogService.LogError (e);
				return null;
			}
		}
	}
}
