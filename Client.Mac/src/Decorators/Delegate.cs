/*
 * Supplies AppKit with the toolbar's identifiers and items, all taken from the owning
 * ToolbarControlDecorator's _toolbarItems list. The constructor copies the allowed and default
 * identifiers once, so it must run after that list is filled. Selectable identifiers and inserted
 * items are read from the live list on each call.
 */
using AppKit;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Decorators;

namespace Daldevel.RemoteDesktopManager.Decorators
{
    class Delegate : NSToolbarDelegate
    {
        readonly string[] _DefaultIdentifiers;
        readonly string[] _AllowedIdentifiers;
        readonly ToolbarControlDecorator _owner;

        public Delegate(ToolbarControlDecorator owner)
        {
            _owner = owner;

            // Every built item's id, followed by the standard space and flexible space
            // identifiers.
            _AllowedIdentifiers = new List<string>(from i in _owner._toolbarItems select i.Id)
            {
                (string)AppkitConstants.NSToolbarSpaceItemIdentifier,
                (string)AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier
            }.ToArray();

            var defIdentifiers = new List<string>();

            // GroupBy keeps groups in the order their first item appears. With today's items that
            // gives ChangeViewGroup, Activity, ToggleNavigationGroup, so the defaults are items,
            // flexible space, items, flexible space, items.
            var defItemsGroup = _owner._toolbarItems.Where(x => x.Default).GroupBy(x => x.Group).ToArray();

            for (int i = 0; i < defItemsGroup.Length; i++)
            {
                defIdentifiers.AddRange(from item in defItemsGroup[i] select item.Id);
                if (defItemsGroup[i].Count() == 1 || i != defItemsGroup.Length - 1)// add a space after a single item group or after any group that is not the last one
                {
                    defIdentifiers.Add((string)AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier);
                }
            }

            // Only reached when the last group holds a single item, because the loop then adds a
            // trailing space.
            if (defIdentifiers.LastOrDefault() == (string)AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier)// remove last space if its last item
            {
                defIdentifiers.RemoveAt(defIdentifiers.Count - 1);
            }

            _DefaultIdentifiers = defIdentifiers.ToArray();
        }

        public override string[] AllowedItemIdentifiers(NSToolbar toolbar)
        {
            return _AllowedIdentifiers;
        }

        public override string[] DefaultItemIdentifiers(NSToolbar toolbar)
        {
            return _DefaultIdentifiers;
        }

        public override void DidRemoveItem(NSNotification notification)
        {

        }

        public override string[] SelectableItemIdentifiers(NSToolbar toolbar)
        {
            // Every item built by ToolbarControlDecorator has Selectable false, so this currently
            // returns an empty array.
            return _owner._toolbarItems.Where(x => x.Selectable).Select(x => x.Id).ToArray();
        }

        public override void WillAddItem(NSNotification notification)
        {

        }

        public override NSToolbarItem WillInsertItem(NSToolbar toolbar, string itemIdentifier, bool willBeInserted)
        {
            // Returns the NSToolbarItem instance the decorator built. An unknown identifier yields
            // null.
            ToolbarItemInfo tempItemInfo = _owner._toolbarItems.FirstOrDefault(x => x.Id == itemIdentifier);
            if (tempItemInfo != null)
            {
                return tempItemInfo.Item;
            }
            return null;
        }
    }
}
