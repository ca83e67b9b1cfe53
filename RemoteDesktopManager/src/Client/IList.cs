/*
 * Abstracts a grouped list: its groups, its items, group lookup by name, and a rename event.
 */
using System.Collections;

namespace Client
{
	public interface IList
	{
		event RenameListItemEventHandler ListItemRenamed;

		IListGroupCollection Groups { get; }

		IListItemCollection Items { get; }

		IListGroup FindListGroup(string groupName);
	}
}
