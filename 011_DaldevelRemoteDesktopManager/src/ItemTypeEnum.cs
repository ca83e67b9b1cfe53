namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// All is 0 and acts as the default value. Later members keep their positions only while new
	/// ones are added after Misc.
	/// </summary>
	public enum ItemTypeEnum
	{
		All,
		Session,
		Contact,
		Credential,
		Document,
		Group,
		DataEntry,
		DataEntryTemplate,
		SessionTool,
		Template,
		Import,
		VPN,
		Sync,
		General,
		Misc
	}
}
