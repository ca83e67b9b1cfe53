/*
 * Builds the embedded view for Dropbox explorer entries by constructing an
 * EmbeddedDropBoxExplorerViewController from the connection result. Construction errors are caught
 * and logged, and a null view is returned in that case.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OptionProfiles;
using Daldevel.RemoteDesktopManager.Managers.VaultProviders;
using Daldevel.RemoteDesktopManager.Managers.Providers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Core;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.CredentialEntryParam;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using FreeRDP;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	/// <summary>
	/// Registered only for the false value of the descriptor flag.
	/// </summary>
	[ConnectorForConnectionTypeDescriptor(typeof(DropBoxExplorerConnectionTypeDescriptor), false)]
	public class EmbeddedDropBoxConnector : EmbeddedConnector
	{
		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
		{
			IEmbeddedView result;
			try
			{
				// The whole connection result is passed to the controller, which works from it
				// directly.
				result = new EmbeddedDropBoxExplorerViewController(connectionResult);
			}
			catch (Exception ex)
			{
				// A failed construction is logged as an error, and the null return is left for the
				// caller to handle.
				LogManager.LogError(ex);
				result = null;
			}
			return result;
		}
	}
}
