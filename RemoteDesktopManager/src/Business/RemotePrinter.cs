/*
 * Holds one printer's properties as an XML-serializable object with mostly string, unsigned and
 * bool members. The constructor's starting values match each member's DefaultValue, and
 * XmlSerializer does not write a member whose value equals its DefaultValue, so a fresh printer
 * serializes almost empty. DateTime members have no DefaultValue. Instead they start at
 * DateTime.MinValue, and the ShouldSerialize methods at the end drop that value from the XML.
 * Clone gives a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Most members carry InventoryAttribute with Hide = true. The unhidden ones are Availability,
    /// AveragePagesPerMinute, Comment, CurrentPaperType, Description, DriverName,
    /// HorizontalResolution, InstallDate, JobCountSinceLastReset, Name, Network, PrinterStatus,
    /// ShareName, VerticalResolution and UnknownProperties.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [AngularModelGenerator(Excludes = new[] {3, 2})]
    public class RemotePrinter
    {
        public RemotePrinter()
        {
            // DoCompleteFirst and SpoolEnabled are the only members declared with
            // DefaultValue(true), so they must start true to match it. Every other bool keeps its
            // false default, which matches DefaultValue(false).
            this.DoCompleteFirst = true;
            this.SpoolEnabled = true;

            // Strings start empty rather than null so they equal their DefaultValue(""). Unset
            // text is then left out of the XML, and callers reading a fresh object never get null.
            this.Caption = string.Empty;
            this.Comment = string.Empty;
            this.ConfigManagerUserConfig = string.Empty;
            this.CreationClassName = string.Empty;
            this.CurrentCharSet = string.Empty;
            this.CurrentMimeType = string.Empty;
            this.CurrentNaturalLanguage = string.Empty;
            this.CurrentPaperType = string.Empty;
            this.DefaultMimeType = string.Empty;
            this.DefaultPaperType = string.Empty;
            this.Description = string.Empty;
            this.DeviceID = string.Empty;
            this.DriverName = string.Empty;
            this.ErrorCleared = string.Empty;
            this.ErrorDescription = string.Empty;
            // DateTime.MinValue marks a date as unset. InstallDate, StartTime, TimeOfLastReset and
            // UntilTime all use it, and each has a matching ShouldSerialize method below.
            this.InstallDate = DateTime.MinValue;
            this.Location = string.Empty;
            this.Name = string.Empty;
            this.Parameters = string.Empty;
            this.PNPDeviceID = string.Empty;
            this.PortName = string.Empty;
            this.PowerManagementSupported = string.Empty;
            this.PrintJobDataType = string.Empty;
            this.PrintProcessor = string.Empty;
            this.SeparatorFile = string.Empty;
            this.ServerName = string.Empty;
            this.ShareName = string.Empty;
            this.StartTime = DateTime.MinValue;
            this.Status = string.Empty;
            this.StatusInfo = string.Empty;
            this.SystemCreationClassName = string.Empty;
            this.SystemName = string.Empty;
            this.TimeOfLastReset = DateTime.MinValue;
            this.UntilTime = DateTime.MinValue;
        }

        #region Properties        

        // Numeric members keep the default of zero and are not set in the constructor; their
        // DefaultValue(0) lets a zero be left out of the XML.
        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint Attributes { get; set; }


        // Stored as a raw ushort number. The attribute names InventoryPrinterAvailability as the
        // enum type for its values.
        [InventoryAttribute(EnumType = typeof(InventoryPrinterAvailability))]
        [DefaultValue(0)]
        public ushort Availability { get; set; }


        [DefaultValue(0)]
        public uint AveragePagesPerMinute { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string Caption { get; set; }


        [DefaultValue("")]
        public string Comment { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint ConfigManagerErrorCode { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string ConfigManagerUserConfig { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string CreationClassName { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string CurrentCharSet { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public ushort CurrentLanguage { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string CurrentMimeType { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string CurrentNaturalLanguage { get; set; }


        [DefaultValue("")]
        public string CurrentPaperType { get; set; }


        // A plain bool named Default, unrelated to the DefaultValue attribute on it.
        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool Default { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint DefaultCopies { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public ushort DefaultLanguage { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string DefaultMimeType { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint DefaultNumberUp { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string DefaultPaperType { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint DefaultPriority { get; set; }


        [DefaultValue("")]
        public string Description { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public ushort DetectedErrorState { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string DeviceID { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool Direct { get; set; }


        // One of the two bools whose declared default is true, so the constructor sets it
        // explicitly.
        [InventoryAttribute(Hide = true)]
        [DefaultValue(true)]
        public bool DoCompleteFirst { get; set; }


        [DefaultValue("")]
        public string DriverName { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool EnableBIDI { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool EnableDevQueryPrint { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string ErrorCleared { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string ErrorDescription { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public ushort ExtendedDetectedErrorState { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public ushort ExtendedPrinterStatus { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool Hidden { get; set; }


        [DefaultValue(0)]
        public uint HorizontalResolution { get; set; }

        // InstallDate has neither InventoryAttribute nor DefaultValue. It is left out of the XML
        // only through ShouldSerializeInstallDate.
        public DateTime InstallDate { get; set; }


        [DefaultValue(0)]
        public uint JobCountSinceLastReset { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool KeepPrintedJobs { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint LastErrorCode { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool Local { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string Location { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public ushort MarkingTechnology { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint MaxCopies { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint MaxNumberUp { get; set; }


        [DefaultValue("")]
        public string Name { get; set; }


        [DefaultValue(false)]
        public bool Network { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string Parameters { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string PNPDeviceID { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string PortName { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string PowerManagementSupported { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint PrinterState { get; set; }


        // A raw ushort like Availability. Here the attribute names InventoryPrinterStatus as the
        // enum type.
        [InventoryAttribute(EnumType = typeof(InventoryPrinterStatus))]
        [DefaultValue(0)]
        public ushort PrinterStatus { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string PrintJobDataType { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string PrintProcessor { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(0)]
        public uint Priority { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool Published { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool Queued { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool RawOnly { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string SeparatorFile { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string ServerName { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool Shared { get; set; }


        [DefaultValue("")]
        public string ShareName { get; set; }


        // The other bool whose declared default is true; the constructor sets it to match.
        [InventoryAttribute(Hide = true)]
        [DefaultValue(true)]
        public bool SpoolEnabled { get; set; }


        // Hidden like most members but with no DefaultValue. Omitting it at MinValue depends on
        // ShouldSerializeStartTime.
        [InventoryAttribute(Hide = true)]
        public DateTime StartTime { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string Status { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string StatusInfo { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string SystemCreationClassName { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue("")]
        public string SystemName { get; set; }


        [InventoryAttribute(Hide = true)]
        public DateTime TimeOfLastReset { get; set; }

        // Receives elements that match no property, so unrecognized printer fields are kept and
        // written out again on serialization.
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }


        [InventoryAttribute(Hide = true)]
        public DateTime UntilTime { get; set; }


        [DefaultValue(0)]
        public uint VerticalResolution { get; set; }


        [InventoryAttribute(Hide = true)]
        [DefaultValue(false)]
        public bool WorkOffline { get; set; }

        #endregion

        // Shallow copy: apart from the UnknownProperties array, every member is a value type or an
        // immutable string, so the copy is otherwise independent of the original.
        public RemotePrinter Clone()
        {
            return this.MemberwiseClone() as RemotePrinter;
        }

        // XmlSerializer finds this method by its name. For a new RemotePrinter it returns false,
        // so no InstallDate element is written; any other date makes it true. When the element is
        // missing from XML being read, the constructor's MinValue stays.
        public bool ShouldSerializeInstallDate()
        {
            return this.InstallDate != DateTime.MinValue;
        }

        // Same MinValue rule for StartTime.
        public bool ShouldSerializeStartTime()
        {
            return this.StartTime != DateTime.MinValue;
        }
        // Same MinValue rule for TimeOfLastReset.
        public bool ShouldSerializeTimeOfLastReset()
        {
            return this.TimeOfLastReset != DateTime.MinValue;
        }
        // Same MinValue rule for UntilTime.
        public bool ShouldSerializeUntilTime()
        {
            return this.UntilTime != DateTime.MinValue;
        }
    }

}
