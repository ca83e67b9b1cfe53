/*
 * Holds one printer's inventory record and moves it between three shapes: a DataRow read back from
 * storage, a RemotePrinter object, and a column-name-to-value dictionary. FromSource fills the
 * properties from a RemotePrinter and ToRemotePrinter rebuilds one from them. Along the way,
 * unsigned RemotePrinter numbers become signed ints and back through Convert calls. Date and time
 * values are kept as nullable UTC, with DateTime.MinValue standing for "no value" on the
 * RemotePrinter side. FromSource fills only scanned data, so ID, DeviceID and ScanID must be set
 * separately before ToFields reports them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Derives from InventoryGenericEntity and overrides GetUniqueIdentifierFields, FromSource and
    /// ToFields from it; TableName and IDFieldName are plain properties declared here, not
    /// overrides.
    /// </summary>
    public class InventoryPrinterEntity : InventoryGenericEntity
    {
        /// <summary>
        /// Rebuilds an entity from a stored row. Every property, including ID, comes from the row
        /// through FromDataRow, so no new Guid is generated, unlike the parameterless constructor.
        /// </summary>
        public InventoryPrinterEntity(DataRow row)
        {
            FromDataRow(row);
        }

        /// <summary>
        /// Creates an empty entity. DefaultValueAttribute on the properties is metadata only and
        /// assigns nothing, so each string property is set to an empty string here to avoid nulls.
        /// Ints stay 0, bools false, nullable dates null, and DeviceID and ScanID stay Guid.Empty
        /// until a caller assigns them.
        /// </summary>
        public InventoryPrinterEntity()
        {
            Caption = string.Empty;
            Comment = string.Empty;
            ConfigManagerUserConfig = string.Empty;
            CreationClassName = string.Empty;
            CurrentCharSet = string.Empty;
            CurrentMimeType = string.Empty;
            CurrentNaturalLanguage = string.Empty;
            CurrentPaperType = string.Empty;
            DefaultMimeType = string.Empty;
            DefaultPaperType = string.Empty;
            Description = string.Empty;
            DeviceIdentification = string.Empty;
            DriverName = string.Empty;
            ErrorCleared = string.Empty;
            ErrorDescription = string.Empty;
            // Each new entity gets its own random ID. FromSource never overwrites it, so scanning
            // a printer into a fresh entity keeps this value.
            ID = Guid.NewGuid();
            Location = string.Empty;
            Name = string.Empty;
            Parameters = string.Empty;
            PNPDeviceIdentification = string.Empty;
            PortName = string.Empty;
            PowerManagementSupported = string.Empty;
            PrintJobDataType = string.Empty;
            PrintProcessor = string.Empty;
            SeparatorFile = string.Empty;
            ServerName = string.Empty;
            ShareName = string.Empty;
            Status = string.Empty;
            StatusInfo = string.Empty;
            SystemCreationClassName = string.Empty;
            SystemName = string.Empty;
        }

        /// <summary>
        /// Names the key column, "ID". ToFields leaves ID out of its dictionary, so the key is
        /// available only through this name and the ID property.
        /// </summary>
        public string IDFieldName { get { return "ID"; } }

        /// <summary>
        /// Table name paired with this entity. The keys produced by ToFields and the names read in
        /// FromDataRow are its column names.
        /// </summary>
        public string TableName { get { return "tInvPrinter"; } }

        /// <summary>
        /// Overwrites every property from the row by column name. Each two-argument GetDBValue call
        /// passes the fallback that matches the property's type. Each result is cast straight from
        /// object, so a property type and its column type must stay in step when either one
        /// changes.
        /// </summary>
        public void FromDataRow(DataRow row)
        {
            // The (Guid) cast is an unboxing. It succeeds only if GetDBValue returns a boxed Guid,
            // so a column holding the ID as a string would throw InvalidCastException here.
            ID = (Guid) row.GetDBValue("ID", Guid.Empty);
            DeviceID = (Guid) row.GetDBValue("DeviceID", Guid.Empty);
            ScanID = (Guid) row.GetDBValue("ScanID", Guid.Empty);
            // Unboxing with (int) needs a boxed Int32 exactly. For example, a column widened to
            // bigint would return a boxed long, and this cast would throw even for the value 5.
            // The same holds for every int property below.
            Attributes = (int) row.GetDBValue("Attributes", 0);
            Availability = (int) row.GetDBValue("Availability", 0);
            AveragePagesPerMinute = (int) row.GetDBValue("AveragePagesPerMinute", 0);
            Caption = (string) row.GetDBValue("Caption", string.Empty);
            Comment = (string) row.GetDBValue("Comment", string.Empty);
            ConfigManagerErrorCode = (int) row.GetDBValue("ConfigManagerErrorCode", 0);
            ConfigManagerUserConfig = (string) row.GetDBValue("ConfigManagerUserConfig", string.Empty);
            CreationClassName = (string) row.GetDBValue("CreationClassName", string.Empty);
            CurrentCharSet = (string) row.GetDBValue("CurrentCharSet", string.Empty);
            CurrentLanguage = (int) row.GetDBValue("CurrentLanguage", 0);
            CurrentMimeType = (string) row.GetDBValue("CurrentMimeType", string.Empty);
            CurrentNaturalLanguage = (string) row.GetDBValue("CurrentNaturalLanguage", string.Empty);
            CurrentPaperType = (string) row.GetDBValue("CurrentPaperType", string.Empty);
            DefaultCopies = (int) row.GetDBValue("DefaultCopies", 0);
            DefaultLanguage = (int) row.GetDBValue("DefaultLanguage", 0);
            DefaultMimeType = (string) row.GetDBValue("DefaultMimeType", string.Empty);
            DefaultNumberUp = (int) row.GetDBValue("DefaultNumberUp", 0);
            DefaultPaperType = (string) row.GetDBValue("DefaultPaperType", string.Empty);
            // The column is named DefaultPrinter, as is the ToFields key, while the matching
            // RemotePrinter property is called Default. Keep all three in mind when renaming.
            DefaultPrinter = (bool) row.GetDBValue("DefaultPrinter", false);
            DefaultPriority = (int) row.GetDBValue("DefaultPriority", 0);
            Description = (string) row.GetDBValue("Description", string.Empty);
            DetectedErrorState = (int) row.GetDBValue("DetectedErrorState", 0);
            // DeviceIdentification holds the string device identifier from RemotePrinter.DeviceID.
            // It is separate from the Guid DeviceID read three lines above; the two are easy to
            // confuse.
            DeviceIdentification = (string) row.GetDBValue("DeviceIdentification", string.Empty);
            Direct = (bool) row.GetDBValue("Direct", false);
            DoCompleteFirst = (bool) row.GetDBValue("DoCompleteFirst", false);
            DriverName = (string) row.GetDBValue("DriverName", string.Empty);
            EnableBIDI = (bool) row.GetDBValue("EnableBIDI", false);
            EnableDevQueryPrint = (bool) row.GetDBValue("EnableDevQueryPrint", false);
            ErrorCleared = (string) row.GetDBValue("ErrorCleared", string.Empty);
            ErrorDescription = (string) row.GetDBValue("ErrorDescription", string.Empty);
            ExtendedDetectedErrorState = (int) row.GetDBValue("ExtendedDetectedErrorState", 0);
            ExtendedPrinterStatus = (int) row.GetDBValue("ExtendedPrinterStatus", 0);
            Hidden = (bool) row.GetDBValue("Hidden", false);
            HorizontalResolution = (int) row.GetDBValue("HorizontalResolution", 0);
            // GetDBValue is called without a fallback here and cast to DateTime?. A null result
            // gives a null date, and a boxed DateTime gives a value that is then passed through
            // ConvertUtcToLocalTime. StartDateTime, UntilDateTime and LastResetDateTime follow the
            // same pattern.
            InstallDateTime = ((DateTime?) row.GetDBValue("InstallDateTime")).ConvertUtcToLocalTime();
            JobCountSinceLastReset = (int) row.GetDBValue("JobCountSinceLastReset", 0);
            KeepPrintedJobs = (bool) row.GetDBValue("KeepPrintedJobs", false);
            LastErrorCode = (int) row.GetDBValue("LastErrorCode", 0);
            LastResetDateTime = ((DateTime?) row.GetDBValue("LastResetDateTime")).ConvertUtcToLocalTime();
            Local = (bool) row.GetDBValue("Local", false);
            Location = (string) row.GetDBValue("Location", string.Empty);
            MarkingTechnology = (int) row.GetDBValue("MarkingTechnology", 0);
            MaxCopies = (int) row.GetDBValue("MaxCopies", 0);
            MaxNumberUp = (int) row.GetDBValue("MaxNumberUp", 0);
            Name = (string) row.GetDBValue("Name", string.Empty);
            Network = (bool) row.GetDBValue("Network", false);
            Parameters = (string) row.GetDBValue("Parameters", string.Empty);
            PNPDeviceIdentification = (string) row.GetDBValue("PNPDeviceIdentification", string.Empty);
            PortName = (string) row.GetDBValue("PortName", string.Empty);
            PowerManagementSupported = (string) row.GetDBValue("PowerManagementSupported", string.Empty);
            PrinterState = (int) row.GetDBValue("PrinterState", 0);
            PrinterStatus = (int) row.GetDBValue("PrinterStatus", 0);
            PrintJobDataType = (string) row.GetDBValue("PrintJobDataType", string.Empty);
            PrintProcessor = (string) row.GetDBValue("PrintProcessor", string.Empty);
            Priority = (int) row.GetDBValue("Priority", 0);
            Published = (bool) row.GetDBValue("Published", false);
            Queued = (bool) row.GetDBValue("Queued", false);
            RawOnly = (bool) row.GetDBValue("RawOnly", false);
            SeparatorFile = (string) row.GetDBValue("SeparatorFile", string.Empty);
            ServerName = (string) row.GetDBValue("ServerName", string.Empty);
            Shared = (bool) row.GetDBValue("Shared", false);
            ShareName = (string) row.GetDBValue("ShareName", string.Empty);
            SpoolEnabled = (bool) row.GetDBValue("SpoolEnabled", false);
            StartDateTime = ((DateTime?) row.GetDBValue("StartDateTime")).ConvertUtcToLocalTime();
            Status = (string) row.GetDBValue("Status", string.Empty);
            StatusInfo = (string) row.GetDBValue("StatusInfo", string.Empty);
            SystemCreationClassName = (string) row.GetDBValue("SystemCreationClassName", string.Empty);
            SystemName = (string) row.GetDBValue("SystemName", string.Empty);
            UntilDateTime = ((DateTime?) row.GetDBValue("UntilDateTime")).ConvertUtcToLocalTime();
            VerticalResolution = (int) row.GetDBValue("VerticalResolution", 0);
            WorkOffline = (bool) row.GetDBValue("WorkOffline", false);
        }

        /// <summary>
        /// Builds a RemotePrinter from the current properties, the reverse of FromSource. ID,
        /// DeviceID and ScanID have no place in it, and several names change on the way:
        /// DefaultPrinter becomes Default, DeviceIdentification becomes DeviceID,
        /// PNPDeviceIdentification becomes PNPDeviceID, and the date properties drop the DateTime
        /// suffix.
        /// </summary>
        public RemotePrinter ToRemotePrinter()
        {
            // The Convert.ToUInt32 and Convert.ToUInt16 calls check their range, so a stored value
            // outside it throws OverflowException instead of wrapping. For example, Availability =
            // -1 throws, and Availability = 70000 also throws because ToUInt16 stops at 65535.
            // Null dates become DateTime.MinValue through GetValueOrDefault, which is the sentinel
            // that FromSource turns back into null.
            return new RemotePrinter
            {
                Attributes = Convert.ToUInt32(Attributes),
                Availability = Convert.ToUInt16(Availability),
                AveragePagesPerMinute = Convert.ToUInt32(AveragePagesPerMinute),
                Caption = Caption,
                Comment = Comment,
                ConfigManagerErrorCode = Convert.ToUInt32(ConfigManagerErrorCode),
                ConfigManagerUserConfig = ConfigManagerUserConfig,
                CreationClassName = CreationClassName,
                CurrentCharSet = CurrentCharSet,
                CurrentLanguage = Convert.ToUInt16(CurrentLanguage),
                CurrentMimeType = CurrentMimeType,
                CurrentNaturalLanguage = CurrentNaturalLanguage,
                CurrentPaperType = CurrentPaperType,
                Default = DefaultPrinter,
                DefaultCopies = Convert.ToUInt16(DefaultCopies),
                DefaultLanguage = Convert.ToUInt16(DefaultLanguage),
                DefaultMimeType = DefaultMimeType,
                DefaultNumberUp = Convert.ToUInt32(DefaultNumberUp),
                DefaultPaperType = DefaultPaperType,
                DefaultPriority = Convert.ToUInt32(DefaultPriority),
                Description = Description,
                DetectedErrorState = Convert.ToUInt16(DetectedErrorState),
                DeviceID = DeviceIdentification,
                Direct = Direct,
                DoCompleteFirst = DoCompleteFirst,
                DriverName = DriverName,
                EnableBIDI = EnableBIDI,
                EnableDevQueryPrint = EnableDevQueryPrint,
                ErrorCleared = ErrorCleared,
                ErrorDescription = ErrorDescription,
                ExtendedDetectedErrorState = Convert.ToUInt16(ExtendedDetectedErrorState),
                ExtendedPrinterStatus = Convert.ToUInt16(ExtendedPrinterStatus),
                Hidden = Hidden,
                HorizontalResolution = Convert.ToUInt32(HorizontalResolution),
                InstallDate = InstallDateTime.GetValueOrDefault(),
                JobCountSinceLastReset = Convert.ToUInt32(JobCountSinceLastReset),
                KeepPrintedJobs = KeepPrintedJobs,
                LastErrorCode = Convert.ToUInt32(LastErrorCode),
                Local = Local,
                Location = Location,
                MarkingTechnology = Convert.ToUInt16(MarkingTechnology),
                MaxCopies = Convert.ToUInt32(MaxCopies),
                MaxNumberUp = Convert.ToUInt32(MaxNumberUp),
                Name = Name,
                Network = Network,
                Parameters = Parameters,
                PNPDeviceID = PNPDeviceIdentification,
                PortName = PortName,
                PowerManagementSupported = PowerManagementSupported,
                PrinterState = Convert.ToUInt32(PrinterState),
                PrinterStatus = Convert.ToUInt16(PrinterStatus),
                PrintJobDataType = PrintJobDataType,
                PrintProcessor = PrintProcessor,
                Priority = Convert.ToUInt32(Priority),
                Published = Published,
                Queued = Queued,
                RawOnly = RawOnly,
                SeparatorFile = SeparatorFile,
                ServerName = ServerName,
                Shared = Shared,
                ShareName = ShareName,
                SpoolEnabled = SpoolEnabled,
                StartTime = StartDateTime.GetValueOrDefault(),
                Status = Status,
                StatusInfo = StatusInfo,
                SystemCreationClassName = SystemCreationClassName,
                SystemName = SystemName,
                TimeOfLastReset = LastResetDateTime.GetValueOrDefault(),
                UntilTime = UntilDateTime.GetValueOrDefault(),
                VerticalResolution = Convert.ToUInt32(VerticalResolution),
                WorkOffline = WorkOffline
            };
        }

        #region InventoryEntity Implementation

        /// <summary>
        /// Returns only DeviceID, Attributes, Caption and DriverName. Two entries for the same
        /// device whose caption or driver differ therefore yield different dictionaries, while a
        /// change in any other property leaves this dictionary the same.
        /// </summary>
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            return new Dictionary<string, object>
            {
                {"DeviceID", DeviceID},
                {"Attributes", Attributes},
                {"Caption", Caption},
                {"DriverName", DriverName}
            };
        }

        /// <summary>
        /// Copies scanned data from a RemotePrinter into this entity. ID, DeviceID and ScanID are
        /// left untouched, so an entity built only through this method still has the Guid.Empty
        /// DeviceID and ScanID set by the constructor.
        /// </summary>
        public override void FromSource(object source)
        {
            // The as cast gives null both for a null source and for an object of any other type.
            // Both cases end in InvalidInventoryParameterException, and no property has been
            // changed by then.
            var printer = source as RemotePrinter;
            if (printer == null)
                throw new InvalidInventoryParameterException();

            // Convert.ToInt32 checks the range, so an unsigned value above int.MaxValue, such as
            // 3000000000, throws OverflowException. Values from 0 to 2147483647 are copied
            // unchanged.
            Attributes = Convert.ToInt32(printer.Attributes);
            // No Convert call is used here. The value is assigned directly, relying on an implicit
            // conversion to int; the same applies to the other direct numeric assignments below.
            Availability = printer.Availability;
            AveragePagesPerMinute = Convert.ToInt32(printer.AveragePagesPerMinute);
            Caption = printer.Caption;
            Comment = printer.Comment;
            ConfigManagerErrorCode = Convert.ToInt32(printer.ConfigManagerErrorCode);
            ConfigManagerUserConfig = printer.ConfigManagerUserConfig;
            CreationClassName = printer.CreationClassName;
            CurrentCharSet = printer.CurrentCharSet;
            CurrentLanguage = printer.CurrentLanguage;
            CurrentMimeType = printer.CurrentMimeType;
            CurrentNaturalLanguage = printer.CurrentNaturalLanguage;
            CurrentPaperType = printer.CurrentPaperType;
            DefaultCopies = Convert.ToInt32(printer.DefaultCopies);
            DefaultLanguage = printer.DefaultLanguage;
            DefaultMimeType = printer.DefaultMimeType;
            DefaultNumberUp = Convert.ToInt32(printer.DefaultNumberUp);
            DefaultPaperType = printer.DefaultPaperType;
            DefaultPrinter = printer.Default;
            DefaultPriority = Convert.ToInt32(printer.DefaultPriority);
            Description = printer.Description;
            DetectedErrorState = printer.DetectedErrorState;
            DeviceIdentification = printer.DeviceID;
            Direct = printer.Direct;
            DoCompleteFirst = printer.DoCompleteFirst;
            DriverName = printer.DriverName;
            EnableBIDI = printer.EnableBIDI;
            EnableDevQueryPrint = printer.EnableDevQueryPrint;
            ErrorCleared = printer.ErrorCleared;
            ErrorDescription = printer.ErrorDescription;
            ExtendedDetectedErrorState = printer.ExtendedDetectedErrorState;
            ExtendedPrinterStatus = printer.ExtendedPrinterStatus;
            Hidden = printer.Hidden;
            HorizontalResolution = Convert.ToInt32(printer.HorizontalResolution);
            // DateTime.MinValue is read as "no date" and stored as null. Any other value is
            // converted with ToUniversalTime, so its Kind determines the shift: a Local time moves
            // by the machine's offset, while a Utc time stays as it is. StartDateTime,
            // UntilDateTime and LastResetDateTime follow the same rule.
            InstallDateTime = printer.InstallDate == DateTime.MinValue ? (DateTime?) null : printer.InstallDate.ToUniversalTime();
            JobCountSinceLastReset = Convert.ToInt32(printer.JobCountSinceLastReset);
            KeepPrintedJobs = printer.KeepPrintedJobs;
            LastErrorCode = Convert.ToInt32(printer.LastErrorCode);
            LastResetDateTime = printer.TimeOfLastReset == DateTime.MinValue ? (DateTime?) null : printer.TimeOfLastReset.ToUniversalTime();
            Local = printer.Local;
            Location = printer.Location;
            MarkingTechnology = printer.MarkingTechnology;
            MaxCopies = Convert.ToInt32(printer.MaxCopies);
            MaxNumberUp = Convert.ToInt32(printer.MaxNumberUp);
            Name = printer.Name;
            Network = printer.Network;
            Parameters = printer.Parameters;
            PNPDeviceIdentification = printer.PNPDeviceID;
            PortName = printer.PortName;
            PowerManagementSupported = printer.PowerManagementSupported;
            PrinterState = Convert.ToInt32(printer.PrinterState);
            PrinterStatus = printer.PrinterStatus;
            PrintJobDataType = printer.PrintJobDataType;
            PrintProcessor = printer.PrintProcessor;
            Priority = Convert.ToInt32(printer.Priority);
            Published = printer.Published;
            Queued = printer.Queued;
            RawOnly = printer.RawOnly;
            SeparatorFile = printer.SeparatorFile;
            ServerName = printer.ServerName;
            Shared = printer.Shared;
            ShareName = printer.ShareName;
            SpoolEnabled = printer.SpoolEnabled;
            StartDateTime = printer.StartTime == DateTime.MinValue ? (DateTime?) null : printer.StartTime.ToUniversalTime();
            Status = printer.Status;
            StatusInfo = printer.StatusInfo;
            SystemCreationClassName = printer.SystemCreationClassName;
            SystemName = printer.SystemName;
            UntilDateTime = printer.UntilTime == DateTime.MinValue ? (DateTime?) null : printer.UntilTime.ToUniversalTime();
            VerticalResolution = Convert.ToInt32(printer.VerticalResolution);
            WorkOffline = printer.WorkOffline;
        }

        /// <summary>
        /// Returns the values to store as a column-name dictionary. Every property except ID
        /// appears under its own name, including DeviceID and ScanID. Nullable dates are put in as
        /// they are, so a missing date is a null entry and not DateTime.MinValue.
        /// </summary>
        public override Dictionary<string, object> ToFields()
        {
            return new Dictionary<string, object>
            {
                {"DeviceID", DeviceID},
                {"ScanID", ScanID},
                {"Attributes", Attributes},
                {"Availability", Availability},
                {"AveragePagesPerMinute", AveragePagesPerMinute},
                {"Caption", Caption},
                {"Comment", Comment},
                {"ConfigManagerErrorCode", ConfigManagerErrorCode},
                {"ConfigManagerUserConfig", ConfigManagerUserConfig},
                {"CreationClassName", CreationClassName},
                {"CurrentCharSet", CurrentCharSet},
                {"CurrentLanguage", CurrentLanguage},
                {"CurrentMimeType", CurrentMimeType},
                {"CurrentNaturalLanguage", CurrentNaturalLanguage},
                {"CurrentPaperType", CurrentPaperType},
                {"DefaultPrinter", DefaultPrinter},
                {"DefaultCopies", DefaultCopies},
                {"DefaultLanguage", DefaultLanguage},
                {"DefaultMimeType", DefaultMimeType},
                {"DefaultNumberUp", DefaultNumberUp},
                {"DefaultPaperType", DefaultPaperType},
                {"DefaultPriority", DefaultPriority},
                {"Description", Description},
                {"DetectedErrorState", DetectedErrorState},
                {"DeviceIdentification", DeviceIdentification},
                {"Direct", Direct},
                {"DoCompleteFirst", DoCompleteFirst},
                {"DriverName", DriverName},
                {"EnableBIDI", EnableBIDI},
                {"EnableDevQueryPrint", EnableDevQueryPrint},
                {"ErrorCleared", ErrorCleared},
                {"ErrorDescription", ErrorDescription},
                {"ExtendedDetectedErrorState", ExtendedDetectedErrorState},
                {"ExtendedPrinterStatus", ExtendedPrinterStatus},
                {"Hidden", Hidden},
                {"HorizontalResolution", HorizontalResolution},
                {"InstallDateTime", InstallDateTime},
                {"JobCountSinceLastReset", JobCountSinceLastReset},
                {"KeepPrintedJobs", KeepPrintedJobs},
                {"LastErrorCode", LastErrorCode},
                {"Local", Local},
                {"Location", Location},
                {"MarkingTechnology", MarkingTechnology},
                {"MaxCopies", MaxCopies},
                {"MaxNumberUp", MaxNumberUp},
                {"Name", Name},
                {"Network", Network},
                {"Parameters", Parameters},
                {"PNPDeviceIdentification", PNPDeviceIdentification},
                {"PortName", PortName},
                {"PowerManagementSupported", PowerManagementSupported},
                {"PrinterState", PrinterState},
                {"PrinterStatus", PrinterStatus},
                {"PrintJobDataType", PrintJobDataType},
                {"PrintProcessor", PrintProcessor},
                {"Priority", Priority},
                {"Published", Published},
                {"Queued", Queued},
                {"RawOnly", RawOnly},
                {"SeparatorFile", SeparatorFile},
                {"ServerName", ServerName},
                {"Shared", Shared},
                {"ShareName", ShareName},
                {"SpoolEnabled", SpoolEnabled},
                {"StartDateTime", StartDateTime},
                {"Status", Status},
                {"StatusInfo", StatusInfo},
                {"SystemCreationClassName", SystemCreationClassName},
                {"SystemName", SystemName},
                {"LastResetDateTime", LastResetDateTime},
                {"UntilDateTime", UntilDateTime},
                {"VerticalResolution", VerticalResolution},
                {"WorkOffline", WorkOffline},
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Attributes is one of the four values returned by GetUniqueIdentifierFields, so changing
        /// how it is filled changes which records look alike. On output it goes through
        /// Convert.ToUInt32, which rejects negative values.
        /// </summary>
        [DefaultValue(0)]
        public int Attributes { get; set; }

        [DefaultValue(0)]
        public int Availability { get; set; }

        [DefaultValue(0)]
        public int AveragePagesPerMinute { get; set; }

        [DefaultValue("")]
        public string Caption { get; set; }

        [DefaultValue("")]
        public string Comment { get; set; }

        [DefaultValue(0)]
        public int ConfigManagerErrorCode { get; set; }

        [DefaultValue("")]
        public string ConfigManagerUserConfig { get; set; }

        [DefaultValue("")]
        public string CreationClassName { get; set; }

        [DefaultValue("")]
        public string CurrentCharSet { get; set; }

        [DefaultValue(0)]
        public int CurrentLanguage { get; set; }

        [DefaultValue("")]
        public string CurrentMimeType { get; set; }

        [DefaultValue("")]
        public string CurrentNaturalLanguage { get; set; }

        [DefaultValue("")]
        public string CurrentPaperType { get; set; }

        [DefaultValue(0)]
        public int DefaultCopies { get; set; }

        [DefaultValue(0)]
        public int DefaultLanguage { get; set; }

        [DefaultValue("")]
        public string DefaultMimeType { get; set; }

        [DefaultValue(0)]
        public int DefaultNumberUp { get; set; }

        [DefaultValue("")]
        public string DefaultPaperType { get; set; }

        [DefaultValue(false)]
        public bool DefaultPrinter { get; set; }

        [DefaultValue(0)]
        public int DefaultPriority { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        [DefaultValue(0)]
        public int DetectedErrorState { get; set; }

        /// <summary>
        /// Guid DeviceID is separate from the string DeviceIdentification. It has no DefaultValue
        /// attribute and is assigned only by FromDataRow or by a caller. It is also part of
        /// GetUniqueIdentifierFields.
        /// </summary>
        public Guid DeviceID { get; set; }

        [DefaultValue("")]
        public string DeviceIdentification { get; set; }

        [DefaultValue(false)]
        public bool Direct { get; set; }

        [DefaultValue(false)]
        public bool DoCompleteFirst { get; set; }

        [DefaultValue("")]
        public string DriverName { get; set; }

        [DefaultValue(false)]
        public bool EnableBIDI { get; set; }

        [DefaultValue(false)]
        public bool EnableDevQueryPrint { get; set; }

        [DefaultValue("")]
        public string ErrorCleared { get; set; }

        [DefaultValue("")]
        public string ErrorDescription { get; set; }

        [DefaultValue(0)]
        public int ExtendedDetectedErrorState { get; set; }

        [DefaultValue(0)]
        public int ExtendedPrinterStatus { get; set; }

        [DefaultValue(false)]
        public bool Hidden { get; set; }

        [DefaultValue(0)]
        public int HorizontalResolution { get; set; }

        /// <summary>
        /// Record key. It is set by the parameterless constructor or read from the row, and it
        /// never appears in ToFields or in a RemotePrinter.
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Nullable, so a missing date reaches ToFields as null. Values coming from FromSource are
        /// UTC, while values coming from FromDataRow have passed through ConvertUtcToLocalTime.
        /// </summary>
        public DateTime? InstallDateTime { get; set; }

        [DefaultValue(0)]
        public int JobCountSinceLastReset { get; set; }

        [DefaultValue(false)]
        public bool KeepPrintedJobs { get; set; }

        [DefaultValue(0)]
        public int LastErrorCode { get; set; }

        /// <summary>
        /// Filled from RemotePrinter.TimeOfLastReset and written back to it, and stored under the
        /// column name LastResetDateTime.
        /// </summary>
        public DateTime? LastResetDateTime { get; set; }

        [DefaultValue(false)]
        public bool Local { get; set; }

        [DefaultValue("")]
        public string Location { get; set; }

        [DefaultValue(0)]
        public int MarkingTechnology { get; set; }

        [DefaultValue(0)]
        public int MaxCopies { get; set; }

        [DefaultValue(0)]
        public int MaxNumberUp { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue(false)]
        public bool Network { get; set; }

        [DefaultValue("")]
        public string Parameters { get; set; }

        [DefaultValue("")]
        public string PNPDeviceIdentification { get; set; }

        [DefaultValue("")]
        public string PortName { get; set; }

        [DefaultValue("")]
        public string PowerManagementSupported { get; set; }

        [DefaultValue(0)]
        public int PrinterState { get; set; }

        [DefaultValue(0)]
        public int PrinterStatus { get; set; }

        [DefaultValue("")]
        public string PrintJobDataType { get; set; }

        [DefaultValue("")]
        public string PrintProcessor { get; set; }

        [DefaultValue(0)]
        public int Priority { get; set; }

        [DefaultValue(false)]
        public bool Published { get; set; }

        [DefaultValue(false)]
        public bool Queued { get; set; }

        [DefaultValue(false)]
        public bool RawOnly { get; set; }

        /// <summary>
        /// Guid of the scan this record belongs to. It is set only from the row or by a caller, and
        /// it appears in ToFields but not in GetUniqueIdentifierFields.
        /// </summary>
        public Guid ScanID { get; set; }

        [DefaultValue("")]
        public string SeparatorFile { get; set; }

        [DefaultValue("")]
        public string ServerName { get; set; }

        [DefaultValue(false)]
        public bool Shared { get; set; }

        [DefaultValue("")]
        public string ShareName { get; set; }

        [DefaultValue(false)]
        public bool SpoolEnabled { get; set; }

        /// <summary>
        /// Filled from RemotePrinter.StartTime, with DateTime.MinValue giving null. ToRemotePrinter
        /// turns null back into MinValue.
        /// </summary>
        public DateTime? StartDateTime { get; set; }

        [DefaultValue("")]
        public string Status { get; set; }

        [DefaultValue("")]
        public string StatusInfo { get; set; }

        [DefaultValue("")]
        public string SystemCreationClassName { get; set; }

        [DefaultValue("")]
        public string SystemName { get; set; }

        /// <summary>
        /// Filled from RemotePrinter.UntilTime under the same MinValue-to-null rule as
        /// StartDateTime.
        /// </summary>
        public DateTime? UntilDateTime { get; set; }

        [DefaultValue(0)]
        public int VerticalResolution { get; set; }

        [DefaultValue(false)]
        public bool WorkOffline { get; set; }

        #endregion
    }
}
