/*
 * Abstracts one named list group with header text; items join it through AddItem.
 */
namespace Client
{
	public interface IListGroup : IImageNode, ITagNode
	{
		string HeaderText { get; }

		string Name { get; }

		void AddItem(IListItem item);
	}
}
