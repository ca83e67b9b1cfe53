/*
 * Answers AppKit's toolbar delegate questions from the decorator's quick toolbar entries. The
 * allowed and default identifier lists are fixed in the constructor. WillInsertItem and
 * SelectableItemIdentifiers read the list on every call instead. WillInsertItem hands back the
 * prebuilt item whose identifier matches, or null when none does.
 */
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Decorators
{
	public partial class RibbonControlDecorator
	{
		private class RibbonToolbarDelegate : NSToolbarDelegate
		{
			private readonly string[] _allowedToolbarItems;
			private readonly RibbonControlDecorator _decorator;
			private readonly string[] _defaultToolbarIdentifiers;
		
			public RibbonToolbarDelegate (RibbonControlDecorator decorator)
			{
				_decorator = decorator;

				var allowedToolbarItems = new List<string>(from p in decorator._ribbonQuickToolbarControlStructs select p.Identifier)
					{AppkitConstants.NSToolbarSpaceItemIdentifier, AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier};
				_allowedToolbarItems = allowedToolbarItems.ToArray();

				//We're pushing the toolbar items to the far left and/or the far right, separated by flexible spaces.
				var allowedToolbarItems2 = new List<string>();
				var groups = decorator._ribbonQuickToolbarControlStructs
					.Where(p => p.Default)
					.GroupBy(p => p.Group)
					.ToArray();

				// Default entries are grouped by Group in order of first appearance. A flexible
				// space follows every group but the last, and a trailing one is dropped. Example:
				// GroupNone (six buttons), title, ToolbarFind (two or three items) gives the
				// buttons, space, title, space, then the find items.
				for (var i = 0; i < groups.Length; i++)
				{
					allowedToolbarItems2.AddRange(from p in groups[i] select p.Identifier);
					if (groups[i].Count() == 1 || i < groups.Length - 1)
					{
						allowedToolbarItems2.Add(AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier);
					}
				}

				if (allowedToolbarItems2.LastOrDefault() == AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier)
				{
					allowedToolbarItems2.RemoveAt(allowedToolbarItems2.Count - 1);
				}

				_defaultToolbarIdentifiers = allowedToolbarItems2.ToArray();
			}

			public override string[] AllowedItemIdentifiers (NSToolbar toolbar)
			{
				return _allowedToolbarItems;
			}

			public override string[] DefaultItemIdentifiers (NSToolbar toolbar)
			{
				return _defaultToolbarIdentifiers;
			}
		
			public override void DidRemoveItem (NSNotification notification) {}

			/// <summary>
			/// With the entries the decorator builds, this yields an empty array, since none sets
			/// Selectable.
			/// </summary>
			public override string[] SelectableItemIdentifiers (NSToolbar toolbar)
			{
				return _decorator._ribbonQuickToolbarControlStructs
					.Where(p => p.Selectable)
					.Select(p => p.Identifier)
					.ToArray();
			}
		
			public override void WillAddItem (NSNotification notification) {}
		
			public override NSToolbarItem WillInsertItem (NSToolbar toolbar, string itemIdentifier, bool willBeInserted)
			{
				RibbonControlStruct returnItem = _decorator._ribbonQuickToolbarControlStructs.FirstOrDefault(p => p.Identifier == itemIdentifier);

				return returnItem?.Item;
			}
		}
	}
}
