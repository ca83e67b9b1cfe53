/*
 * Holds the settings of a BoxNet connection entry and keeps its password only in encrypted form.
 * Password is an unsaved view that encrypts into SafePassword and decrypts from it with a fixed
 * per-class key, so only SafePassword reaches XML. The constructor applies the DefaultValue
 * values, Clear resets the credentials after the base reset, and SetConnectionField fills UserName
 * for the BoxNet type.
 */
using System;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    [Serializable]
    public class BoxNetConnection : BaseConnection
    {
        /// <summary>
        /// Static, so these values are shared by every instance and are not written by
        /// XmlSerializer.
        /// </summary>
        public static string ClientId;
        public static string ClientSecret;

        public BoxNetConnection()
            : base()
        {
            // DefaultValue attributes only tell the serializer which values to omit, so the
            // constructor must set the same values; otherwise an entry saved without AllowCopy
            // would reload as false instead of true.
            this.UserName = string.Empty;
            this.SafePassword = string.Empty;
            this.AllowCopy = true;
            this.AutoSubmit = true;
            this.LocalPath = string.Empty;
            this.ShowLocalFiles = true;
            this.VerboseLevel = 0;
            this.UseMD5 = false;

        }

        #region Properties

        [DefaultValue(true)]
        public bool AllowCopy
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool Anonymous { get; set; }

        [DefaultValue("")]
        public string LocalPath
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool AutoSubmit
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool DisableAutoSubmit { get; set; }

        /// <summary>
        /// Setting "abc" stores EncryptBasic("abc", key) in SafePassword and reading decrypts it
        /// back; null or empty maps to an empty SafePassword, and an empty SafePassword reads as
        /// empty without decrypting.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafePassword = string.Empty;
                else
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(false)]
        public bool SecureTransfers { get; set; }

        [DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }

        [DefaultValue(true)]
        public bool ShowLocalFiles
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool UseMD5
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool UseMyAccountSettings
        {
            get; set;
        }

        [DefaultValue("")]
        public string UserName
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int VerboseLevel
        {
            get;
            set;
        }
        #endregion

        public override void Clear()
        {
            // The base reset runs first; assigning an empty Password then also empties
            // SafePassword through the setter.
            base.Clear();
            this.UserName = string.Empty;
            this.Password = string.Empty;
        }

        public BoxNetConnection Clone()
        {
            // Shallow copy: reference-typed members are shared with the original.
            BoxNetConnection conn = this.MemberwiseClone() as BoxNetConnection;

            return conn;
        }

        protected internal override bool SetConnectionField(Connection parent, ConnectionType type, string fieldName, string fieldValue)
        {
            // Only a non-null value for the BoxNet type is accepted; it always goes to UserName
            // whatever fieldName holds, and false means nothing was set.
            if (type != ConnectionType.BoxNet || fieldValue == null)
                return false;

            this.UserName = fieldValue;

            return true;
        }

        #region Private Method

        private static string GetKey()
        {
            // Reading needs the key used for writing, so changing it leaves stored SafePassword
            // values undecryptable.
            return "BoxNet_Key_of_BRAROVAN";
        }
        #endregion
    }
}
