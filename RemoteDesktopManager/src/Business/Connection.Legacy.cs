using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The names newer callers use for members the entry holds under another name: the embedded
    /// ("legacy") sub-entries are the entry's Children and Parent, Copy is CloneFastCopy.
    /// </summary>
    public partial class Connection
    {
        [XmlIgnore]
        public Connection ParentLegacy
        {
            get => Parent;
            set => Parent = value;
        }

        [XmlIgnore]
        public bool IsChildLegacy => IsChild;

        [XmlIgnore]
        public bool HasChildrenLegacy => children != null && children.Count > 0;

        public void ClearChildrenLegacy() => ClearChildren();

        public void RemoveChildLegacy(Connection child) => RemoveConnection(child);

        public void AddChild(Connection child) => AddConnection(child);

        public bool IsSupported() => global::Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.IsSupported(this);

        public bool IsCheckedOut() => global::Daldevel.RemoteDesktopManager.Managers.ConnectionStateManager.IsCheckedOut(this);

        public bool IsAutomaticCheckOut() => global::Daldevel.RemoteDesktopManager.Managers.ConnectionStateManager.IsAutomaticCheckOut(this);

        public void RemoveChild(Connection child) => RemoveConnection(child);

        public string ExtractSerial() => global::Daldevel.RemoteDesktopManager.Managers.ConnectionManager.ExtractSerial(this);

        public string ExtractPassword() => global::Daldevel.RemoteDesktopManager.Managers.ConnectionManager.ExtractPassword(this, true);

        public bool AllowMultipleConnection() => global::Daldevel.RemoteDesktopManager.Kernel.OpenedConnectionService.AllowMultipleConnection(this);

        public bool CanCloseConnection() => global::Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CanCloseConnection(this);

        /// <summary>
        /// The ID of the entry that holds this one: the parent of an embedded child, else the ParentID link
        /// of a sub-entry; Guid.Empty for neither.
        /// </summary>
        [XmlIgnore]
        public Guid ParentConnectionId => Parent?.ID ?? (Guid.TryParse(ParentID, out Guid id) ? id : Guid.Empty);

        public Connection Copy(CloneOptions options = null) => CloneFastCopy(options);

        public Connection CloneConnection(bool deep) => Clone(deep);

        public void ClearFavoriteStatus() => ResetFavoriteStatus();

        public bool IsGroupType() => IsGroupConnection();

        [XmlIgnore]
        public bool IsExpired => HasMetaInformation && MetaInformation.IsExpired;

        [XmlIgnore]
        public bool IsExpiredWarranty => HasMetaInformation && MetaInformation.IsExpiredWarranty;
    }
}
