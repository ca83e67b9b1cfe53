/*
 * Carries one optical drive record from remote inventory for XML serialization. Empty strings and
 * a false MediaLoaded equal their declared defaults, so they are left out when the record is
 * written.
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
    [AngularModelGenerator(Excludes = new int[] { 3, 2 })]
    public class RemoteCDRom
    {
        // Empty strings match DefaultValue(""), so unset text fields produce no XML element.
        public RemoteCDRom()
        {
            this.Description = string.Empty;
            this.Drive = string.Empty;
            this.Manufacturer = string.Empty;
            this.MediaType = string.Empty;
            this.Name = string.Empty;
        }

        [DefaultValue("")]
        public string Description { get; set; }

        [DefaultValue("")]
        public string Drive { get; set; }

        [DefaultValue("")]
        public string Manufacturer { get; set; }

        // With DefaultValue(false), a drive with no media loaded writes no MediaLoaded element,
        // and reading that back gives false.
        [DefaultValue(false)]
        public bool MediaLoaded { get; set; }

        [DefaultValue("")]
        public string MediaType { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        // The copy is shallow, so the clone and the original share the same UnknownProperties
        // array.
        public RemoteCDRom Clone()
        {
            return this.MemberwiseClone() as RemoteCDRom;
        }
    }
}
