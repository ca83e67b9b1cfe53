/*
 * Carries one account record from remote inventory and is shaped for XML serialization. The
 * constructor sets every string to empty and InstallDate to DateTime.MinValue, so these fields
 * match their defaults. As a result, XmlSerializer omits unset fields when writing a record.
 * Elements with no matching property are kept in UnknownProperties rather than lost.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Xml.Serialization;

using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [AngularModelGenerator(Excludes = new int[] { 3, 2 })]
    public class RemoteAccount
    {
        // Strings start empty rather than null so they equal their DefaultValue("") and are not
        // written out until something sets them.
        public RemoteAccount()
        {
            this.Caption = string.Empty;
            this.ClassName = string.Empty;
            this.Description = string.Empty;
            this.Domain = string.Empty;
            this.InstallDate = DateTime.MinValue;
            this.Name = string.Empty;
            this.SID = string.Empty;
            this.Status = string.Empty;
        }

        [DefaultValue("")]
        public string Caption { get; set; }

        [DefaultValue("")]
        public string ClassName { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        // No DefaultValue here; whether this field is written is decided by
        // ShouldSerializeInstallDate instead.
        public DateTime InstallDate { get; set; }

        [DefaultValue(false)]
        public bool LocalAccount { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue("")]
        public string SID { get; set; }

        [DefaultValue(0)]
        [Inventory(EnumType = typeof(Daldevel.RemoteDesktopManager.SIDTypes))]
        public UInt16 SIDType { get; set; }

        [DefaultValue("")]
        public string Status { get; set; }

        // Collects any XML elements the serializer cannot map to a property, so reading and then
        // writing a record keeps them.
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        // Makes a shallow copy: strings and value fields are copied, but the copy shares the same
        // UnknownProperties array.
        public RemoteAccount Clone()
        {
            return this.MemberwiseClone() as RemoteAccount;
        }

        // XmlSerializer calls this by name; InstallDate is written only when it differs from
        // DateTime.MinValue, so an unset date is left out.
        public Boolean ShouldSerializeInstallDate()
        {
            return this.InstallDate != DateTime.MinValue;
        }
    }
}
