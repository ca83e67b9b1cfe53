using System.Linq;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// The macOS helpers the models call through this class: key-value compliant changes of the array
/// an owner exposes under a key (its observers hear each change at its indexes), tree paths and
/// menu lookups.
/// </summary>
public static partial class Extensions
{
    /// <summary>
    /// A resource class's text by its name, read through the class's ResourceManager; null when the class has none.
    /// </summary>
    public static string GetResourceValue<T>(string name)
    {
        var manager = typeof(T).GetProperty("ResourceManager")?.GetValue(null) as System.Resources.ResourceManager;
        return manager?.GetString(name);
    }

    public static NSString ToNSString(string value)
    {
        return new NSString(value);
    }

    public static uint InsertObject(NSMutableArray array, string key, NSObject owner, NSObject value)
    {
        return (uint)array.InsertObject(key, owner, value);
    }

    public static void InsertObjects(NSMutableArray array, string key, NSObject owner, NSObject[] values)
    {
        array.InsertObjects(key, owner, values);
    }

    public static void RemoveAllObjects(NSMutableArray array, string key, NSObject owner)
    {
        array.RemoveAllObjects(key, owner);
    }

    public static void RemoveObject(NSMutableArray array, string key, NSObject owner, uint index)
    {
        var indexes = NSIndexSet.FromIndex((nint)index);
        owner.WillChange(NSKeyValueChange.Removal, indexes, new NSString(key));
        array.RemoveObject((nint)index);
        owner.DidChange(NSKeyValueChange.Removal, indexes, new NSString(key));
    }

    public static void ReplaceObject(NSMutableArray array, string key, NSObject owner, uint index, NSObject value)
    {
        var indexes = NSIndexSet.FromIndex((nint)index);
        owner.WillChange(NSKeyValueChange.Replacement, indexes, new NSString(key));
        array.RemoveObject((nint)index);
        array.Insert(value, (nint)index);
        owner.DidChange(NSKeyValueChange.Replacement, indexes, new NSString(key));
    }

    /// <summary>
    /// The node the path reaches from node, the node at the path's given position: each later
    /// index picks a child of the node reached so far. Null when the path leaves the tree.
    /// </summary>
    public static NSObject Get(NSIndexPath path, int position, NSObject node)
    {
        for (var i = position + 1; i < path.Length && node != null; i++)
        {
            var children = (node as TreeNode)?.Children;
            var index = (int)path.IndexAtPosition(i);
            node = children != null && index < children.Count ? children[index] : null;
        }

        return node;
    }

    /// <summary>
    /// The menu item of that name, searched through the items and their sub-items.
    /// </summary>
    public static IToolStripMenuItem Find(IToolStripMenuItem[] menus, string name)
    {
        foreach (var menu in menus ?? new IToolStripMenuItem[0])
        {
            if (menu == null)
            {
                continue;
            }

            if (menu.Name == name)
            {
                return menu;
            }

            var found = Find(menu.DropDownItems?.ToArray(), name);

            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
