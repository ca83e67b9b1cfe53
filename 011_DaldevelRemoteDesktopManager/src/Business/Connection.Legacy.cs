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
