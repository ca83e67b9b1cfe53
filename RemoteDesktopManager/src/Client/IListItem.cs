/*
 * Abstracts one list row: bold state, owning group, sub-items dictionary and a rename event.
 */
using System.Collections;

namespace Client
{
	public interface IListItem : IImageNode, ITagNode
	{
		event RenameListItemEventHandler OnChangedName;

		bool Bold { get; set; }


		IListGroup Group { get; set; }


		IDictionary SubItems { get; }
	}
}
