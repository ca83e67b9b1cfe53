using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class TerminalScriptService : ITerminalScriptService
	{
		#region IService Implementation

		public string ServiceName
		{
			get { return "TerminalScriptService"; }
		}

		#endregion
		
		public TerminalScriptService()
		{
		}

		/// <summary>
		/// Gets the terminal control for the selected connection. 
		/// </summary>
		/// <param name="connection">The selected connection</param>
		/// <returns>The terminal control for the connection.</returns>
		public IDaldevelTerminal GetOpenedEmbeddedTerminal(Business.Connection connection)
		{
			return TerminalScriptManager.GetOpenedEmbeddedTerminal(connection);
		}
	}
}
