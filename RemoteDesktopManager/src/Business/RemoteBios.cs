/*
 * Carries the BIOS details from remote inventory for XML serialization. Strings start empty and
 * ReleaseDate starts at DateTime.MinValue, so untouched fields are omitted when the record is
 * written.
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
    public class RemoteBios
    {
        // These starting values match the DefaultValue attributes, so an unset field is left out
        // of the serialized XML.
        public RemoteBios()
        {
            this.Caption = string.Empty;
            this.Manufacturer = string.Empty;
            this.ReleaseDate = DateTime.MinValue;
            this.SerialNumber = string.Empty;
            this.SMBIOSBIOSVersion = string.Empty;
        }

        [DefaultValue("")]
        public string Caption { get; set; }

        [DefaultValue("")]
        public string Manufacturer { get; set; }

        public DateTime ReleaseDate { get; set; }

        [DefaultValue("")]
        public string SerialNumber { get; set; }

        [DefaultValue("")]
        public string SMBIOSBIOSVersion { get; set; }

        [XmlAnyElement()]
        public XmlElement[] UnknownProperties { get; set; }

        // The copy is shallow, so it shares the UnknownProperties array with the original.
        public RemoteBios Clone()
        {
            return this.MemberwiseClone() as RemoteBios;
        }

        // XmlSerializer calls this by name; ReleaseDate is written only when it is not
        // DateTime.MinValue.
        public Boolean ShouldSerializeReleaseDate()
        {
            return this.ReleaseDate != DateTime.MinValue;
        }
    }
}
