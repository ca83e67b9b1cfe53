/*
 * Abstracts a list's item collection: read-only indexed access, bulk add, clear, count and a
 * rename event.
 */
using System.Collections;
using System.Collections.Generic;

namespace Client
{
	public interface IListItemCollection : IEnumerable
	{
		event RenameListItemEventHandler ListItemRenamed;

		int Count { get; }

		IListItem this[int index] { get; }

		void AddRange(IEnumerable<IListItem> items);

		void Clear();
	}
}
