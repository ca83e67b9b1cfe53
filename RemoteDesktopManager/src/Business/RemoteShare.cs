/*
 * Describes one shared resource as a flat XmlSerializer record. The constructor values match each
 * DefaultValue, so omitted members read back unchanged. Clone returns a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    [AngularModelGenerator(Excludes = new ModelCodeGenerationTarget[] { ModelCodeGenerationTarget.Api, ModelCodeGenerationTarget.Angular })]
    public class RemoteShare
    {
        #region Properties

        // The default is true, matching the constructor. A share with AllowMaximum true writes no
        // element, and reading it back keeps the constructor's true.
        [DefaultValue(true)]
        public bool AllowMaximum { get; set; }

        [DefaultValue("")]
        public string Caption { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        // This is not set in the constructor. A uint starts at 0, which equals its DefaultValue.
        [DefaultValue(0)]
        public uint MaximumAllowed { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue("")]
        public string Path { get; set; }

        [DefaultValue("")]
        public string Status { get; set; }

        [DefaultValue("")]
        public string Type { get; set; }

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#endregion

		public RemoteShare()
        {
            AllowMaximum = true;
            Caption = "";
            Description = "";
            Name = "";
            Path = "";
            Status = "";
            Type = "";
        }

        public RemoteShare Clone()
        {
            // The clone shares the UnknownProperties array with this instance.
            return this.MemberwiseClone() as RemoteShare;
        }
    }
}
