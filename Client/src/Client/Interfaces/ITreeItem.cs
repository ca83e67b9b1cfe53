/*
 * Read-only view of a node in a tree, with group, value and root flags, a name, a parent and child
 * nodes.
 */
namespace Client.Interfaces
{
    public interface ITreeItem
    {
        bool IsGroup { get; }
        bool HasValue { get; }
        string GroupString { get; }

        bool IsRoot { get; }
        bool IsSearchRoot { get; }

        string Name { get; }

        ITreeItem Parent { get; }
        ITreeItem[] Children { get; }
    }
}
