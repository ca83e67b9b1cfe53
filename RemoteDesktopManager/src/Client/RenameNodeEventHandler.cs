/*
 * Handler signature for rename events on tree nodes and tree lists.
 */
namespace Client
{
	public delegate void RenameNodeEventHandler(object source, RenameNodeEventArgs args);
}
