using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;

namespace Client
{
	public partial class ListItemCollection
	{
		/// <summary>The items in list order (what enumerating the collection yields).</summary>
		public IEnumerable<IListItem> Nodes
		{
			get
			{
				for (int i = 0; i < Count; i++)
					yield return this[i];
			}
		}
	}
}
