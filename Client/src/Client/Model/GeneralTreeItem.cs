/*
 * Non-generic tree node whose entry is a plain object and whose name, group string and flags come
 * from the constructor rather than from subclasses. AddChild only appends to the list, and Parent
 * comes from the constructor or its public setter.
 */
using System.Collections.Generic;

namespace Client.Model
{
    public class GeneralTreeItem
    {
	    private readonly List<GeneralTreeItem> children = new List<GeneralTreeItem>();
	    private object entry;
	    private string groupString;
	    private bool isGroup;
	    private bool isSearchRoot;
	    private string name;
	    private GeneralTreeItem parent;

        /// <summary>
        /// Leaves every field at its default: Entry and Name are null and IsRoot is true.
        /// </summary>
        public GeneralTreeItem()
        {
        }

        public GeneralTreeItem(string name, object entry, GeneralTreeItem parent, string groupString, bool isGroup = false, bool isSearchRoot = false)
        {
            Name = name;
            Entry = entry;
            IsGroup = isGroup;
            Parent = parent;
            IsSearchRoot = isSearchRoot;
            GroupString = groupString;
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers can add or remove children directly
        /// without AddChild.
        /// </summary>
        public virtual List<GeneralTreeItem> Children => children;

        public object Entry { get => entry; private set => entry = value; }

        public string GroupString { get => groupString; protected set => groupString = value; }

        public bool IsGroup { get => isGroup; protected set => isGroup = value; }

        public bool IsRoot => Parent == null;

        public bool IsSearchRoot { get => isSearchRoot; private set => isSearchRoot = value; }

        public string Name { get => name; protected set => name = value; }

        public GeneralTreeItem Parent { get => parent; set => parent = value; }

        public void AddChild(GeneralTreeItem child)
        {
	        children.Add(child);
        }
    }
}
