/*
 * One quick toolbar entry: its AppKit item, layout group, default placement and selectable flag.
 */
using AppKit;

namespace Daldevel.RemoteDesktopManager.Decorators
{
	public partial class RibbonControlDecorator
	{
		private class RibbonControlStruct
		{
			public NSToolbarItem Item;
			public string Group;
			public bool Default;
			public string Identifier => Item.Identifier;
			public bool Selectable;
		}
	}
}
