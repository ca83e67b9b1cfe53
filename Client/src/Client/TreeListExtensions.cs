using Foundation;

namespace Client
{
	/// <summary>
	/// The front end's tree lists are TreeList objects; views read their nodes as an array for a
	/// tree controller's content through the core's ITreeList.
	/// </summary>
	public static class TreeListExtensions
	{
		extension(ITreeList treeList)
		{
			public NSArray TreeNodes => (treeList as TreeList)?.TreeNodes;
		}
	}
}
