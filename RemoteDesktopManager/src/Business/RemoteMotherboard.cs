/*
 * Holds motherboard details for XmlSerializer. Strings that stay empty equal their
 * DefaultValue("") and are left out when written, elements the class does not know are kept for
 * the next write, and Clone gives a copy that shares the UnknownProperties array.
 */
using Daldevel.Utils;
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Motherboard record; every string starts empty to match DefaultValue("").
    /// </summary>
    [Serializable()]
    [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
    [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteMotherboard
    {
        #region Constructors

        // XmlSerializer builds objects through this constructor, so a property whose element is
        // missing from the XML stays empty rather than null after a read.
        public RemoteMotherboard()
        {
            Manufacturer = string.Empty;
            Model = string.Empty;
            Name = string.Empty;
            Product = string.Empty;
            SerialNumber = string.Empty;
            Version = string.Empty;
        }
        #endregion

        #region Public Properties

        // Leaving out or changing this DefaultValue would make empty manufacturers be written as
        // empty elements.
        [System.ComponentModel.DefaultValue("")]
        public string Manufacturer { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Model { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Name { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Product { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SerialNumber { get; set; }

		// Keeps unknown XML elements across a round trip.
		[XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Version { get; set; }
		#endregion

		#region Public Methods

		// Shallow copy: UnknownProperties is shared with the original.
		public RemoteMotherboard Clone()
		{
			// MemberwiseClone keeps the runtime type, so the cast succeeds for subclasses too.
			return this.MemberwiseClone() as RemoteMotherboard;
		}

        #endregion
    }
}
