/*
 * Embeds an Apple Remote Desktop session in the application window. The shared EmbeddedConnector
 * flow calls CreateFrame, which builds an EmbeddedARDView around the prepared result.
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

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[Obfuscation]
	[ConnectorForConnectionTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor), true)]
	public class EmbeddedARDConnector : EmbeddedConnector
	{
		public EmbeddedARDConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		/// <summary>
		/// Any exception while building the view is logged without being shown to the user and
		/// becomes null, which makes the base Connect abandon the open.
		/// </summary>
		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
		{
			try
			{
				return NewFrame(engine, result);
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				return null;
			}
		}

		private static IEmbeddedView NewFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
		{			
			return new EmbeddedARDView(connectionResult);
		}		
	}
}
