/*
 * Binds the native serial connection type to an embedded connector. The connector builds an
 * EmbeddedNativeSerialViewController from the connection result. SetTerminal hands a terminal and
 * its connection to DaldevelTerminalManager for serial setup.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The attribute is applied twice, once with true and once with false, so the serial descriptor
	/// is registered for both values of that flag.
	/// </summary>
	[ConnectorForConnectionTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor), false)]
	public class EmbeddedNativeSerialConnector : EmbeddedConnector
	{
		public EmbeddedNativeSerialConnector()
		{
		}

		/// <summary>
		/// Sets up the given terminal from the connection through DaldevelTerminalManager.
		/// </summary>
		public static void SetTerminal (SerialTerminal terminal, Connection connection)
		{
			DaldevelTerminalManager.SetupSerialTerminal (terminal, connection);
		}

		/// <summary>
		/// Override that supplies the embedded view; the result is passed unchanged to the
		/// controller.
		/// </summary>
		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return new EmbeddedNativeSerialViewController (result);
		}
	}
}
