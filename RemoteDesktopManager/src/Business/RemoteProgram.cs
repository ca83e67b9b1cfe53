/*
 * Holds one installed program's inventory data as an XML-serializable object. The members are
 * mostly strings that start empty to match their DefaultValue(""), so unset ones are left out of
 * the XML. InstallDate uses DateTime.MinValue as its unset marker and is omitted through
 * ShouldSerializeInstallDate. InstallDate2 is a separate string member. Clone gives a shallow
 * copy.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [AngularModelGenerator(Excludes = new[] {3, 2})]
    public class RemoteProgram
    {
        public RemoteProgram()
        {
            this.Caption = string.Empty;
            this.Description = string.Empty;
            this.HelpLink = string.Empty;
            this.HelpTelephone = string.Empty;
            this.IdentifyingNumber = string.Empty;
            // MinValue marks the date as unset; ShouldSerializeInstallDate relies on this starting
            // value.
            this.InstallDate = DateTime.MinValue;
            // InstallDate2 is an independent string. Nothing here converts between it and the
            // DateTime InstallDate.
            this.InstallDate2 = string.Empty;
            this.InstallLocation = string.Empty;
            this.InstallSource = string.Empty;
            this.InstallState = string.Empty;
            this.Language = string.Empty;
            this.LocalPackage = string.Empty;
            this.Name = string.Empty;
            this.PackageCache = string.Empty;
            this.PackageCode = string.Empty;
            this.PackageName = string.Empty;
            this.ProductID = string.Empty;
            this.RegCompany = string.Empty;
            this.RegOwner = string.Empty;
            this.SKUNumber = string.Empty;
            this.Transforms = string.Empty;
            this.URLInfoAbout = string.Empty;
            this.URLUpdateInfo = string.Empty;
            this.Vendor = string.Empty;
            this.Version = string.Empty;
        }

        #region Properties


        // AssignmentType and WordCount are the only members hidden through InventoryAttribute.
        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public ushort AssignmentType { get; set; }



        [DefaultValue("")]
        public String Caption { get; set; }


        [DefaultValue("")]
        public String Description { get; set; }    

        [DefaultValue("")]
        public String HelpLink { get; set; }


        [DefaultValue("")]
        public String HelpTelephone { get; set; }

        [DefaultValue("")]
        public String IdentifyingNumber { get; set; }


        // Formatted as a date by the attribute, but with no DefaultValue. It is omitted from the
        // XML only when it equals MinValue.
        [InventoryAttribute(Format = InventoryAttributeFormat.Date)]
        public DateTime InstallDate { get; set; }


        [DefaultValue("")]
        public String InstallDate2 { get; set; }

        [DefaultValue("")]
        public String InstallLocation { get; set; }

        [DefaultValue("")]
        public String InstallSource { get; set; }

        // Kept as a string, not a number. The attribute names a type called InstallState, which
        // has the same name as this property, as its enum type.
        [InventoryAttribute(EnumType = typeof(InstallState))]
        [DefaultValue("")]
        public String InstallState { get; set; }

        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public String Language { get; set; }

        [DefaultValue("")]
        public String LocalPackage { get; set; }

        [DefaultValue("")]
        public String Name { get; set; }

        [DefaultValue("")]
        public String PackageCache { get; set; }

        [DefaultValue("")]
        public String PackageCode { get; set; }

        [DefaultValue("")]
        public String PackageName { get; set; }

        [DefaultValue("")]
        public String ProductID { get; set; }

        [DefaultValue("")]
        public String RegCompany { get; set; }

        [DefaultValue("")]
        public String RegOwner { get; set; }

        // A long, with the attribute asking for Size formatting; zero matches DefaultValue(0) and
        // is left out of the XML.
        [InventoryAttribute(Format = InventoryAttributeFormat.Size)]
        [DefaultValue(0)]
        public long Size { get; set; }

        [DefaultValue("")]
        public String SKUNumber { get; set; }

        [DefaultValue("")]
        public String Transforms { get; set; }

        // Receives unmatched XML elements and writes them back out on serialization.
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        [DefaultValue("")]
        public String URLInfoAbout { get; set; }

        [DefaultValue("")]
        public String URLUpdateInfo { get; set; }

        [DefaultValue("")]
        public String Vendor { get; set; }

        [DefaultValue("")]
        public String Version { get; set; }

        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public UInt32 WordCount { get; set; }

        #endregion



        // Shallow copy: all members are value types or strings except UnknownProperties, whose
        // array is shared with the original.
        public RemoteProgram Clone()
        {
            return this.MemberwiseClone() as RemoteProgram;
        }


        // XmlSerializer calls this by name and writes InstallDate only when it is not MinValue.
        // When the element is absent from XML being read, the constructor's MinValue stays.
        public bool ShouldSerializeInstallDate()
        {
            return this.InstallDate != DateTime.MinValue;
        }
    }
}
