/*
 * Handler signature for rename events on list items and list collections.
 */
namespace Client
{
	public delegate void RenameListItemEventHandler(object source, RenameListItemEventArgs args);
}
