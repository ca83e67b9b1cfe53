/*
 * Holds one security group's name and its view, add, edit and delete permission flags as a Cocoa
 * object, so AppKit bindings can read and edit them by key. Each exported property wraps a private
 * field. Each setter brackets its write with WillChangeValue and DidChangeValue under the same key
 * string as its Export name, and that pairing is what notifies key-value observers. Clone and
 * CopyWithZone both build the new instance through the copy constructor, so .NET callers and Cocoa
 * copy requests produce the same duplicate.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class GroupInfoGrid : NSObject, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Wraps an existing native object and leaves every field at its default.
        /// </summary>
        public GroupInfoGrid(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Copies Name and the four CanView, CanAdd, CanEdit and CanDelete values through their
        /// setters, so each assignment raises change notifications; groupInfoGrid must not be null.
        /// </summary>
        public GroupInfoGrid(GroupInfoGrid groupInfoGrid)
        {
            Name = groupInfoGrid.Name;
            CanView = groupInfoGrid.CanView;
            CanAdd = groupInfoGrid.CanAdd;
            CanEdit = groupInfoGrid.CanEdit;
            CanDelete = groupInfoGrid.CanDelete;
        }
        /// <summary>
        /// Every permission starts off; going through the setters fires notifications even though
        /// the fields already default to false.
        /// </summary>
        public GroupInfoGrid()
        {
            CanView = false;
            CanAdd = false;
            CanEdit = false;
            CanDelete = false;
        }
        #endregion

        #region Properties
        bool canAddHolder;
        [Export("canAdd")]
        public bool CanAdd
        {
            get
            {
                return canAddHolder;
            }
            set
            {
                // Calling before and after the store lets key-value observers see both the old and
                // new value; a missing or mismatched key would leave bound controls showing stale
                // data.
                WillChangeValue("canAdd");
                canAddHolder = value;
                DidChangeValue("canAdd");
            }
        }

        /// <summary>
        /// The Enabled flags are separate from the permission values themselves and are never
        /// assigned inside this class, so they keep their defaults until outside code sets them.
        /// </summary>
        bool canAddEnabledHolder;
        [Export("canAddEnabled")]
        public bool CanAddEnabled
        {
            get
            {
                return canAddEnabledHolder;
            }
            set
            {
                WillChangeValue("canAddEnabled");
                canAddEnabledHolder = value;
                DidChangeValue("canAddEnabled");
            }
        }

        bool canDeleteHolder;
        [Export("canDelete")]
        public bool CanDelete
        {
            get
            {
                return canDeleteHolder;
            }
            set
            {
                WillChangeValue("canDelete");
                canDeleteHolder = value;
                DidChangeValue("canDelete");
            }
        }

        bool canDeleteEnabledHolder;
        [Export("canDeleteEnabled")]
        public bool CanDeleteEnabled
        {
            get
            {
                return canDeleteEnabledHolder;
            }
            set
            {
                WillChangeValue("canDeleteEnabled");
                canDeleteEnabledHolder = value;
                DidChangeValue("canDeleteEnabled");
            }
        }

        bool canEditHolder;
        [Export("canEdit")]
        public bool CanEdit
        {
            get
            {
                return canEditHolder;
            }
            set
            {
                WillChangeValue("canEdit");
                canEditHolder = value;
                DidChangeValue("canEdit");
            }
        }

        bool canEditEnabledHolder;
        [Export("canEditEnabled")]
        public bool CanEditEnabled
        {
            get
            {
                return canEditEnabledHolder;
            }
            set
            {
                WillChangeValue("canEditEnabled");
                canEditEnabledHolder = value;
                DidChangeValue("canEditEnabled");
            }
        }

        bool canViewHolder;
        [Export("canView")]
        public bool CanView
        {
            get
            {
                return canViewHolder;
            }
            set
            {
                WillChangeValue("canView");
                canViewHolder = value;
                DidChangeValue("canView");
            }
        }

        /// <summary>
        /// ID has no Export and raises no change notifications, so bindings cannot see it and
        /// changing it updates no observer.
        /// </summary>
        Guid idHolder;
        public Guid ID
        {
            get
            {
                return idHolder;
            }
            set
            {
                idHolder = value;
            }
        }

        string nameHolder;
        [Export("name")]
        public string Name
        {
            get
            {
                return nameHolder;
            }
            set
            {
                WillChangeValue("name");
                nameHolder = value;
                DidChangeValue("name");
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The clone carries exactly the fields the copy constructor assigns.
        /// </summary>
        public virtual object Clone()
        {
            return new GroupInfoGrid(this);
        }

        /// <summary>
        /// Answers Cocoa's copy request with a managed clone; the retain paired with autorelease
        /// gives the native copy an extra reference that the current autorelease pool drops later,
        /// so it outlives this call.
        /// </summary>
        [Export("copyWithZone:")]
        public virtual NSObject CopyWithZone(IntPtr zone)
        {
            var copy = (GroupInfoGrid)Clone();
            var t = copy.DangerousRetain().DangerousAutorelease();
            return copy;
        }
        #endregion
    }
}
