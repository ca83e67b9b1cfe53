/*
 * Groups the keyboards, pointing devices and simple devices found on a remote computer into one
 * serializable record, with a nested type for each kind. The constructor starts each list as an
 * empty array. The ShouldSerialize methods leave a list out of the XML while it is null or empty,
 * so a record with no devices serializes to little more than its root element. Each type carries
 * an UnknownProperties array that keeps XML elements it does not recognize.
 */
using System;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
    [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteDevice
    {
        #region Constructors

        // Empty arrays rather than null let callers enumerate each list without a null check.
        public RemoteDevice()
        {
            Keyboards = Array.Empty<RemoteKeyboard>();
            PointingDevices = Array.Empty<RemotePointingDevice>();
            SimpleDevice = Array.Empty<RemoteSimpleDevice>();
        }
        #endregion

        #region Public Properties

        public RemoteKeyboard[] Keyboards { get; set; } 

        public RemotePointingDevice[] PointingDevices { get; set; }

        public RemoteSimpleDevice[] SimpleDevice { get; set; }

		// XmlAnyElement gathers child elements that match no property when reading and writes them
		// back when writing, so unrecognized data is not lost in a round trip.
		[XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

		#endregion

		#region Public Methods

		// Shallow copy: the clone and the original share the same three device arrays and their
		// elements, so editing a keyboard through one is visible through the other.
		public RemoteDevice Clone()
		{
			return this.MemberwiseClone() as RemoteDevice;
		}

        // XmlSerializer calls ShouldSerialize plus the property name to decide whether to write
        // that property; here a list is written only when ArrayUtils.IsNullOrEmpty returns false.
        public bool ShouldSerializeKeyboards()
        {
            return !ArrayUtils.IsNullOrEmpty(this.Keyboards);
        }

        public bool ShouldSerializePointingDevices()
        {
            return !ArrayUtils.IsNullOrEmpty(this.PointingDevices);
        }

        public bool ShouldSerializeSimpleDevice()
        {
            return !ArrayUtils.IsNullOrEmpty(this.SimpleDevice);
        }

        #endregion

        #region Embedded classes
		[Serializable()]
        [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
        [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
        public class RemoteKeyboard
        {
            #region Constructors

            // Empty strings match the DefaultValue("") attributes, so unset fields are not
            // written.
            public RemoteKeyboard()
            {
                Description = string.Empty;
                Name = string.Empty;
            }
            #endregion

            #region Public Properties

            [System.ComponentModel.DefaultValue("")]
            public string Description {get; set; }
        
            [System.ComponentModel.DefaultValue("")]
            public string Name {get; set; }

			[XmlAnyElement]
            public System.Xml.XmlElement[] UnknownProperties { get; set; }

			#endregion
        }

        [Serializable()]
        [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
        [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
        public class RemotePointingDevice
        {
            #region Constructors

            public RemotePointingDevice()
            {
                Description = string.Empty;
                Name = string.Empty;
                Manufacturer = string.Empty;
            }
            #endregion

            #region Public Properties

            [System.ComponentModel.DefaultValue("")]
            public string Description {get; set; }

            [System.ComponentModel.DefaultValue("")]
            public string Manufacturer {get; set; }

            [System.ComponentModel.DefaultValue("")]
            public string Name {get; set; }

			[XmlAnyElement]
            public System.Xml.XmlElement[] UnknownProperties { get; set; }
            #endregion
        }
        [Serializable()]
        [Daldevel.ModelGenerator.Attributes.AngularModelGenerator(Excludes = new[] { ModelGenerator.Attributes.Purpose.Web, ModelGenerator.Attributes.Purpose.Android })]
        [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
        public class RemoteSimpleDevice
        {
			// With no constructor, Name starts as null, and XmlSerializer omits a null string
			// element.
			public String Name { get; set; }

			[XmlAnyElement]
            public System.Xml.XmlElement[] UnknownProperties { get; set; }

		}           



		#endregion
	}
}
