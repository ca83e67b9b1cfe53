/*
 * Pairs one toolbar item with the group, default and selectable flags that Delegate uses to lay
 * out the toolbar. Id is read from Item.Identifier on each access, so reading it before Item is
 * set throws.
 */
using AppKit;
namespace Daldevel.RemoteDesktopManager.Decorators
{
    class ToolbarItemInfo
    {
        bool _Default;
        string _Group;
        string _Id { get { return Item.Identifier; } }

        NSToolbarItem _Item;
        bool _Selectable;

        #region Properties

        public bool Default
        {
            get { return _Default; }
            set { _Default = value; }
        }

        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        public string Id { get => _Id; }

        public NSToolbarItem Item
        {
            get { return _Item; }
            set { _Item = value; }
        }

        public bool Selectable
        {
            get { return _Selectable; }
            set { _Selectable = value; }
        }

        #endregion
    }
}
