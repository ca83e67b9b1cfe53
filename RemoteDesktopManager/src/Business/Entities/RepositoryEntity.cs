using System;
using System.Xml.Serialization;
using System.Data;
using System.ComponentModel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Repository entity
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [DataBaseLocation]
    public class RepositoryEntity :  ISelectRow
    {
        /// <summary>The business unit the vault belongs to (its ID as text), if any.</summary>
        public string BusinessUnitID { get; set; }

        /// <summary>True when the vault holds PAM content.</summary>
        public bool IsPamEnabled() => this.RepositorySettings?.VaultContentType == VaultContentType.PAM;

        /// <summary>The vault's name as shown to the user.</summary>
        [XmlIgnore]
        public string DisplayName => this.Name;

        /// <summary>True when the vault has its own security provider.</summary>
        [XmlIgnore]
        public bool HasSecurityProvider => !string.IsNullOrEmpty(this.RepositorySettings?.SecurityProviderName);

        /// <summary>The vault's settings as stored XML.</summary>
        [XmlIgnore]
        public string RepositorySettingsValue
        {
            get => this.RepositorySettings.ToXML();
            set => this.RepositorySettings.ImportAutomaticSetting(value);
        }

        /// <summary>The object the vault was read from (a Hub vault, for instance).</summary>
        [XmlIgnore, Newtonsoft.Json.JsonIgnore]
        public object Tag { get; set; }

        /// <summary>
        /// The backing field stays null until first read, when the getter creates it.
        /// </summary>
        private RepositorySettings repositorySettings;

        /// <summary>
        /// RepositoryEntity Constructor
        /// </summary>
        public RepositoryEntity()
        {
            this.Description = String.Empty;
            this.ID = Guid.Empty;
            this.ImageName = String.Empty;
            this.IsAllowedOffline = true;
            this.ModifiedLoggedUserName = String.Empty;
            this.ModifiedUserName = String.Empty;
            this.Name = String.Empty;
        }

        /// <summary>
        /// Gets the ID as a string.
        /// </summary>
        /// <value>The ID as a string.</value>
        public string IDString
        {
            get
            {
                // The ID is lowercased so string comparisons do not depend on how the GUID was
                // formatted. For example, Guid.Empty gives "00000000-0000-0000-0000-000000000000".
                return this.ID.ToString().ToLowerInvariant();
            }
        }

        /// <summary>
        /// Gets or sets the Repository Settings.
        /// </summary>
        /// <value>Repository Settings.</value>
        public RepositorySettings RepositorySettings
        {
            get
            {
                // A null settings object is replaced lazily, so callers and the readers below
                // never see null. Assigning null just makes the next read create fresh settings.
                if (this.repositorySettings == null)
                    this.repositorySettings = new RepositorySettings();
                return this.repositorySettings;
            }
            set
            {
                this.repositorySettings = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the repository is selected.
        /// </summary>
        /// <value><c>true</c> if the repository is selected; otherwise, <c>false</c>.</value>
        /// <summary>
        /// Whether an access request of the user for this vault is waiting for approval (set by the vault lists).
        /// </summary>
        [XmlIgnore]
        public bool IsPending { get; set; }

        [XmlIgnore]
        public bool Selected { get; set; }

        /// <summary>
        /// Convert a DataReader to a <see cref="RepositoryEntity"/> object.
        /// </summary>
        /// <param name="dataReader">The DataReader.</param>
        /// <returns></returns>
        public static RepositoryEntity FromDataReader(IDataReader dataReader)
        {
            if (dataReader == null)
                return null;
            
            RepositoryEntity repository = new RepositoryEntity();
            // These are ordinal reads, so the query must return columns in exactly this order, ID
            // through AUTOMATIC at 0–5. Description, dates and user names are not read on this
            // path and keep their constructor values.
            repository.ID = DataReaderUtils.ReadGuid(dataReader, 0);
            repository.Name = DataReaderUtils.ReadString(dataReader, 1);
            repository.ImageBytes = DataReaderUtils.ReadBytes(dataReader, 2);
            repository.ImageName = DataReaderUtils.ReadString(dataReader, 3);
            repository.IsAllowedOffline = DataReaderUtils.ReadBoolean(dataReader, 4);
            // The getter creates the settings if needed, so the import always has a target.
            repository.RepositorySettings.ImportAutomaticSetting(DataReaderUtils.ReadString(dataReader, 5));            

            return repository;
        }

        /// <summary>
        /// Convert a DataRow to a <see cref="RepositoryEntity"/> object.
        /// </summary>
        /// <param name="row">The DataRow.</param>
        /// <returns></returns>
        public static RepositoryEntity ToEntity(DataRow row)
        {
            if (row == null)
                return null;

            RepositoryEntity repository = new RepositoryEntity();
            repository.FromDataRow(row);
            
            return repository;
        }

        /// <summary>
        /// Convert a DataRow to a <see cref="RepositoryEntity"/> object.
        /// </summary>
        public void FromDataRow(DataRow row)
        {
            if (row == null)
                return;

            string id = DataRowUtils.GetString(row, "ID");
            // new Guid throws if the ID column is null, empty or not a GUID string.
            this.ID = new Guid(id);
            this.CreationDate = DataRowUtils.GetDateTime(row, "DATECREATED").GetValueOrDefault();
            this.Description = DataRowUtils.GetString(row, "DESCRIPTION");
            this.ModifiedDate = DataRowUtils.GetDateTime(row, "DATEMODIFIED").GetValueOrDefault();
            this.ModifiedLoggedUserName = DataRowUtils.GetString(row, "MODIFIEDLOGGEDUSERNAME");
            this.ModifiedUserName = DataRowUtils.GetString(row, "MODIFIEDUSERNAME");
            this.Name = DataRowUtils.GetString(row, "NAME");
            this.ImageBytes = DataRowUtils.GetBytes(row, "IMAGE");
            this.ImageName = DataRowUtils.GetString(row, "IMAGENAME");
            // A missing or null column gives false here, unlike the constructor default of true.
            this.IsAllowedOffline = DataRowUtils.GetBoolean(row, "ISALLOWEDOFFLINE", false);
            this.RepositorySettings.ImportAutomaticSetting(DataRowUtils.GetString(row, "AUTOMATIC"));                        
        }

        /// <summary>
        /// Select a repository based on the id.
        /// </summary>
        /// <param name="id">The id to selected repositories.</param>
        /// <returns></returns>
        public bool Select(Guid? id)
        {
            // A null id never matches, not even an entity whose ID is Guid.Empty.
            if (!id.HasValue)
                return false;

            return this.ID == id.Value;
        }

        /// <summary>
        /// Display string value for this repository
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }

        public DateTime CreationDate { get; set; }

        [DefaultValue("")]
        public String Description { get; set; }

        public Guid ID { get; set; }

        /// <summary>
        /// Gets or sets the image bytes.
        /// </summary>
        /// <value>The image.</value>
        public byte[] ImageBytes { get; set; }

        [DefaultValue("")]
        public String ImageName { get; set; }

        /// <summary>Whether the vault holds an image of its own (stored bytes).</summary>
        [XmlIgnore]
        public bool HasCustomImage => this.ImageBytes != null && this.ImageBytes.Length > 0;

        /// <summary>
        /// A copy that can be changed without changing this one; the settings are copied through their XML.
        /// </summary>
        public RepositoryEntity Clone()
        {
            var clone = (RepositoryEntity)this.MemberwiseClone();
            clone.repositorySettings = null;
            clone.RepositorySettingsValue = this.RepositorySettingsValue;
            return clone;
        }

        /// <summary>
        /// The vault's image: a named custom image first, then the stored bytes, else the vault type's own.
        /// </summary>
        [XmlIgnore]
        public Daldevel.Drawing.Image LargeImage => GetImage(true);

        [XmlIgnore]
        public Daldevel.Drawing.Image SmallImage => GetImage(false);

        private Daldevel.Drawing.Image GetImage(bool large)
        {
            if (!string.IsNullOrEmpty(this.ImageName))
            {
                return large ? Managers.CustomImageManager.LoadCustomLargeImage(this.ImageName) : Managers.CustomImageManager.LoadCustomSmallImage(this.ImageName);
            }

            if (this.ImageBytes != null && this.ImageBytes.Length > 0)
            {
                return Managers.ImageManager.GetImageFromImageBytes(this.ImageBytes, large ? 64 : 32);
            }

            return large ? Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Repository) : Managers.ImageResources.GetSvgSmallImage(Managers.SvgNames.Repository);
        }

        [DefaultValue(true)]
        public Boolean IsAllowedOffline { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public String ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public String ModifiedUserName { get; set; }

        [DefaultValue("")]
        public String Name { get; set; }
    }
}
