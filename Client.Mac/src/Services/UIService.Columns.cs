namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The column names the list pickers bind to: the display table's columns (as the session views
	/// fill it), the template table's (UIHelper.GetTemplatesDataTable) and the alternate host list's.
	/// </summary>
	public partial class UIService
	{
		private const string LBLDisplayIndex = "DisplayNo";
		private const string LBLDisplayPrimary = "IsPrimary";
		private const string LBLDisplayHeight = "Height";
		private const string LBLDisplayWidth = "Width";
		private const string LBLTemplateIcon = "Icon";
		private const string LBLTemplateName = "Name";
		private const string LBLFRMModalName = "Name";
		private const string LBLSource = "Shared";
		private const string LBLID = "ID";

		private static class SelectEntryStrings
		{
			public const string Host = "Host";
		}
	}
}
