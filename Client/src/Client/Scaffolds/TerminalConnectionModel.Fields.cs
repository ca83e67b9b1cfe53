namespace Client.Scaffolds
{
	public partial class TerminalConnectionModel
	{
		/// <summary>The wrapped connection, under the second name some pieces of this class use: the same object as terminalConnection.</summary>
		private Daldevel.RemoteDesktopManager.Business.TerminalConnection cd086811d5d8f7c62d7377123c5ff2e40 => terminalConnection;

		/// <summary>Keys the class reports itself (read by AutomaticallyNotifiesObserversForKey); none besides its fixed list.</summary>
		private static readonly string[] ExcludedProperties;

		/// <summary>The wrapped connection.</summary>
		public Daldevel.RemoteDesktopManager.Business.TerminalConnection TerminalConnection => terminalConnection;
	}
}
