/*
 * Serializable root that holds all favorite folders under a CacheID, which each new instance sets
 * to a fresh GUID and deserialization replaces when the attribute is present. Find returns the
 * first folder whose Name equals the given name exactly and case-sensitively, or null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using D = System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute(AssemblyName = "Core.XmlSerializers")]
    public class FavoriteFolderContainer {
        public FavoriteFolderContainer() {
            this.CacheID = Guid.NewGuid().ToString();
        }

        private List<FavoriteFolder> folders = new List<FavoriteFolder>();

        [XmlAttribute()]
        public string CacheID {
            get;
            set;
        }

        public List<FavoriteFolder> Folders {
            get {
                return this.folders;
            }
            set {
                this.folders = value;
            }
        }

        public FavoriteFolder Find(string name) {
            var result = this.folders.Find(folder => folder.Name == name);

            return result;
        }
    }
}
