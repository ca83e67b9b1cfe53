/*
 * Holds security settings and their XML storage. The parameterless constructor grants
 * administrator access and fills permissive defaults. UserSettings caches a parsed object over the
 * UserSettingsValue text, and OfflineMode presents three nested offline flags as one level; both
 * setters keep the underlying members in step. Clone and ToXml go through the serialization
 * manager.
 */
using System.Xml.Serialization;
using System;
using System.ComponentModel;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    [Serializable, SmartLocalize]
    public partial class CustomSecurity : ISensitiveMode
    {
        /// <summary>
        /// XmlSerializer and Newtonsoft.Json use this constructor, so a deserialized instance
        /// starts from SetUserIsAdministrator(true) before stored values are applied.
        /// </summary>
        public CustomSecurity() : this(true)
        {

        }

        public CustomSecurity(bool grantAccess)
        {
            UserSettingsValue = string.Empty;
            DenyEdit = ArrayUtils.Empty;
            DenyDelete = ArrayUtils.Empty;
            DenyAdd = ArrayUtils.Empty;
            DenyReveal = ArrayUtils.Empty;
            AllowPersonalConnection = true;
            IntegratedSecurity = false;
            AllowOfflineCaching = true;
            AllowOfflineMode = true;
            CustomRoles = Daldevel.Utils.ArrayUtils.Empty;
            AzureADFederation = string.Empty;
            SetUserIsAdministrator(grantAccess);
        }

        [DefaultValue(true)]
        public bool AllowPersonalConnection { get; set; }

        [DefaultValue("")]
        public string AzureADFederation { get; set; }

        [DefaultValue(false)]
        public bool ContainedDatabaseUser { get; set; }

        private DataSourceUserSettings userSettingInstance = null;

        [JsonIgnore]
        public DataSourceUserSettings UserSettings
        {
            get
            {
                // Parses UserSettingsValue on first access only and returns the same object
                // afterward; edits made to that object do not change UserSettingsValue until the
                // object is assigned through the setter.
                if (userSettingInstance == null)
                {
                    userSettingInstance = Managers.SerializationManager.LoadObjectFromString<DataSourceUserSettings>(this.UserSettingsValue, true);
                }

                return userSettingInstance;
            }
            set
            {
                // The stored text follows the object, so the next save writes it.
                userSettingInstance = value;
                UserSettingsValue = value == null ? string.Empty : value.ToXml();
            }
        }

        public bool IsSimplifiedSecurity
        {
            get
            {
                // Only DenyAdd, DenyDelete and DenyEdit are checked, and null or empty counts as
                // no restriction; DenyReveal does not affect the result.
                if (ArrayUtils.IsNullOrEmpty(DenyAdd) && ArrayUtils.IsNullOrEmpty(DenyDelete) && ArrayUtils.IsNullOrEmpty(DenyEdit))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Not written to XML itself; the level lives in the three Allow flags, where each level
        /// implies the ones below it.
        /// </summary>
        [XmlIgnore]
        [DefaultValue(OfflineMode.ReadOnly)]
        public OfflineMode OfflineMode
        {
            get
            {
                // Checks from the highest level down, so the first true flag wins: with
                // AllowOfflineEdit and AllowOfflineMode false and AllowOfflineCaching true the
                // result is Cache.
                if (this.AllowOfflineEdit)
                {
                    return OfflineMode.ReadWrite;   
                }
                else if (this.AllowOfflineMode)
                {
                    return OfflineMode.ReadOnly;  
                }
                else if (this.AllowOfflineCaching)
                {
                    return OfflineMode.Cache; 
                }
                else
                {
                    return OfflineMode.Disabled; 
                }
            }
            set
            {
                // Each case sets all three flags, so the getter then returns the assigned mode; a
                // value outside the four cases leaves the flags unchanged.
                switch (value)
                {
                    case OfflineMode.Disabled:
                        this.AllowOfflineCaching = false;
                        this.AllowOfflineMode = false;
                        this.AllowOfflineEdit = false;   
                        break;
                    case OfflineMode.Cache:
                        this.AllowOfflineCaching = true;
                        this.AllowOfflineMode = false;
                        this.AllowOfflineEdit = false; 
                        break;
                    case OfflineMode.ReadOnly:
                        this.AllowOfflineCaching = true;
                        this.AllowOfflineMode = true;
                        this.AllowOfflineEdit = false;   
                        break;
                    case OfflineMode.ReadWrite:
                        this.AllowOfflineCaching = true;
                        this.AllowOfflineMode = true;
                        this.AllowOfflineEdit = true;   
                        break;
                    default:  
                        break;
                }
            }
        }

        [DefaultValue(TlsOption.NotSpecified)]
        public TlsOption TlsOption { get; set; }

        public CustomSecurity Clone()
        {
            // Deep copy by writing to XML and reading back, so only members the serializer writes
            // are carried; the private cached userSettingInstance is not copied.
            return Managers.SerializationManager.LoadObjectFromString<CustomSecurity>(this.ToXml(), false);
        }

        public void SetAsAdministrator()
        {
            SetUserIsAdministrator(true);
        }

        public string ToXml()
        {
            return Managers.SerializationManager.SaveObjectToString(this);
        }

  
    }
}
