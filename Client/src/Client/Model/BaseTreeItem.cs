/*
 * Generic base for tree nodes: each node holds an entry of type T, an optional parent and a list
 * of children that grows only through AddChild. Subclasses supply GroupString and HasValue and may
 * set IsGroup and Name, while the constructor sets Entry, Parent and IsSearchRoot. AddChild does
 * not set the child's Parent, which comes from the child's constructor or the public setter.
 */
using System.Collections.Generic;
using Client.Interfaces;

namespace Client.Model
{
    public abstract class BaseTreeItem<T> : ITreeItem where T : class
    {
        #region Fields

        private T entry;
        private bool isGroup;
        private bool isSearchRoot;
        private string name;
        private ITreeItem parent;

        protected readonly List<BaseTreeItem<T>> children = new List<BaseTreeItem<T>>();

        #endregion

        #region Abstract Properties implementation

        public abstract string GroupString { get; }

        public abstract bool HasValue { get; }

        #endregion

        #region Ctor

        protected BaseTreeItem(T entry, BaseTreeItem<T> parent, bool isSearchRoot = false)
        {
            Entry = entry;
            Parent = parent;
            IsSearchRoot = isSearchRoot;
        }

        #endregion

        #region Properties

        public virtual ITreeItem[] Children
        {
            get
            {
                // Returns a fresh array copy, so callers cannot add or remove children through it,
                // though the child objects themselves are shared.
                var res = children.ToArray();
                return res;
            }
        }

        public T Entry { get => entry; private set => entry = value; }

        public virtual bool IsGroup { get => isGroup; protected set => isGroup = value; }

        public bool IsRoot => Parent == null;

        public bool IsSearchRoot { get => isSearchRoot; private set => isSearchRoot = value; }

        public virtual string Name { get => name; protected set => name = value; }

        public ITreeItem Parent { get => parent; set => parent = value; }

        #endregion

        #region Public methods

        public void AddChild(BaseTreeItem<T> child)
        {
            children.Add(child);
        }

        #endregion
    }
}
