/*
 * Describes an item view that wraps a Connection together with its category, template, item type,
 * keywords and display naming.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client
{
	public interface IConnectionItemView
	{
		Connection Connection { get; set; }
		ConnectionCategory? ConnectionCategory { get; set; }
		DataEntryTemplate DataEntryTemplate { get; set; }
		DataEntryTemplateGroup? DataEntryTemplateGroup { get; set; }
		/// <summary>
		/// Id is read-only here, and so is NameWithSuffix.
		/// </summary>
		string Id { get; }
		ItemTypeEnum ItemType { get; set; }
		string[] Keywords { get; set; }
		string Name { get; set; }
		/// <summary>
		/// How Name and Suffix combine is left to implementers.
		/// </summary>
		string NameWithSuffix { get; }
		string Suffix { get; set; }
	}
}
