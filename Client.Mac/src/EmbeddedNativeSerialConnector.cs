/*
 * Connects the native serial connection type to its embedded view: when an embedded session for
 * that type opens, CreateFrame builds the serial view controller. The static SetTerminal is the
 * hook that controller calls during Setup to configure its terminal from the connection.
 */
using System.Windows.Forms;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registered for the serial descriptor under both values of the attribute's flag.
	/// </summary>
	[ConnectorForConnectionTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor), true)]
	public class EmbeddedNativeSerialConnector : EmbeddedConnector
	{
		#region Constructors

		public EmbeddedNativeSerialConnector()
		{
		}

		public static void SetTerminal(SerialTerminal terminal, Connection connection)
		{
			DaldevelTerminalManager.SetupSerialTerminal(terminal, connection);
		}

		#endregion Constructors

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return new EmbeddedNativeSerialViewController(result);
		}
	}
}
