/*
 * Builds the embedded view for Active Directory console connections. The view's construction is
 * wrapped so that a failure ends the open with no view instead of an exception. Only the
 * connection result is handed to the view, and the engine stays with the base connector.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using System;
using System.Reflection;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	/// <summary>
	/// Registered through the descriptor attribute as the connector for Active Directory console
	/// connections. It keeps no state of its own and only forwards the engine to its base.
	/// </summary>
	[Obfuscation]
	[ConnectorForConnectionTypeDescriptor(typeof(ActiveDirectoryConsoleConnectionTypeDescriptor), true)]
	public class EmbeddedActiveDirectoryConsoleConnector : EmbeddedConnector
	{		
		public EmbeddedActiveDirectoryConsoleConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		/// <summary>
		/// Any exception while building the view is logged silently and null is returned. The base
		/// connector then opens nothing, and no message is shown.
		/// </summary>
		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
		{
			try
			{
				// The view constructor is the only work inside the try, so any exception it throws
				// is caught below.
				return NewFrame(result);
			}
			catch (Exception ex)
			{
				Managers.LogManager.LogSilentError(ex);
				return null;
			}
		}

		private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
		{			
			return new EmbeddedActiveDirectoryConsoleView(connectionResult);
		}		
	}
}
