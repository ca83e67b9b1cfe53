/*
 * Holds encryption-related option data as byte arrays plus a lock flag for XML storage. Properties
 * left at null or false are omitted when serialized, and unrecognized elements are kept in
 * UnknownProperties.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable()]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class OptionEncryption
    {
        [DefaultValue(null)]
        public byte[] BiometricEncryptedLocalKey { get; set; }

        /// <summary>
        /// Hash of Token password
        /// </summary>
        [DefaultValue(null)]
        public byte[] Hash { get; set; }

        [DefaultValue(false)]
        public bool IsEncryptedByLock { get; set; }

        [DefaultValue(null)]
        public byte[] LocalKeyStored { get; set; }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }
    }
}
