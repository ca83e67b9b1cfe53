/*
 * Keeps an add-on session's settings as XML text and stores them compressed. CompressedProperties
 * is what XmlSerializer writes under the Properties element, while Properties exposes the plain
 * text, which is decompressed on first read and cached until the next set. The compression helpers
 * gzip and base64 only text that SerializationManager.IsXml accepts, and they decompress only text
 * it rejects, so packed or plain non-XML values pass through unchanged. The SetCredential
 * overrides let the add-on returned by AddOnManager rewrite the settings, and they store the
 * result back through Properties.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.Serialization;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AddOnConnection : BaseConnection, ISessionAddOnData
    {
        #region Variables
        private string compressedProperties;
        private string properties;

        #endregion

        #region Constructor
        public AddOnConnection()
        {
            this.AddOnDescription = string.Empty;
            this.AddOnVersion = string.Empty;
            this.Properties = string.Empty;
        }
        #endregion

        #region Methods
        public AddOnConnection Copy()
        {            
            // MemberwiseClone gives a shallow copy, so the clone also takes the cached plain-text
            // field along with the compressed one.
            AddOnConnection result = MemberwiseClone() as AddOnConnection;
            return result;
        }

        public bool IsSessionAddOnDataVersion()
        {
            return !string.IsNullOrEmpty(this.AddOnVersion);
        }

        public bool HasData()
        {
            return !string.IsNullOrEmpty(this.Properties);
        }

        /// <summary>
        /// A field of the add-on's settings: the text of the root's child element of that name (the add-on
        /// configurations serialize each property as one), or defaultValue when the settings hold none.
        /// </summary>
        public string GetStringField(string name, string defaultValue)
        {
            // Returns the default without parsing when the text is empty or IsXml rejects it. For
            // example, "<Settings><UserName>admin</UserName></Settings>" with name "UserName"
            // yields "admin", and a missing element yields defaultValue.
            if (!this.HasData() || IsNotXml(this.Properties)) return defaultValue;
            return System.Xml.Linq.XDocument.Parse(this.Properties).Root?.Element(name)?.Value ?? defaultValue;
        }
        #endregion
        /// <summary>
        /// Returns false and leaves the settings unchanged when the type is not AddOn, the value is
        /// null, the add-on is unknown, it lacks credential support, or it has no SessionAddOn3.
        /// The password and username overrides below follow the same rule.
        /// </summary>
        protected internal override bool SetCredentialDomain(Connection connection, ConnectionType type, string addonid, string domain)
        {
            if (type != ConnectionType.AddOn || domain == null) return false;
            var addOn = AddOnManager.GetAddOn(addonid);
            if (addOn == null || !addOn.SupportCredentials || addOn.SessionAddOn3 == null) return false;
            // Assigning through Properties clears the cached text and recompresses the result if
            // it is XML.
            this.Properties = addOn.SessionAddOn3.SetDomain(this.Properties, domain);                               
            return true;
        }

        protected internal override bool SetCredentialPassword(Connection connection, ConnectionType type, string addonid, string password)
        {
            if (type != ConnectionType.AddOn || password == null) return false;
            var addOn = AddOnManager.GetAddOn(addonid);
            if (addOn == null || !addOn.SupportCredentials || addOn.SessionAddOn3 == null) return false;
            this.Properties = addOn.SessionAddOn3.SetPassword(this.Properties, password);
            return true;
        }

        protected internal override bool SetCredentialUsername(Connection connection, ConnectionType type, string addonid, string username)
        {
            if (type != ConnectionType.AddOn || username == null) return false;
            var addOn = AddOnManager.GetAddOn(addonid);
            if (addOn == null || !addOn.SupportCredentials || addOn.SessionAddOn3 == null) return false;
            this.Properties = addOn.SessionAddOn3.SetUserName(this.Properties, username);
            return true;
        }

        #region Properties

        [DefaultValue("")]
        public string AddOnDescription { get; set; }

        [DefaultValue("")]
        public string AddOnVersion { get; set; }

        /// <summary>
        /// Excluded from XML because it is derived from the UserName element of the settings.
        /// </summary>
        [XmlIgnore]
        public string UserName => this.GetStringField("UserName", string.Empty);

        [DefaultValue("")]
        [XmlElement("Properties")]
        [DataContractMemberProperty("Properties", "ADVANCEDCONNECTIONPROPERTIES", AddOnName = "ADDONSETTINGS", Type = ConnectionPropertyType.MultilineString)]
        public string CompressedProperties
        {
            get
            {
                return this.compressedProperties;
            }
            set
            {
                // Only XML input is compressed. Text that is already compressed, such as a value
                // loaded from a saved file, is stored as it is, so it is never compressed twice.
                this.compressedProperties = CompressionUtilsEncodingCompat(value);                
            }
        }

        private static string CompressionUtilsEncodingCompat(string str)
        {
            if (!string.IsNullOrEmpty(str) && !IsNotXml(str))
            {
                return CompressionUtils.CompressStringBase64(str, CompressionUtilsMode.DotNetGZipStream);
            }
            return str;
        }

        [DataMember(Name = "Properties")]
        [XmlIgnore]
        public string Properties
        {
            get
            {
                // The text is decompressed lazily on the first read after a set and then served
                // from the cache.
                if (this.properties == null)
                {
                    this.properties = DecompressionUtilsEncodingCompat(this.compressedProperties);
                }
                return this.properties;
            }
            set
            {
                // Clearing the cache first forces the next read to decode the new compressed value
                // rather than return the old text.
                this.properties = null;
                this.CompressedProperties = value;
            }
        }

        static string DecompressionUtilsEncodingCompat(string str)
        {
            // Only non-empty, non-XML text is tried. Any exception returns the input unchanged, so
            // plain non-XML text survives a read.
            if (!string.IsNullOrEmpty(str) && IsNotXml(str))
            {
                try
                {
                    return CompressionUtils.DecompressBase64AsString(str, CompressionUtilsMode.DotNetGZipStream);
                }
                catch
                {
                }
            }
            return str;
        }

        static bool IsNotXml(string str)
        {
            return !Managers.SerializationManager.IsXml(str);
        }
        # endregion            
    }
}
