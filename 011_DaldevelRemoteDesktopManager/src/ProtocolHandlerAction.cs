namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Unknown is 0. Select is 7.
	/// </summary>
	public enum ProtocolHandlerAction
	{
		Unknown,
		Open,
		Edit,
		View,
		Find,
		OpenWithMacro,
		ExportReport,
		Select
	}
}
