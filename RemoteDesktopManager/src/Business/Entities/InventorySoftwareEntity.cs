/*
 * Maps one installed-program inventory record between a database DataRow, a RemoteProgram and the
 * field dictionaries used for persistence. The install date is kept in the database as UTC:
 * FromDataRow converts it to local time and ToFields converts it back. Both null and
 * DateTime.MinValue count as no date. GetDatabaseFields exposes the static column list, which
 * includes ID. ToFields omits ID, and GetUniqueIdentifierFields picks the four values that key a
 * program on a device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [DataTable(Includes = new[] { typeof(InventoryGenericEntity) })]
    public class InventorySoftwareEntity : InventoryGenericEntity, IInventoryGenericEntity
    {
        #region Class Members
        // Column names match those read in FromDataRow. The database column is InstallDate, while
        // the property is InstallDateTime.
        private static readonly string[] DATABASE_FIELDS =
        {
            "ID", "DeviceID", "ScanID", "AssignmentType", "Caption", "Description", "HelpLink", "HelpTelephone",
            "IdentifyingNumber", "InstallDate", "InstallDate2", "InstallLocation", "InstallSource", "InstallState",
            "Language", "LocalPackage", "Name", "PackageCache", "PackageCode", "PackageName", "ProductIdentifier",
            "RegCompany", "RegOwner", "Size", "SKUNumber", "Transforms", "URLInfoAbout", "Vendor", "Version",
            "WordCount"
        };
        #endregion

        #region Properties

        [DefaultValue(0)]
        public int AssignmentType { get; set; }

        [DefaultValue("")]
        public string Caption { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        public Guid DeviceID { get; set; }

        [DefaultValue("")]
        public string HelpLink { get; set; }

        [DefaultValue("")]
        public string HelpTelephone { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string IdentifyingNumber { get; set; }

        [DefaultValue("")]
        public string InstallDate2 { get; set; }

        // Null means no install date. ToRemoteProgram turns null into DateTime.MinValue, and
        // ToFields turns both back into null.
        public DateTime? InstallDateTime { get; set; }

        [DefaultValue("")]
        public string InstallLocation { get; set; }

        [DefaultValue("")]
        public string InstallSource { get; set; }

        [DefaultValue("")]
        public string InstallState { get; set; }

        [DefaultValue("")]
        public string Language { get; set; }

        [DefaultValue("")]
        public string LocalPackage { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue("")]
        public string PackageCache { get; set; }

        [DefaultValue("")]
        public string PackageCode { get; set; }

        [DefaultValue("")]
        public string PackageName { get; set; }

        [DefaultValue("")]
        public string ProductIdentifier { get; set; }

        [DefaultValue("")]
        public string RegCompany { get; set; }

        [DefaultValue("")]
        public string RegOwner { get; set; }

        public Guid ScanID { get; set; }

        public long Size { get; set; }

        [DefaultValue("")]
        public string SKUNumber { get; set; }

        [DefaultValue("")]
        public string Transforms { get; set; }

        [DefaultValue("")]
        public string URLInfoAbout { get; set; }

        [DefaultValue("")]
        public string Vendor { get; set; }

        [DefaultValue("")]
        public string Version { get; set; }

        [DefaultValue(0)]
        public int WordCount { get; set; }
        #endregion

        #region Constructors
        // This constructor does not chain to the parameterless one, so ID, DeviceID and ScanID
        // keep Guid.Empty until set. A null or wrong-typed argument throws from FromSource.
        public InventorySoftwareEntity(RemoteProgram software)
        {
            FromSource(software);
        }

        public InventorySoftwareEntity(DataRow row)
        {
            FromDataRow(row);
        }

        // Strings start empty to match their DefaultValue(""). AssignmentType, WordCount and Size
        // stay 0 and InstallDateTime stays null.
        public InventorySoftwareEntity()
        {
            Caption = string.Empty;
            Description = string.Empty;
            HelpLink = string.Empty;
            HelpTelephone = string.Empty;
            ID = Guid.NewGuid();
            IdentifyingNumber = string.Empty;
            InstallDate2 = string.Empty;
            InstallLocation = string.Empty;
            InstallSource = string.Empty;
            InstallState = string.Empty;
            Language = string.Empty;
            LocalPackage = string.Empty;
            Name = string.Empty;
            PackageCache = string.Empty;
            PackageCode = string.Empty;
            PackageName = string.Empty;
            ProductIdentifier = string.Empty;
            RegCompany = string.Empty;
            RegOwner = string.Empty;
            SKUNumber = string.Empty;
            Transforms = string.Empty;
            URLInfoAbout = string.Empty;
            Vendor = string.Empty;
            Version = string.Empty;
        }
        #endregion

        public string IDFieldName
        {
            get { return "ID"; }
        }

        public string TableName
        {
            get { return "Software"; }
        }

        #region Methods
        // For example, Name "Editor" and Vendor "Acme" give "Editor (Acme)". A null Vendor formats
        // as "Editor ()".
        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Vendor);
        }

        // Guid columns read through Field<Guid> throw on DBNull. String columns come back null for
        // DBNull. The numeric columns go through FieldValue instead of Field.
        public void FromDataRow(DataRow row)
        {
            ID = row.Field<Guid>("ID");
            DeviceID = row.Field<Guid>("DeviceID");
            ScanID = row.Field<Guid>("ScanID");
            AssignmentType = row.FieldValue<int>("AssignmentType");
            Caption = row.Field<string>("Caption");
            Description = row.Field<string>("Description");
            HelpLink = row.Field<string>("HelpLink");
            HelpTelephone = row.Field<string>("HelpTelephone");
            IdentifyingNumber = row.Field<string>("IdentifyingNumber");
            InstallDate2 = row.Field<string>("InstallDate2");
            // Reading as DateTime? lets a DBNull date reach ConvertUtcToLocalTime as null instead
            // of throwing.
            InstallDateTime = DateUtils.ConvertUtcToLocalTime(row.Field<DateTime?>("InstallDate"));
            InstallLocation = row.Field<string>("InstallLocation");
            InstallSource = row.Field<string>("InstallSource");
            InstallState = row.Field<string>("InstallState");
            Language = row.Field<string>("Language");
            LocalPackage = row.Field<string>("LocalPackage");
            Name = row.Field<string>("Name");
            PackageCache = row.Field<string>("PackageCache");
            PackageCode = row.Field<string>("PackageCode");
            PackageName = row.Field<string>("PackageName");
            ProductIdentifier = row.Field<string>("ProductIdentifier");
            RegCompany = row.Field<string>("RegCompany");
            RegOwner = row.Field<string>("RegOwner");
            Size = row.FieldValue<long>("Size");
            SKUNumber = row.Field<string>("SKUNumber");
            Transforms = row.Field<string>("Transforms");
            URLInfoAbout = row.Field<string>("URLInfoAbout");
            Vendor = row.Field<string>("Vendor");
            Version = row.Field<string>("Version");
            WordCount = row.FieldValue<int>("WordCount");
        }

        // Builds a new RemoteProgram without any of the Guids. URLUpdateInfo has no property of
        // its own here and is filled from URLInfoAbout.
        public RemoteProgram ToRemoteProgram()
        {
            // Convert.ToUInt16 throws OverflowException for an AssignmentType below 0 or above
            // 65535. Convert.ToUInt32 throws for a negative WordCount.
            RemoteProgram software = new RemoteProgram
            {
                AssignmentType = Convert.ToUInt16(AssignmentType),
                Caption = Caption,
                Description = Description,
                HelpLink = HelpLink,
                HelpTelephone = HelpTelephone,
                IdentifyingNumber = IdentifyingNumber,
                InstallDate = InstallDateTime ?? DateTime.MinValue,
                InstallDate2 = InstallDate2,
                InstallLocation = InstallLocation,
                InstallSource = InstallSource,
                InstallState = InstallState,
                Language = Language,
                LocalPackage = LocalPackage,
                Name = Name,
                PackageCache = PackageCache,
                PackageCode = PackageCode,
                PackageName = PackageName,
                ProductID = ProductIdentifier,
                RegCompany = RegCompany,
                RegOwner = RegOwner,
                Size = Size,
                SKUNumber = SKUNumber,
                Transforms = Transforms,
                URLInfoAbout = URLInfoAbout,
                URLUpdateInfo = URLInfoAbout,
                Vendor = Vendor,
                Version = Version,
                WordCount = Convert.ToUInt32(WordCount)
            };

            return software;
        }

        // Identity is DeviceID plus InstallLocation, Vendor and Name. ScanID and ID are excluded,
        // so the same program found in a later scan produces equal key values.
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            return new Dictionary<string, object>
            {
                { "DeviceID", DeviceID },
                { "InstallLocation", InstallLocation },
                { "Vendor", Vendor },
                { "Name", Name }
            };
        }

        // Sealed because the RemoteProgram constructor calls it, which keeps a subclass override
        // from running on a partly built object.
        public sealed override void FromSource(object source)
        {

            RemoteProgram software = source as RemoteProgram;
            if (software == null)
            {
                throw new InvalidInventoryParameterException();
            }

            // The unsigned 16-bit source value widens implicitly into the int property.
            AssignmentType = software.AssignmentType;
            Caption = software.Caption;
            Description = software.Description;
            HelpLink = software.HelpLink;
            HelpTelephone = software.HelpTelephone;
            IdentifyingNumber = software.IdentifyingNumber;
            InstallDate2 = software.InstallDate2;
            // The date is stored as received. Conversion to UTC happens only when ToFields builds
            // the database values.
            InstallDateTime = software.InstallDate;
            InstallLocation = software.InstallLocation;
            InstallSource = software.InstallSource;
            InstallState = software.InstallState;
            Language = software.Language;
            LocalPackage = software.LocalPackage;
            Name = software.Name;
            PackageCache = software.PackageCache;
            PackageCode = software.PackageCode;
            PackageName = software.PackageName;
            ProductIdentifier = software.ProductID;
            RegCompany = software.RegCompany;
            RegOwner = software.RegOwner;
            Size = software.Size;
            SKUNumber = software.SKUNumber;
            Transforms = software.Transforms;
            URLInfoAbout = software.URLInfoAbout;
            Vendor = software.Vendor;
            Version = software.Version;
            // Convert.ToInt32 throws OverflowException for a word count above 2147483647.
            WordCount = Convert.ToInt32(software.WordCount);
        }

        // ID is left out even though DATABASE_FIELDS lists it, because IDFieldName names that
        // column separately.
        public override Dictionary<string, object> ToFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields.Add("DeviceID", DeviceID);
            fields.Add("ScanID", ScanID);
            fields.Add("AssignmentType", AssignmentType);
            fields.Add("Caption", Caption);
            fields.Add("Description", Description);
            fields.Add("HelpLink", HelpLink);
            fields.Add("HelpTelephone", HelpTelephone);
            fields.Add("IdentifyingNumber", IdentifyingNumber);
            // A missing date comes back from ToRemoteProgram as DateTime.MinValue, so treating
            // MinValue like null keeps it stored as null. Any other value is converted from local
            // time to UTC before storing.
            fields.Add("InstallDate", InstallDateTime == null || InstallDateTime == DateTime.MinValue ? null : (Nullable<DateTime>)InstallDateTime.Value.ToUniversalTime());
            fields.Add("InstallDate2", InstallDate2);
            fields.Add("InstallLocation", InstallLocation);
            fields.Add("InstallSource", InstallSource);
            fields.Add("InstallState", InstallState);
            fields.Add("Language", Language);
            fields.Add("LocalPackage", LocalPackage);
            fields.Add("Name", Name);
            fields.Add("PackageCache", PackageCache);
            fields.Add("PackageCode", PackageCode);
            fields.Add("PackageName", PackageName);
            fields.Add("ProductIdentifier", ProductIdentifier);
            fields.Add("RegCompany", RegCompany);
            fields.Add("RegOwner", RegOwner);
            fields.Add("Size", Size);
            fields.Add("SKUNumber", SKUNumber);
            fields.Add("Transforms", Transforms);
            fields.Add("URLInfoAbout", URLInfoAbout);
            fields.Add("Vendor", Vendor);
            fields.Add("Version", Version);
            fields.Add("WordCount", WordCount);

            return fields;
        }

        // Every call returns the same static array instance, so callers that modify it change the
        // list for all entities.
        protected override string[] GetDatabaseFields()
        {
            return DATABASE_FIELDS;
        }

        #endregion
    }
}
