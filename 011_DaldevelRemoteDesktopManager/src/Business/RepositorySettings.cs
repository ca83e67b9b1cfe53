using Daldevel.Cryptography;
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Stored as a gzip-compressed serialized block; the pre-generated serializer assembly named
    /// here must match this type's shape.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [SharedModel]
    public class RepositorySettings
    {
        public RepositorySettings()
        {

        }

        public QuickAddEntry[] QuickAddEntries { get; set; }


        /// <summary>
        /// Produces the compressed text form that Populate reads back.
        /// </summary>
        public string GetCompressedAndFormatedString()
        {
            return Daldevel.RemoteDesktopManager.Data.Add.DataBlockMarshaller.AddGZip(this);
        }


        /// <summary>
        /// Null or empty input leaves the current entries untouched instead of clearing them.
        /// </summary>
        public void Populate(string compressedData)
        {
            if (string.IsNullOrEmpty(compressedData))
            {
                return;
            }

            RepositorySettings repositorySettings = Daldevel.RemoteDesktopManager.Data.Add.DataBlockMarshaller.GetGZip<RepositorySettings>(compressedData, true);
            // Only QuickAddEntries is copied; any new property must be added here too or it will
            // be lost when loading.
            this.QuickAddEntries = repositorySettings.QuickAddEntries;
        }
    }

    [Serializable]
    [SharedModel]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class QuickAddEntry
    {
        public QuickAddEntry()
        {

        }

        /// <summary>
        /// Stored as a plain int, so renumbering the connection type enum would change what saved
        /// entries mean.
        /// </summary>
        public int ConnectionType { get; set; }
        public int? SubConnectionType { get; set; }
    }
}
