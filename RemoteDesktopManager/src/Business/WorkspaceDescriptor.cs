/*
 * Models a saved workspace layout as a tree for XML serialization. Split items hold child items
 * and tab items hold sessions. Each session refers either to an entry by ID or to a local
 * terminal. The XmlInclude attributes on the base class let the serializer read and write both
 * subclasses through the Children array. IsValid and GetAllSessions recurse through splits down to
 * tabs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlInclude(typeof(WorkspaceTabItem))]
    [XmlInclude(typeof(WorkspaceSplitItem))]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public abstract class BaseWorkspaceItem
    {
        /// <summary>
        /// This parameterless constructor is the one XmlSerializer uses; since the class is
        /// abstract, it only runs through a subclass.
        /// </summary>
        public BaseWorkspaceItem()
        {
        }

        public BaseWorkspaceItem(float width, float height)
        {
            this.Width = width;
            this.Height = height;
        }

        [DefaultValue(0)]
        public float Height { get; set; }

        [DefaultValue(0)]
        public float Width { get; set; }

        /// <summary>
        /// A tab is valid with at least one session; a split with at least one child, all valid.
        /// </summary>
        public bool IsValid()
        {
            // Example: a split holding one tab with a session and one empty tab is invalid, as is
            // a split whose Children is null.
            switch (this)
            {
                // The pattern variable is typed WorkspaceTabItem, so this calls the tab's own
                // IsValid rather than coming back into this method.
                case WorkspaceTabItem tab:
                    return tab.IsValid();
                case WorkspaceSplitItem split:
                    return split.Children != null && split.Children.Length > 0 && split.Children.All(c => c != null && c.IsValid());
                default:
                    return false;
            }
        }

        /// <summary>
        /// The sessions of every tab under this item, in layout order.
        /// </summary>
        public IEnumerable<WorkspaceSessionItem> GetAllSessions()
        {
            switch (this)
            {
                case WorkspaceTabItem tab:
                    // A null Sessions array yields an empty sequence rather than null.
                    return tab.Sessions ?? Enumerable.Empty<WorkspaceSessionItem>();
                case WorkspaceSplitItem split:
                    // Null children are skipped and nesting is flattened depth-first, so all
                    // sessions of the first child come before those of the second. The sequence is
                    // lazy, so the tree is walked only when it is enumerated.
                    return (split.Children ?? Array.Empty<BaseWorkspaceItem>()).Where(c => c != null).SelectMany(c => c.GetAllSessions());
                default:
                    return Enumerable.Empty<WorkspaceSessionItem>();
            }
        }
    }

    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class WorkspaceSessionItem
    {
        public WorkspaceSessionItem()
        {

        }

        /// <summary>
        /// Entry is the zero value, so a new item counts as an entry until ItemType is changed.
        /// </summary>
        [DefaultValue(Type.Entry)]
        public Type ItemType { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsBroadcasting { get; set; }

        public static WorkspaceSessionItem GetEntryItem(Guid id, bool isBroadcasting = false)
        {
            return new WorkspaceSessionItem() { ItemType = Type.Entry, ID = id, IsBroadcasting = isBroadcasting };
        }

        public static WorkspaceSessionItem GetLocalTerminalItem()
        {
            return new WorkspaceSessionItem() { ItemType = Type.LocalTerminal };
        }

        /// <summary>
        /// XmlSerializer honours the ShouldSerialize naming pattern, so ID is left out when it is
        /// Guid.Empty, as it is for local terminal items.
        /// </summary>
        public bool ShouldSerializeID() { return ID != Guid.Empty; }

        public enum Type
        {
            Entry,
            LocalTerminal,
        }


    }

    /// <summary>
    /// A split of the window: its children side by side, or one above the other when vertical.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class WorkspaceSplitItem : BaseWorkspaceItem
    {
        public WorkspaceSplitItem()
        {
        }

        public WorkspaceSplitItem(float width, float height, bool isVertical, BaseWorkspaceItem[] children) : base(width, height)
        {
            this.IsVertical = isVertical;
            this.Children = children;
        }

        /// <summary>
        /// Children may be null or contain null items. IsValid treats either case as invalid, and
        /// GetAllSessions skips them.
        /// </summary>
        public BaseWorkspaceItem[] Children { get; set; }

        [DefaultValue(false)]
        public bool IsVertical { get; set; }
    }

    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class WorkspaceTabItem : BaseWorkspaceItem
    {
        public WorkspaceTabItem()
        {
            // Starts with an empty session array, so a new tab is not valid until sessions are
            // added.
            this.Sessions = new WorkspaceSessionItem[] { };
        }

        public WorkspaceTabItem(float width, float height, WorkspaceSessionItem[] sessions) : base(width, height)
        {
            // The array is stored as given and may be null; IsValid and GetAllSessions both handle
            // null.
            this.Sessions = sessions;
        }

        public WorkspaceSessionItem[] Sessions { get; set; }

        public bool IsValid()
        {
            return this.Sessions != null && this.Sessions.Count() > 0;
        }

        public bool ShouldSerializeConnections()
        {
            return this.Sessions != null && this.Sessions.Count() > 0;
        }
    }
}
