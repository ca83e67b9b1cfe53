namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The display mode a data entry opens in, as the session menu reads it from the entry's own
	/// display mode (the data entry service resolves the default).
	/// </summary>
	public static class ConnectionDisplayModeExtensions
	{
		public static ConnectionDisplayMode GetDataEntryDisplayMode(this ConnectionDisplayMode displayMode)
		{
			return Kernel.DataEntryConnectionTypeService.GetDataEntryDisplayMode(displayMode);
		}
	}
}
