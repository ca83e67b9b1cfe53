/*
 * Declares a single static class that holds only public string constants. It has no methods, no
 * mutable state and no required order of calls. Each constant's name is an upper-case prefix that
 * groups related entries, followed by the value spelled in upper snake case, so
 * INVENTORY_DEVICE_NUMBER_OF_PROCESSORS holds "NumberOfProcessors". Many values repeat under
 * several prefixes ("ID", "Name", "DeviceID", "ScanID"), so a value alone never shows which group
 * it came from, and callers pick the constant by name. Because these are const fields, C# copies
 * each value into every compiled caller, so an edited value reaches another assembly only after
 * that assembly is rebuilt.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Because the class is static, it cannot be instantiated or derived from, and its members are
	/// reached only as FieldConsts.NAME. Every member is a compile-time constant, so any of them
	/// can serve as a switch case label or an attribute argument. Two constants with equal values,
	/// such as INVENTORY_BIOS_ID and INVENTORY_CDROM_ID (both "ID"), cannot label cases in the same
	/// switch, because the compiler rejects duplicate case values.
	/// </summary>
	public static class FieldConsts
	{

		/// <summary>
		/// Apart from this one entry, the CONNECTION_LOG constants come much later, in the block
		/// written with two lines per declaration. Grouping in this class comes only from the name
		/// prefix, so position has no effect. No other constant holds "RepositoryName", whereas
		/// "RepositoryID" is repeated under several prefixes, CONNECTION_LOG_REPOSITORY_ID among
		/// them.
		/// </summary>
		public const string CONNECTION_LOG_REPOSITORY_NAME = @"RepositoryName";
		/// <summary>
		/// The CONNECTIONS_STATE entries mix casings. The plain user-name value is
		/// "CreationUsername" with a lower-case n, while the logged-user value is
		/// "CreationLoggedUserName" with an upper-case N. An ordinal, case-sensitive comparison
		/// treats "CreationUsername" and "CreationUserName" as different keys, so always use the
		/// constant as written and never rebuild a value from the constant's name.
		/// </summary>
		public const string CONNECTIONS_STATE_COMMENT = @"Comment";
		public const string CONNECTIONS_STATE_CONNECTION_ID = @"ConnectionID";
		public const string CONNECTIONS_STATE_CREATION_DATE = @"CreationDate";
		public const string CONNECTIONS_STATE_CREATION_LOGGED_USER_NAME = @"CreationLoggedUserName";
		public const string CONNECTIONS_STATE_CREATION_USERNAME = @"CreationUsername";
		public const string CONNECTIONS_STATE_EXPIRATION_DATE = @"ExpirationDate";
		public const string CONNECTIONS_STATE_MACHINE_NAME = @"MachineName";
		public const string CONNECTIONS_STATE_REPOSITORY_ID = @"RepositoryID";
		/// <summary>
		/// The name repeats STATE because it joins the group prefix to the field name. The value
		/// "State" is also held by INVENTORY_SCAN_STATE, INVENTORY_SERVICE_STATE and
		/// USER_PROFILE_STATE, so any lookup by "State" alone matches all four.
		/// </summary>
		public const string CONNECTIONS_STATE_STATE = @"State";
		public const string CONNECTIONS_STATE_USER_ID = @"UserID";
		/// <summary>
		/// Like many INVENTORY_ groups, this one carries the trio "ID", "DeviceID" and "ScanID"
		/// next to its own fields. The same three strings appear in each such group, so code that
		/// handles several groups generically can share one lookup for them.
		/// </summary>
		public const string INVENTORY_ACCOUNT_CAPTION = @"Caption";
		public const string INVENTORY_ACCOUNT_CLASS_NAME = @"ClassName";
		public const string INVENTORY_ACCOUNT_DESCRIPTION = @"Description";
		public const string INVENTORY_ACCOUNT_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_ACCOUNT_DOMAIN = @"Domain";
		public const string INVENTORY_ACCOUNT_ID = @"ID";
		public const string INVENTORY_ACCOUNT_INSTALL_DATE_TIME = @"InstallDateTime";
		public const string INVENTORY_ACCOUNT_LOCAL_ACCOUNT = @"LocalAccount";
		public const string INVENTORY_ACCOUNT_NAME = @"Name";
		public const string INVENTORY_ACCOUNT_SCAN_ID = @"ScanID";
		/// <summary>
		/// The names SID and SIDTYPE have no underscore inside the acronym, and the values are
		/// "SID" and "SIDType". Splitting a constant name at underscores and capitalising each
		/// piece would give "Sidtype", which is not the stored value, so the value must be taken
		/// from the constant itself.
		/// </summary>
		public const string INVENTORY_ACCOUNT_SID = @"SID";
		public const string INVENTORY_ACCOUNT_SIDTYPE = @"SIDType";
		public const string INVENTORY_ACCOUNT_STATUS = @"Status";
		/// <summary>
		/// Besides the shared trio, this group adds "Command", "Location", "Name" and "User". No
		/// other constant in the class holds the bare value "User"; every other user-related value
		/// carries a qualifier, such as "UserID" or "UserName", so a lookup by "User" reaches only
		/// this group.
		/// </summary>
		public const string INVENTORY_AUTO_START_COMMAND = @"Command";
		public const string INVENTORY_AUTO_START_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_AUTO_START_ID = @"ID";
		public const string INVENTORY_AUTO_START_LOCATION = @"Location";
		public const string INVENTORY_AUTO_START_NAME = @"Name";
		public const string INVENTORY_AUTO_START_SCAN_ID = @"ScanID";
		public const string INVENTORY_AUTO_START_USER = @"User";
		/// <summary>
		/// The value "SMBiosBiosVersion" mixes casing in a way the name SMBIOS_BIOS_VERSION cannot
		/// express, so no mechanical name-to-value rule can reproduce it. "SerialNumber" is shared
		/// with the memory and motherboard groups, and "ReleaseDateTime" is held only here.
		/// </summary>
		public const string INVENTORY_BIOS_CAPTION = @"Caption";
		public const string INVENTORY_BIOS_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_BIOS_ID = @"ID";
		public const string INVENTORY_BIOS_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_BIOS_RELEASE_DATE_TIME = @"ReleaseDateTime";
		public const string INVENTORY_BIOS_SCAN_ID = @"ScanID";
		public const string INVENTORY_BIOS_SERIAL_NUMBER = @"SerialNumber";
		public const string INVENTORY_BIOS_SMBIOS_BIOS_VERSION = @"SMBiosBiosVersion";
		/// <summary>
		/// The only constant in the class whose value is the bare word "Drive" belongs to this
		/// CD-ROM group. The INVENTORY_DRIVE group has no such value; its keys are "DriveType",
		/// "Name" and similar. A search for "Drive" therefore finds the CD-ROM entry and nothing in
		/// the drive group.
		/// </summary>
		public const string INVENTORY_CDROM_DESCRIPTION = @"Description";
		public const string INVENTORY_CDROM_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_CDROM_DRIVE = @"Drive";
		public const string INVENTORY_CDROM_ID = @"ID";
		public const string INVENTORY_CDROM_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_CDROM_MEDIA_LOADED = @"MediaLoaded";
		public const string INVENTORY_CDROM_MEDIA_TYPE = @"MediaType";
		public const string INVENTORY_CDROM_NAME = @"Name";
		public const string INVENTORY_CDROM_SCAN_ID = @"ScanID";
		/// <summary>
		/// This group has just "ID" and "Name". The value "ClientID" is held by four other
		/// constants (device, scan configuration, scan configuration credential and tag), so those
		/// groups each carry a key with the same spelling.
		/// </summary>
		public const string INVENTORY_CLIENT_ID = @"ID";
		public const string INVENTORY_CLIENT_NAME = @"Name";
		/// <summary>
		/// The device entries keep the plain DEVICE_ fields mixed with DEVICE_TAG_ and DEVICE_TYPE_
		/// entries; for example, INVENTORY_DEVICE_TAG_DEVICE_ID comes between SYSTEM_TYPE and
		/// TIME_ZONE. The names are close but the values differ. INVENTORY_DEVICE_DEVICE_TYPE_ID
		/// holds "DeviceTypeID", while INVENTORY_DEVICE_TYPE_ID, which lacks the extra DEVICE_,
		/// holds "ID". Unlike most hardware groups, plain DEVICE_ has no "DeviceID" of its own.
		/// </summary>
		public const string INVENTORY_DEVICE_CLIENT_ID = @"ClientID";
		public const string INVENTORY_DEVICE_DEVICE_TYPE_DESCRIPTION = @"DeviceTypeDescription";
		public const string INVENTORY_DEVICE_DEVICE_TYPE_ID = @"DeviceTypeID";
		public const string INVENTORY_DEVICE_DISTINGUISHED_NAME = @"DistinguishedName";
		public const string INVENTORY_DEVICE_DOMAIN = @"Domain";
		/// <summary>
		/// The value here is "Hostname" with a lower-case n, while CONNECTION_LOG_HOST_NAME and
		/// SESSION_RECORDING_HOST_NAME hold "HostName". Under a case-sensitive comparison these two
		/// strings never match.
		/// </summary>
		public const string INVENTORY_DEVICE_HOSTNAME = @"Hostname";
		public const string INVENTORY_DEVICE_ID = @"ID";
		/// <summary>
		/// "IPAddress" is also the value of INVENTORY_NETWORK_INTERFACE_IPADDRESS, and that group
		/// adds a separate "IPAddressMac" key. The names alone do not reveal that two groups share
		/// this exact string.
		/// </summary>
		public const string INVENTORY_DEVICE_IPADDRESS = @"IPAddress";
		public const string INVENTORY_DEVICE_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_DEVICE_MODEL = @"Model";
		public const string INVENTORY_DEVICE_NUMBER_OF_PROCESSORS = @"NumberOfProcessors";
		public const string INVENTORY_DEVICE_SCAN_ID = @"ScanID";
		public const string INVENTORY_DEVICE_STATUS = @"Status";
		public const string INVENTORY_DEVICE_SYSTEM_TYPE = @"SystemType";
		/// <summary>
		/// The DEVICE_TAG pair holds just "DeviceID" and "TagID", with no "ID" of its own. "TagID"
		/// differs from INVENTORY_SERVICE_TAG_ID's "TagId" only in the case of the last letter.
		/// </summary>
		public const string INVENTORY_DEVICE_TAG_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_DEVICE_TAG_TAG_ID = @"TagID";
		public const string INVENTORY_DEVICE_TIME_ZONE = @"TimeZone";
		/// <summary>
		/// DEVICE_TYPE holds "Description", "ID", "Keyword" and "Name". "Keyword" is singular,
		/// while CONNECTIONS_KEYWORDS and CONNECTION_HISTORY_KEYWORDS hold "Keywords". The two
		/// differ by one trailing s, so an exact match on one never finds the other.
		/// </summary>
		public const string INVENTORY_DEVICE_TYPE_DESCRIPTION = @"Description";
		public const string INVENTORY_DEVICE_TYPE_ID = @"ID";
		public const string INVENTORY_DEVICE_TYPE_KEYWORD = @"Keyword";
		public const string INVENTORY_DEVICE_TYPE_NAME = @"Name";
		/// <summary>
		/// Several keys in this group come in pairs where the second value is the first with "Mac"
		/// appended, for example "DriveType" and "DriveTypeMac". The processor and
		/// network-interface groups repeat that pattern. The suffix is plain text in the value, so
		/// each member of a pair is a separate key and neither can be derived from the other at run
		/// time.
		/// </summary>
		public const string INVENTORY_DRIVE_COMPRESSED = @"Compressed";
		public const string INVENTORY_DRIVE_DESCRIPTION = @"Description";
		public const string INVENTORY_DRIVE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_DRIVE_DRIVE_TYPE = @"DriveType";
		public const string INVENTORY_DRIVE_DRIVE_TYPE_MAC = @"DriveTypeMac";
		public const string INVENTORY_DRIVE_FILE_SYSTEM = @"FileSystem";
		public const string INVENTORY_DRIVE_FREE_SPACE = @"FreeSpace";
		public const string INVENTORY_DRIVE_ID = @"ID";
		public const string INVENTORY_DRIVE_IS_BOOT_VOLUME = @"IsBootVolume";
		public const string INVENTORY_DRIVE_MAXIMUM_COMPONENT_LENGTH = @"MaximumComponentLength";
		public const string INVENTORY_DRIVE_NAME = @"Name";
		public const string INVENTORY_DRIVE_SCAN_ID = @"ScanID";
		public const string INVENTORY_DRIVE_SIZE = @"Size";
		public const string INVENTORY_DRIVE_SUPPORTS_DISK_QUOTAS = @"SupportsDiskQuotas";
		public const string INVENTORY_DRIVE_SUPPORTS_FILE_BASED_COMPRESSION = @"SupportsFileBasedCompression";
		/// <summary>
		/// "VolumeDirty", "VolumeSerialNumber", "SupportsDiskQuotas" and
		/// "SupportsFileBasedCompression" occur only in this group. "Size" is shared with
		/// INVENTORY_SOFTWARE_SIZE, and "Compressed" is unique here.
		/// </summary>
		public const string INVENTORY_DRIVE_VOLUME_DIRTY = @"VolumeDirty";
		public const string INVENTORY_DRIVE_VOLUME_SERIAL_NUMBER = @"VolumeSerialNumber";
		/// <summary>
		/// The history group holds "Data" and "ReportDateTime" beside the shared trio. More than
		/// ten constants across the class hold exactly "Data", so that value by itself never
		/// identifies its group.
		/// </summary>
		public const string INVENTORY_HISTORY_DATA = @"Data";
		public const string INVENTORY_HISTORY_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_HISTORY_ID = @"ID";
		public const string INVENTORY_HISTORY_REPORT_DATE_TIME = @"ReportDateTime";
		public const string INVENTORY_HISTORY_SCAN_ID = @"ScanID";
		/// <summary>
		/// The keyboard group has the same values as SIMPLE_DEVICE ("DeviceID", "ID", "Name",
		/// "ScanID") plus "Description". Code that reads these two groups can use the same strings
		/// for the first four fields.
		/// </summary>
		public const string INVENTORY_KEYBOARD_DESCRIPTION = @"Description";
		public const string INVENTORY_KEYBOARD_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_KEYBOARD_ID = @"ID";
		public const string INVENTORY_KEYBOARD_NAME = @"Name";
		public const string INVENTORY_KEYBOARD_SCAN_ID = @"ScanID";
		/// <summary>
		/// "DateTime" as a bare value exists only here. The two LOG_DEVICE entries ("DeviceID" and
		/// "LogID") sit between DATE_TIME and ID in the group. "PriorityLevel" is shared with the
		/// scan configuration credential group, and "Type" is shared with INVENTORY_SHARE_TYPE.
		/// </summary>
		public const string INVENTORY_LOG_DATE_TIME = @"DateTime";
		public const string INVENTORY_LOG_DEVICE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_LOG_DEVICE_LOG_ID = @"LogID";
		public const string INVENTORY_LOG_ID = @"ID";
		public const string INVENTORY_LOG_MESSAGE = @"Message";
		public const string INVENTORY_LOG_PRIORITY_LEVEL = @"PriorityLevel";
		public const string INVENTORY_LOG_STATUS = @"Status";
		public const string INVENTORY_LOG_TYPE = @"Type";
		/// <summary>
		/// The doubled name MEMORY_MEMORY_TYPE comes from joining the prefix to the field
		/// "MemoryType"; the value carries the word only once. "BankLabel", "DeviceLocator",
		/// "FormFactor" and the two interleave keys occur in no other group.
		/// </summary>
		public const string INVENTORY_MEMORY_BANK_LABEL = @"BankLabel";
		public const string INVENTORY_MEMORY_CAPACITY = @"Capacity";
		public const string INVENTORY_MEMORY_DESCRIPTION = @"Description";
		public const string INVENTORY_MEMORY_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_MEMORY_DEVICE_LOCATOR = @"DeviceLocator";
		public const string INVENTORY_MEMORY_FORM_FACTOR = @"FormFactor";
		public const string INVENTORY_MEMORY_ID = @"ID";
		public const string INVENTORY_MEMORY_INTERLEAVE_DATA_DEPTH = @"InterleaveDataDepth";
		public const string INVENTORY_MEMORY_INTERLEAVE_POSITION = @"InterleavePosition";
		public const string INVENTORY_MEMORY_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_MEMORY_MEMORY_TYPE = @"MemoryType";
		public const string INVENTORY_MEMORY_NAME = @"Name";
		public const string INVENTORY_MEMORY_SCAN_ID = @"ScanID";
		public const string INVENTORY_MEMORY_SERIAL_NUMBER = @"SerialNumber";
		public const string INVENTORY_MEMORY_SPEED = @"Speed";
		/// <summary>
		/// "ScreenHeight" and "ScreenWidth" form a pair used only here. "Availability" is shared
		/// with the printer and video-adapter groups, so the same key string serves all three.
		/// </summary>
		public const string INVENTORY_MONITOR_AVAILABILITY = @"Availability";
		public const string INVENTORY_MONITOR_BANDWIDTH = @"Bandwidth";
		public const string INVENTORY_MONITOR_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_MONITOR_ID = @"ID";
		public const string INVENTORY_MONITOR_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_MONITOR_NAME = @"Name";
		public const string INVENTORY_MONITOR_SCAN_ID = @"ScanID";
		public const string INVENTORY_MONITOR_SCREEN_HEIGHT = @"ScreenHeight";
		public const string INVENTORY_MONITOR_SCREEN_WIDTH = @"ScreenWidth";
		/// <summary>
		/// This group holds "Model", "Product" and "Version" as three separate keys. "Model" is
		/// also INVENTORY_DEVICE_MODEL's value, and "Version" appears in the OS, software,
		/// connection, connection history and connection log groups.
		/// </summary>
		public const string INVENTORY_MOTHERBOARD_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_MOTHERBOARD_ID = @"ID";
		public const string INVENTORY_MOTHERBOARD_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_MOTHERBOARD_MODEL = @"Model";
		public const string INVENTORY_MOTHERBOARD_NAME = @"Name";
		public const string INVENTORY_MOTHERBOARD_PRODUCT = @"Product";
		public const string INVENTORY_MOTHERBOARD_SCAN_ID = @"ScanID";
		public const string INVENTORY_MOTHERBOARD_SERIAL_NUMBER = @"SerialNumber";
		public const string INVENTORY_MOTHERBOARD_VERSION = @"Version";
		/// <summary>
		/// Several names drop the underscore inside an acronym: DHCPENABLED holds "DHCPEnabled",
		/// IPENABLED holds "IPEnabled", IPSUBNET holds "IPSubnet" and MACADDRESS holds
		/// "MACAddress". Rebuilding a value by splitting the name at underscores would fail for
		/// each of these. "MACAddress" and "IPAddressMac" are unrelated keys even though they share
		/// three letters.
		/// </summary>
		public const string INVENTORY_NETWORK_INTERFACE_DATABASE_PATH = @"DatabasePath";
		public const string INVENTORY_NETWORK_INTERFACE_DESCRIPTION = @"Description";
		public const string INVENTORY_NETWORK_INTERFACE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_NETWORK_INTERFACE_DHCPENABLED = @"DHCPEnabled";
		public const string INVENTORY_NETWORK_INTERFACE_ID = @"ID";
		public const string INVENTORY_NETWORK_INTERFACE_IPADDRESS = @"IPAddress";
		public const string INVENTORY_NETWORK_INTERFACE_IPADDRESS_MAC = @"IPAddressMac";
		public const string INVENTORY_NETWORK_INTERFACE_IPENABLED = @"IPEnabled";
		public const string INVENTORY_NETWORK_INTERFACE_IPSUBNET = @"IPSubnet";
		public const string INVENTORY_NETWORK_INTERFACE_IS_ADAPTER = @"IsAdapter";
		public const string INVENTORY_NETWORK_INTERFACE_MACADDRESS = @"MACAddress";
		public const string INVENTORY_NETWORK_INTERFACE_NAME = @"Name";
		public const string INVENTORY_NETWORK_INTERFACE_SCAN_ID = @"ScanID";
		/// <summary>
		/// Acronym names follow the same rule: CSDVERSION holds "CSDVersion", CSNAME holds "CSName"
		/// and OSTYPE holds "OSType". "CSName" is shared with the QUICK_FIX_ENGINEERING group. The
		/// major and minor service-pack keys are separate strings that differ only in "Major" and
		/// "Minor".
		/// </summary>
		public const string INVENTORY_OS_BUILD_NUMBER = @"BuildNumber";
		public const string INVENTORY_OS_CSDVERSION = @"CSDVersion";
		public const string INVENTORY_OS_CSNAME = @"CSName";
		public const string INVENTORY_OS_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_OS_FREE_PHYSICAL_MEMORY = @"FreePhysicalMemory";
		public const string INVENTORY_OS_FREE_VIRTUAL_MEMORY = @"FreeVirtualMemory";
		public const string INVENTORY_OS_ID = @"ID";
		public const string INVENTORY_OS_INSTALL_DATE_TIME = @"InstallDateTime";
		public const string INVENTORY_OS_LAST_BOOT_UP_DATE_TIME = @"LastBootUpDateTime";
		public const string INVENTORY_OS_LOCALE = @"Locale";
		public const string INVENTORY_OS_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_OS_NAME = @"Name";
		public const string INVENTORY_OS_OSTYPE = @"OSType";
		public const string INVENTORY_OS_SCAN_ID = @"ScanID";
		public const string INVENTORY_OS_SERVICE_PACK_MAJOR_VERSION = @"ServicePackMajorVersion";
		public const string INVENTORY_OS_SERVICE_PACK_MINOR_VERSION = @"ServicePackMinorVersion";
		public const string INVENTORY_OS_SIZE_STORED_IN_PAGING_FILES = @"SizeStoredInPagingFiles";
		public const string INVENTORY_OS_TOTAL_VIRTUAL_MEMORY_SIZE = @"TotalVirtualMemorySize";
		public const string INVENTORY_OS_TOTAL_VISIBLE_MEMORY_SIZE = @"TotalVisibleMemorySize";
		public const string INVENTORY_OS_VERSION = @"Version";
		public const string INVENTORY_OS_WINDOWS_DIRECTORY = @"WindowsDirectory";
		/// <summary>
		/// The names POINTING_DEVICE_DEVICE_ID and POINTING_DEVICE_ID differ by one DEVICE_
		/// segment. The first holds "DeviceID" and the second holds "ID". Picking the wrong one
		/// gives the other group-wide key without any compile error, because both are valid
		/// strings.
		/// </summary>
		public const string INVENTORY_POINTING_DEVICE_DESCRIPTION = @"Description";
		public const string INVENTORY_POINTING_DEVICE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_POINTING_DEVICE_ID = @"ID";
		public const string INVENTORY_POINTING_DEVICE_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_POINTING_DEVICE_NAME = @"Name";
		public const string INVENTORY_POINTING_DEVICE_SCAN_ID = @"ScanID";
		/// <summary>
		/// The port group has four constants and none of the shared trio. Its only ID-style value
		/// is "NetworkInterfaceID". "Number" and "Protocol" appear in no other constant.
		/// </summary>
		public const string INVENTORY_PORT_NETWORK_INTERFACE_ID = @"NetworkInterfaceID";
		public const string INVENTORY_PORT_NUMBER = @"Number";
		public const string INVENTORY_PORT_PROTOCOL = @"Protocol";
		public const string INVENTORY_PORT_STATUS = @"Status";
		/// <summary>
		/// With 74 constants this is the largest group in the class. Several values come as Default
		/// and Current pairs ("DefaultLanguage" and "CurrentLanguage", "DefaultMimeType" and
		/// "CurrentMimeType", "DefaultPaperType" and "CurrentPaperType") or as Default and Max
		/// pairs ("DefaultCopies" and "MaxCopies", "DefaultNumberUp" and "MaxNumberUp"). Each
		/// member of a pair is its own key.
		/// </summary>
		public const string INVENTORY_PRINTER_ATTRIBUTES = @"Attributes";
		public const string INVENTORY_PRINTER_AVAILABILITY = @"Availability";
		public const string INVENTORY_PRINTER_AVERAGE_PAGES_PER_MINUTE = @"AveragePagesPerMinute";
		public const string INVENTORY_PRINTER_CAPTION = @"Caption";
		public const string INVENTORY_PRINTER_COMMENT = @"Comment";
		public const string INVENTORY_PRINTER_CONFIG_MANAGER_ERROR_CODE = @"ConfigManagerErrorCode";
		public const string INVENTORY_PRINTER_CONFIG_MANAGER_USER_CONFIG = @"ConfigManagerUserConfig";
		public const string INVENTORY_PRINTER_CREATION_CLASS_NAME = @"CreationClassName";
		public const string INVENTORY_PRINTER_CURRENT_CHAR_SET = @"CurrentCharSet";
		public const string INVENTORY_PRINTER_CURRENT_LANGUAGE = @"CurrentLanguage";
		public const string INVENTORY_PRINTER_CURRENT_MIME_TYPE = @"CurrentMimeType";
		public const string INVENTORY_PRINTER_CURRENT_NATURAL_LANGUAGE = @"CurrentNaturalLanguage";
		public const string INVENTORY_PRINTER_CURRENT_PAPER_TYPE = @"CurrentPaperType";
		public const string INVENTORY_PRINTER_DEFAULT_COPIES = @"DefaultCopies";
		public const string INVENTORY_PRINTER_DEFAULT_LANGUAGE = @"DefaultLanguage";
		public const string INVENTORY_PRINTER_DEFAULT_MIME_TYPE = @"DefaultMimeType";
		public const string INVENTORY_PRINTER_DEFAULT_NUMBER_UP = @"DefaultNumberUp";
		public const string INVENTORY_PRINTER_DEFAULT_PAPER_TYPE = @"DefaultPaperType";
		public const string INVENTORY_PRINTER_DEFAULT_PRINTER = @"DefaultPrinter";
		public const string INVENTORY_PRINTER_DEFAULT_PRIORITY = @"DefaultPriority";
		public const string INVENTORY_PRINTER_DESCRIPTION = @"Description";
		public const string INVENTORY_PRINTER_DETECTED_ERROR_STATE = @"DetectedErrorState";
		public const string INVENTORY_PRINTER_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_PRINTER_DEVICE_IDENTIFICATION = @"DeviceIdentification";
		public const string INVENTORY_PRINTER_DIRECT = @"Direct";
		public const string INVENTORY_PRINTER_DO_COMPLETE_FIRST = @"DoCompleteFirst";
		public const string INVENTORY_PRINTER_DRIVER_NAME = @"DriverName";
		/// <summary>
		/// The value is "EnableBIDI" with the acronym in upper case, which the name ENABLE_BIDI
		/// does not show. The neighbouring "EnableDevQueryPrint" uses mixed case instead.
		/// </summary>
		public const string INVENTORY_PRINTER_ENABLE_BIDI = @"EnableBIDI";
		public const string INVENTORY_PRINTER_ENABLE_DEV_QUERY_PRINT = @"EnableDevQueryPrint";
		public const string INVENTORY_PRINTER_ERROR_CLEARED = @"ErrorCleared";
		public const string INVENTORY_PRINTER_ERROR_DESCRIPTION = @"ErrorDescription";
		public const string INVENTORY_PRINTER_EXTENDED_DETECTED_ERROR_STATE = @"ExtendedDetectedErrorState";
		public const string INVENTORY_PRINTER_EXTENDED_PRINTER_STATUS = @"ExtendedPrinterStatus";
		public const string INVENTORY_PRINTER_HIDDEN = @"Hidden";
		public const string INVENTORY_PRINTER_HORIZONTAL_RESOLUTION = @"HorizontalResolution";
		public const string INVENTORY_PRINTER_ID = @"ID";
		public const string INVENTORY_PRINTER_INSTALL_DATE_TIME = @"InstallDateTime";
		public const string INVENTORY_PRINTER_JOB_COUNT_SINCE_LAST_RESET = @"JobCountSinceLastReset";
		public const string INVENTORY_PRINTER_KEEP_PRINTED_JOBS = @"KeepPrintedJobs";
		public const string INVENTORY_PRINTER_LAST_ERROR_CODE = @"LastErrorCode";
		public const string INVENTORY_PRINTER_LAST_RESET_DATE_TIME = @"LastResetDateTime";
		public const string INVENTORY_PRINTER_LOCAL = @"Local";
		public const string INVENTORY_PRINTER_LOCATION = @"Location";
		public const string INVENTORY_PRINTER_MARKING_TECHNOLOGY = @"MarkingTechnology";
		public const string INVENTORY_PRINTER_MAX_COPIES = @"MaxCopies";
		public const string INVENTORY_PRINTER_MAX_NUMBER_UP = @"MaxNumberUp";
		public const string INVENTORY_PRINTER_NAME = @"Name";
		public const string INVENTORY_PRINTER_NETWORK = @"Network";
		public const string INVENTORY_PRINTER_PARAMETERS = @"Parameters";
		/// <summary>
		/// PNPDEVICE_IDENTIFICATION holds "PNPDeviceIdentification", a separate key from
		/// DEVICE_IDENTIFICATION's "DeviceIdentification". Both coexist in the group.
		/// </summary>
		public const string INVENTORY_PRINTER_PNPDEVICE_IDENTIFICATION = @"PNPDeviceIdentification";
		public const string INVENTORY_PRINTER_PORT_NAME = @"PortName";
		public const string INVENTORY_PRINTER_POWER_MANAGEMENT_SUPPORTED = @"PowerManagementSupported";
		public const string INVENTORY_PRINTER_PRINT_JOB_DATA_TYPE = @"PrintJobDataType";
		public const string INVENTORY_PRINTER_PRINT_PROCESSOR = @"PrintProcessor";
		public const string INVENTORY_PRINTER_PRINTER_STATE = @"PrinterState";
		/// <summary>
		/// The group has five status-like values: "Status", "StatusInfo", "PrinterStatus",
		/// "ExtendedPrinterStatus" and "PrinterState". INVENTORY_PRINTER_PRINTER_STATUS and
		/// INVENTORY_PRINTER_STATUS differ only by the repeated PRINTER_ and hold "PrinterStatus"
		/// and "Status" respectively.
		/// </summary>
		public const string INVENTORY_PRINTER_PRINTER_STATUS = @"PrinterStatus";
		public const string INVENTORY_PRINTER_PRIORITY = @"Priority";
		public const string INVENTORY_PRINTER_PUBLISHED = @"Published";
		public const string INVENTORY_PRINTER_QUEUED = @"Queued";
		public const string INVENTORY_PRINTER_RAW_ONLY = @"RawOnly";
		public const string INVENTORY_PRINTER_SCAN_ID = @"ScanID";
		public const string INVENTORY_PRINTER_SEPARATOR_FILE = @"SeparatorFile";
		public const string INVENTORY_PRINTER_SERVER_NAME = @"ServerName";
		public const string INVENTORY_PRINTER_SHARE_NAME = @"ShareName";
		public const string INVENTORY_PRINTER_SHARED = @"Shared";
		public const string INVENTORY_PRINTER_SPOOL_ENABLED = @"SpoolEnabled";
		public const string INVENTORY_PRINTER_START_DATE_TIME = @"StartDateTime";
		public const string INVENTORY_PRINTER_STATUS = @"Status";
		public const string INVENTORY_PRINTER_STATUS_INFO = @"StatusInfo";
		public const string INVENTORY_PRINTER_SYSTEM_CREATION_CLASS_NAME = @"SystemCreationClassName";
		public const string INVENTORY_PRINTER_SYSTEM_NAME = @"SystemName";
		public const string INVENTORY_PRINTER_UNTIL_DATE_TIME = @"UntilDateTime";
		public const string INVENTORY_PRINTER_VERTICAL_RESOLUTION = @"VerticalResolution";
		public const string INVENTORY_PRINTER_WORK_OFFLINE = @"WorkOffline";
		/// <summary>
		/// The processor group uses the "Mac" suffix for three keys: "CurrentClockSpeedMac",
		/// "L2CacheSizeMac" and "L3CacheSizeMac". "MaxClockSpeed", "L2CacheSpeed" and
		/// "L3CacheSpeed" have no such partner. "NumberOfCores" and "NumberOfLogicalProcessors" are
		/// separate from INVENTORY_DEVICE_NUMBER_OF_PROCESSORS's "NumberOfProcessors".
		/// </summary>
		public const string INVENTORY_PROCESSOR_ADDRESS_WIDTH = @"AddressWidth";
		public const string INVENTORY_PROCESSOR_ARCHITECTURE = @"Architecture";
		public const string INVENTORY_PROCESSOR_CPU_STATUS = @"CpuStatus";
		public const string INVENTORY_PROCESSOR_CURRENT_CLOCK_SPEED = @"CurrentClockSpeed";
		public const string INVENTORY_PROCESSOR_CURRENT_CLOCK_SPEED_MAC = @"CurrentClockSpeedMac";
		public const string INVENTORY_PROCESSOR_CURRENT_VOLTAGE = @"CurrentVoltage";
		public const string INVENTORY_PROCESSOR_DESCRIPTION = @"Description";
		public const string INVENTORY_PROCESSOR_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_PROCESSOR_EXT_CLOCK = @"ExtClock";
		public const string INVENTORY_PROCESSOR_ID = @"ID";
		public const string INVENTORY_PROCESSOR_L2_CACHE_SIZE = @"L2CacheSize";
		public const string INVENTORY_PROCESSOR_L2_CACHE_SIZE_MAC = @"L2CacheSizeMac";
		public const string INVENTORY_PROCESSOR_L2_CACHE_SPEED = @"L2CacheSpeed";
		public const string INVENTORY_PROCESSOR_L3_CACHE_SIZE = @"L3CacheSize";
		public const string INVENTORY_PROCESSOR_L3_CACHE_SIZE_MAC = @"L3CacheSizeMac";
		public const string INVENTORY_PROCESSOR_L3_CACHE_SPEED = @"L3CacheSpeed";
		public const string INVENTORY_PROCESSOR_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_PROCESSOR_MAX_CLOCK_SPEED = @"MaxClockSpeed";
		public const string INVENTORY_PROCESSOR_NAME = @"Name";
		public const string INVENTORY_PROCESSOR_NUMBER_OF_CORES = @"NumberOfCores";
		public const string INVENTORY_PROCESSOR_NUMBER_OF_LOGICAL_PROCESSORS = @"NumberOfLogicalProcessors";
		public const string INVENTORY_PROCESSOR_SCAN_ID = @"ScanID";
		public const string INVENTORY_PROCESSOR_SOCKET_DESIGNATION = @"SocketDesignation";
		/// <summary>
		/// This group holds "InstallDateTime", "InstalledOn" and "InstalledBy" as three distinct
		/// keys. Only "InstallDateTime" matches the install keys of the OS, printer and software
		/// groups. "Caption", "Name" and "Description" are shared with many groups.
		/// </summary>
		public const string INVENTORY_QUICK_FIX_ENGINEERING_CAPTION = @"Caption";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_CSNAME = @"CSName";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_DESCRIPTION = @"Description";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_FIX_COMMENTS = @"FixComments";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_FIX_STATUS = @"FixStatus";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_HOT_FIX_IDENTIFIER = @"HotFixIdentifier";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_ID = @"ID";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_INSTALL_DATE_TIME = @"InstallDateTime";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_INSTALLED_BY = @"InstalledBy";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_INSTALLED_ON = @"InstalledOn";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_NAME = @"Name";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_SCAN_ID = @"ScanID";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_SERVICE_PACK_IN_EFFECT = @"ServicePackInEffect";
		public const string INVENTORY_QUICK_FIX_ENGINEERING_STATUS = @"Status";
		/// <summary>
		/// The SCAN_CONFIGURATION_CREDENTIAL_ entries are interleaved with the parent's own. Both
		/// use the same strings for several fields ("ClientID", "ID", "CreatedDate",
		/// "CreatedUsername", "ModifiedDate"), so a value cannot tell parent from credential. Audit
		/// keys here are "CreatedDate" and "ModifiedDate", not the "CreationDate" used by other
		/// groups.
		/// </summary>
		public const string INVENTORY_SCAN_CONFIGURATION_ACTIVE = @"Active";
		public const string INVENTORY_SCAN_CONFIGURATION_CLIENT_ID = @"ClientID";
		public const string INVENTORY_SCAN_CONFIGURATION_CREATED_DATE = @"CreatedDate";
		public const string INVENTORY_SCAN_CONFIGURATION_CREATED_LOGGED_USERNAME = @"CreatedLoggedUsername";
		public const string INVENTORY_SCAN_CONFIGURATION_CREATED_USERNAME = @"CreatedUsername";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_AUTHENTICATION_TYPE = @"AuthenticationType";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_CLIENT_ID = @"ClientID";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_CREATED_DATE = @"CreatedDate";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_CREATED_LOGGED_USERNAME = @"CreatedLoggedUsername";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_CREATED_USERNAME = @"CreatedUsername";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_DOMAIN = @"Domain";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_ID = @"ID";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_MODIFIED_DATE = @"ModifiedDate";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_MODIFIED_LOGGED_USERNAME = @"ModifiedLoggedUsername";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_MODIFIED_USERNAME = @"ModifiedUsername";
		/// <summary>
		/// "Password" and "Username" are only key names; the constants hold no credential content.
		/// "Password" also appears in USER_INFO and USER_ACCOUNT, and "AuthenticationType" also
		/// appears in USER_SECURITY.
		/// </summary>
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_PASSWORD = @"Password";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_PRIORITY_LEVEL = @"PriorityLevel";
		public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL_USERNAME = @"Username";
		/// <summary>
		/// "FrequencyUnit" and "FrequencyValue" are two separate keys. Beside them, "IPRange" and
		/// "PortRange" name range fields, and "ScanType" and "StartDateTime" complete the
		/// configuration's own entries.
		/// </summary>
		public const string INVENTORY_SCAN_CONFIGURATION_FREQUENCY_UNIT = @"FrequencyUnit";
		public const string INVENTORY_SCAN_CONFIGURATION_FREQUENCY_VALUE = @"FrequencyValue";
		public const string INVENTORY_SCAN_CONFIGURATION_ID = @"ID";
		public const string INVENTORY_SCAN_CONFIGURATION_IPRANGE = @"IPRange";
		public const string INVENTORY_SCAN_CONFIGURATION_MODIFIED_DATE = @"ModifiedDate";
		public const string INVENTORY_SCAN_CONFIGURATION_MODIFIED_LOGGED_USERNAME = @"ModifiedLoggedUsername";
		public const string INVENTORY_SCAN_CONFIGURATION_MODIFIED_USERNAME = @"ModifiedUsername";
		public const string INVENTORY_SCAN_CONFIGURATION_PORT_RANGE = @"PortRange";
		/// <summary>
		/// These two names repeat SCAN_CONFIGURATION because they join the group prefix to a
		/// SCAN_CONFIGURATION_CREDENTIAL_ part and then to the field. The values stay short:
		/// "ScanConfigurationCredentialID" and "ScanConfigurationID". The second is also
		/// INVENTORY_SCAN_SCAN_CONFIGURATION_ID's value.
		/// </summary>
		public const string INVENTORY_SCAN_CONFIGURATION_SCAN_CONFIGURATION_CREDENTIAL_SCAN_CONFIGURATION_CREDENTIAL_ID = @"ScanConfigurationCredentialID";
		public const string INVENTORY_SCAN_CONFIGURATION_SCAN_CONFIGURATION_CREDENTIAL_SCAN_CONFIGURATION_ID = @"ScanConfigurationID";
		public const string INVENTORY_SCAN_CONFIGURATION_SCAN_TYPE = @"ScanType";
		public const string INVENTORY_SCAN_CONFIGURATION_START_DATE_TIME = @"StartDateTime";
		/// <summary>
		/// SCAN_DEVICE's pair ("DeviceID" and "ScanID") comes before the scan's own entries. The
		/// scan's key is "ID", while the hardware groups use "ScanID" for the same identifier word.
		/// "StartDateTime" and "StopDateTime" pair with "State".
		/// </summary>
		public const string INVENTORY_SCAN_DEVICE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_SCAN_DEVICE_SCAN_ID = @"ScanID";
		public const string INVENTORY_SCAN_ID = @"ID";
		public const string INVENTORY_SCAN_SCAN_CONFIGURATION_ID = @"ScanConfigurationID";
		public const string INVENTORY_SCAN_START_DATE_TIME = @"StartDateTime";
		public const string INVENTORY_SCAN_STATE = @"State";
		public const string INVENTORY_SCAN_STOP_DATE_TIME = @"StopDateTime";
		/// <summary>
		/// The service group has 28 constants. "InstallDate" here lacks the "Time" that the other
		/// INVENTORY_ install keys carry, so "InstallDateTime" does not match it. "AcceptPause" and
		/// "AcceptStop", and "ExitCode" and "ServiceSpecificExitCode", are separate key pairs.
		/// </summary>
		public const string INVENTORY_SERVICE_ACCEPT_PAUSE = @"AcceptPause";
		public const string INVENTORY_SERVICE_ACCEPT_STOP = @"AcceptStop";
		public const string INVENTORY_SERVICE_CAPTION = @"Caption";
		public const string INVENTORY_SERVICE_CHECK_POINT = @"CheckPoint";
		public const string INVENTORY_SERVICE_CREATION_CLASS_NAME = @"CreationClassName";
		public const string INVENTORY_SERVICE_DESCRIPTION = @"Description";
		public const string INVENTORY_SERVICE_DESKTOP_INTERACT = @"DesktopInteract";
		public const string INVENTORY_SERVICE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_SERVICE_DISPLAY_NAME = @"DisplayName";
		public const string INVENTORY_SERVICE_ERROR_CONTROL = @"ErrorControl";
		public const string INVENTORY_SERVICE_EXIT_CODE = @"ExitCode";
		public const string INVENTORY_SERVICE_ID = @"ID";
		public const string INVENTORY_SERVICE_INSTALL_DATE = @"InstallDate";
		public const string INVENTORY_SERVICE_NAME = @"Name";
		public const string INVENTORY_SERVICE_PATH_NAME = @"PathName";
		/// <summary>
		/// "ProcessId" ends in a lower-case d, unlike the "ID" ending used by most ID-style values
		/// in this class. A case-sensitive search for "ProcessID" would not find it.
		/// </summary>
		public const string INVENTORY_SERVICE_PROCESS_ID = @"ProcessId";
		public const string INVENTORY_SERVICE_SCAN_ID = @"ScanID";
		public const string INVENTORY_SERVICE_SERVICE_SPECIFIC_EXIT_CODE = @"ServiceSpecificExitCode";
		public const string INVENTORY_SERVICE_SERVICE_TYPE = @"ServiceType";
		public const string INVENTORY_SERVICE_START_MODE = @"StartMode";
		public const string INVENTORY_SERVICE_START_NAME = @"StartName";
		public const string INVENTORY_SERVICE_STARTED = @"Started";
		public const string INVENTORY_SERVICE_STATE = @"State";
		public const string INVENTORY_SERVICE_STATUS = @"Status";
		public const string INVENTORY_SERVICE_SYSTEM_CREATION_CLASS_NAME = @"SystemCreationClassName";
		public const string INVENTORY_SERVICE_SYSTEM_NAME = @"SystemName";
		/// <summary>
		/// "TagId" here differs from INVENTORY_DEVICE_TAG_TAG_ID's "TagID" only in the case of the
		/// last letter. Under ordinal comparison, "TagId" == "TagID" is false, so the two groups
		/// cannot share one key string for this field.
		/// </summary>
		public const string INVENTORY_SERVICE_TAG_ID = @"TagId";
		public const string INVENTORY_SERVICE_WAIT_HINT = @"WaitHint";
		/// <summary>
		/// "AllowMaximum" and "MaximumAllowed" are distinct keys made of the same two words in
		/// opposite order. "Path" is shared with BACKUP_JOB_PATH, and "Type" is shared with
		/// INVENTORY_LOG_TYPE.
		/// </summary>
		public const string INVENTORY_SHARE_ALLOW_MAXIMUM = @"AllowMaximum";
		public const string INVENTORY_SHARE_CAPTION = @"Caption";
		public const string INVENTORY_SHARE_DESCRIPTION = @"Description";
		public const string INVENTORY_SHARE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_SHARE_ID = @"ID";
		public const string INVENTORY_SHARE_MAXIMUM_ALLOWED = @"MaximumAllowed";
		public const string INVENTORY_SHARE_NAME = @"Name";
		public const string INVENTORY_SHARE_PATH = @"Path";
		public const string INVENTORY_SHARE_SCAN_ID = @"ScanID";
		public const string INVENTORY_SHARE_STATUS = @"Status";
		public const string INVENTORY_SHARE_TYPE = @"Type";
		/// <summary>
		/// SIMPLE_DEVICE holds only "DeviceID", "ID", "Name" and "ScanID", the smallest set among
		/// the groups that carry the shared trio.
		/// </summary>
		public const string INVENTORY_SIMPLE_DEVICE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_SIMPLE_DEVICE_ID = @"ID";
		public const string INVENTORY_SIMPLE_DEVICE_NAME = @"Name";
		public const string INVENTORY_SIMPLE_DEVICE_SCAN_ID = @"ScanID";
		/// <summary>
		/// Acronym names again hide the value's casing: SKUNUMBER holds "SKUNumber" and
		/// URLINFO_ABOUT holds "URLInfoAbout". "HelpLink" and "HelpTelephone" form a pair, and
		/// "Language" differs from the printer's "CurrentLanguage" and "DefaultLanguage".
		/// </summary>
		public const string INVENTORY_SOFTWARE_ASSIGNMENT_TYPE = @"AssignmentType";
		public const string INVENTORY_SOFTWARE_CAPTION = @"Caption";
		public const string INVENTORY_SOFTWARE_DESCRIPTION = @"Description";
		public const string INVENTORY_SOFTWARE_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_SOFTWARE_HELP_LINK = @"HelpLink";
		public const string INVENTORY_SOFTWARE_HELP_TELEPHONE = @"HelpTelephone";
		public const string INVENTORY_SOFTWARE_ID = @"ID";
		public const string INVENTORY_SOFTWARE_IDENTIFYING_NUMBER = @"IdentifyingNumber";
		public const string INVENTORY_SOFTWARE_INSTALL_DATE_TIME = @"InstallDateTime";
		/// <summary>
		/// INSTALL_DATE2 puts the digit straight after DATE with no underscore, and holds
		/// "InstallDate2". It is a separate key from INSTALL_DATE_TIME's "InstallDateTime" in the
		/// same group.
		/// </summary>
		public const string INVENTORY_SOFTWARE_INSTALL_DATE2 = @"InstallDate2";
		public const string INVENTORY_SOFTWARE_INSTALL_LOCATION = @"InstallLocation";
		public const string INVENTORY_SOFTWARE_INSTALL_SOURCE = @"InstallSource";
		public const string INVENTORY_SOFTWARE_INSTALL_STATE = @"InstallState";
		public const string INVENTORY_SOFTWARE_LANGUAGE = @"Language";
		public const string INVENTORY_SOFTWARE_LOCAL_PACKAGE = @"LocalPackage";
		public const string INVENTORY_SOFTWARE_NAME = @"Name";
		public const string INVENTORY_SOFTWARE_PACKAGE_CACHE = @"PackageCache";
		public const string INVENTORY_SOFTWARE_PACKAGE_CODE = @"PackageCode";
		public const string INVENTORY_SOFTWARE_PACKAGE_NAME = @"PackageName";
		public const string INVENTORY_SOFTWARE_PRODUCT_IDENTIFIER = @"ProductIdentifier";
		public const string INVENTORY_SOFTWARE_REG_COMPANY = @"RegCompany";
		public const string INVENTORY_SOFTWARE_REG_OWNER = @"RegOwner";
		public const string INVENTORY_SOFTWARE_SCAN_ID = @"ScanID";
		public const string INVENTORY_SOFTWARE_SIZE = @"Size";
		public const string INVENTORY_SOFTWARE_SKUNUMBER = @"SKUNumber";
		public const string INVENTORY_SOFTWARE_TRANSFORMS = @"Transforms";
		public const string INVENTORY_SOFTWARE_URLINFO_ABOUT = @"URLInfoAbout";
		public const string INVENTORY_SOFTWARE_VENDOR = @"Vendor";
		public const string INVENTORY_SOFTWARE_VERSION = @"Version";
		public const string INVENTORY_SOFTWARE_WORD_COUNT = @"WordCount";
		/// <summary>
		/// DMABUFFER_SIZE holds "DMABufferSize"; the acronym stays upper case in the value. The
		/// rest of the sound-adapter group is the shared trio plus "Manufacturer" and "Name".
		/// </summary>
		public const string INVENTORY_SOUND_ADAPTER_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_SOUND_ADAPTER_DMABUFFER_SIZE = @"DMABufferSize";
		public const string INVENTORY_SOUND_ADAPTER_ID = @"ID";
		public const string INVENTORY_SOUND_ADAPTER_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_SOUND_ADAPTER_NAME = @"Name";
		public const string INVENTORY_SOUND_ADAPTER_SCAN_ID = @"ScanID";
		/// <summary>
		/// The tag group uses "CreatedDateTime" and "ModifiedDateTime", while the scan
		/// configuration group uses "CreatedDate" and "ModifiedDate" for parallel fields. Its user
		/// keys are "CreatedUsername" and "ModifiedUsername" with a lower-case n, but
		/// "CreatedLoggedUsername" also keeps a lower-case n, so a case-sensitive lookup must use
		/// these exact spellings.
		/// </summary>
		public const string INVENTORY_TAG_CLIENT_ID = @"ClientID";
		public const string INVENTORY_TAG_CREATED_DATE_TIME = @"CreatedDateTime";
		public const string INVENTORY_TAG_CREATED_LOGGED_USERNAME = @"CreatedLoggedUsername";
		public const string INVENTORY_TAG_CREATED_USERNAME = @"CreatedUsername";
		public const string INVENTORY_TAG_ID = @"ID";
		public const string INVENTORY_TAG_MODIFIED_DATE_TIME = @"ModifiedDateTime";
		public const string INVENTORY_TAG_MODIFIED_LOGGED_USERNAME = @"ModifiedLoggedUsername";
		public const string INVENTORY_TAG_MODIFIED_USERNAME = @"ModifiedUsername";
		public const string INVENTORY_TAG_NAME = @"Name";
		/// <summary>
		/// ADAPTER_ADAPTER_COMPATIBILITY repeats the word because the field itself begins with it,
		/// and the value is "AdapterCompatibility". "AdapterRam" uses mixed case while
		/// "AdapterDACType" keeps its acronym upper case.
		/// </summary>
		public const string INVENTORY_VIDEO_ADAPTER_ADAPTER_COMPATIBILITY = @"AdapterCompatibility";
		public const string INVENTORY_VIDEO_ADAPTER_ADAPTER_DACTYPE = @"AdapterDACType";
		public const string INVENTORY_VIDEO_ADAPTER_ADAPTER_RAM = @"AdapterRam";
		public const string INVENTORY_VIDEO_ADAPTER_AVAILABILITY = @"Availability";
		public const string INVENTORY_VIDEO_ADAPTER_DEVICE_ID = @"DeviceID";
		public const string INVENTORY_VIDEO_ADAPTER_DRIVER_VERSION = @"DriverVersion";
		public const string INVENTORY_VIDEO_ADAPTER_ID = @"ID";
		public const string INVENTORY_VIDEO_ADAPTER_MANUFACTURER = @"Manufacturer";
		public const string INVENTORY_VIDEO_ADAPTER_NAME = @"Name";
		public const string INVENTORY_VIDEO_ADAPTER_REFRESH_RATE = @"RefreshRate";
		public const string INVENTORY_VIDEO_ADAPTER_SCAN_ID = @"ScanID";
		public const string INVENTORY_VIDEO_ADAPTER_SCREEN_INFO = @"ScreenInfo";
		public const string INVENTORY_VIDEO_ADAPTER_STATUS = @"Status";
		public const string INVENTORY_VIDEO_ADAPTER_VIDEO_ARCHITECTURE = @"VideoArchitecture";
		public const string INVENTORY_VIDEO_ADAPTER_VIDEO_MEMORY_TYPE = @"VideoMemoryType";
		/// <summary>
		/// The installed-driver group links to its adapter by "InventoryVideoAdapterID", which
		/// keeps the words of the INVENTORY_VIDEO_ADAPTER prefix in the value. It carries "ID" and
		/// "ScanID" but no "DeviceID". The doubled name INSTALLED_DRIVER_INSTALLED_DRIVER holds
		/// "InstalledDriver".
		/// </summary>
		public const string INVENTORY_VIDEO_INSTALLED_DRIVER_ID = @"ID";
		public const string INVENTORY_VIDEO_INSTALLED_DRIVER_INSTALLED_DRIVER = @"InstalledDriver";
		public const string INVENTORY_VIDEO_INSTALLED_DRIVER_INVENTORY_VIDEO_ADAPTER_ID = @"InventoryVideoAdapterID";
		public const string INVENTORY_VIDEO_INSTALLED_DRIVER_SCAN_ID = @"ScanID";
		/// <summary>
		/// This USER_GROUP_INFO block holds "Add", "Delete", "Edit" and "View". A later
		/// USER_GROUP_INFO block holds "CanAdd", "CanDelete" and "CanEdit". USER_GROUP_INFO_ADD and
		/// USER_GROUP_INFO_CAN_ADD therefore hold different strings, and "View" has no "CanView"
		/// counterpart anywhere in the class.
		/// </summary>
		public const string USER_GROUP_INFO_ADD = @"Add";
		public const string USER_GROUP_INFO_DELETE = @"Delete";
		public const string USER_GROUP_INFO_EDIT = @"Edit";
		public const string USER_GROUP_INFO_VIEW = @"View";
		/// <summary>
		/// The name CALC_IS_MEMBER has a CALC segment that is not in the value "IsMember", so the
		/// name-to-value pattern breaks here. Many USER_INFO values, such as "CanAddCredentials",
		/// "CustomSecurity" and "IsLockedOut", are also held by USER_SECURITY constants with the
		/// same spelling.
		/// </summary>
		public const string USER_INFO_CALC_IS_MEMBER = @"IsMember";
		public const string USER_INFO_CAN_ADD = @"CanAdd";
		public const string USER_INFO_CAN_ADD_CREDENTIALS = @"CanAddCredentials";
		public const string USER_INFO_CAN_ADD_DATA_ENTRY = @"CanAddDataEntry";
		public const string USER_INFO_CAN_DELETE = @"CanDelete";
		public const string USER_INFO_CAN_DELETE_CREDENTIALS = @"CanDeleteCredentials";
		public const string USER_INFO_CAN_DELETE_DATA_ENTRY = @"CanDeleteDataEntry";
		public const string USER_INFO_CAN_EDIT = @"CanEdit";
		public const string USER_INFO_CAN_EDIT_CREDENTIALS = @"CanEditCredentials";
		public const string USER_INFO_CAN_EDIT_DATA_ENTRY = @"CanEditDataEntry";
		public const string USER_INFO_CONNECTION_OVERRIDES = @"ConnectionOverrides";
		public const string USER_INFO_CREATION_DATE = @"CreationDate";
		public const string USER_INFO_CUSTOM_SECURITY = @"CustomSecurity";
		public const string USER_INFO_DATA_SOURCE_ID = @"DataSourceID";
		public const string USER_INFO_EMAIL = @"Email";
		/// <summary>
		/// "FailedPasswordAttemptCount" and "FailedPasswordAttemptWindowStart" are two keys.
		/// USER_SECURITY holds the same two strings.
		/// </summary>
		public const string USER_INFO_FAILED_PASSWORD_ATTEMPT_COUNT = @"FailedPasswordAttemptCount";
		public const string USER_INFO_FAILED_PASSWORD_ATTEMPT_WINDOW_START = @"FailedPasswordAttemptWindowStart";
		public const string USER_INFO_FULL_NAME = @"FullName";
		public const string USER_INFO_ID = @"ID";
		public const string USER_INFO_IS_ADMINISTRATOR = @"IsAdministrator";
		public const string USER_INFO_IS_ENABLED = @"IsEnabled";
		public const string USER_INFO_IS_LOCKED_OUT = @"IsLockedOut";
		public const string USER_INFO_IS_OWNER = @"IsOwner";
		public const string USER_INFO_IS_TEMPLATE = @"IsTemplate";
		public const string USER_INFO_LAST_LOCKOUT_DATE = @"LastLockoutDate";
		public const string USER_INFO_LAST_LOGIN_DATE = @"LastLoginDate";
		public const string USER_INFO_LAST_PASSWORD_CHANGED_DATE = @"LastPasswordChangedDate";
		public const string USER_INFO_NAME = @"Name";
		/// <summary>
		/// "Password" and "PasswordSalt" are key names only. USER_ACCOUNT holds both strings and
		/// also "PasswordFormat", which has no USER_INFO counterpart.
		/// </summary>
		public const string USER_INFO_PASSWORD = @"Password";
		public const string USER_INFO_PASSWORD_SALT = @"PasswordSalt";
		public const string USER_INFO_PERSONAL_CONNECTION_CACHE_ID = @"PersonalConnectionCacheID";
		public const string USER_INFO_PERSONAL_CONNECTIONS = @"PersonalConnections";
		public const string USER_INFO_USER_TYPE = @"UserType";


        /// <summary>
        /// From here on, each declaration is split across two lines with the value on the second
        /// line; the compiled constant is unchanged. APP_SETTINGS uses "CreatedByUserName" and
        /// "ModifiedUserName" with a capital N, unlike CONNECTION_HISTORY's "ModifiedUsername".
        /// "Encrypt", "Name" and "Value" complete the set.
        /// </summary>
        public const string APP_SETTINGS_CREATED_BY_LOGGED_USER_NAME =
             @"CreatedByLoggedUserName";
        public const string APP_SETTINGS_CREATED_BY_USER_NAME =
             @"CreatedByUserName";
        public const string APP_SETTINGS_CREATION_DATE =
             @"CreationDate";
        public const string APP_SETTINGS_ENCRYPT =
             @"Encrypt";
        public const string APP_SETTINGS_MODIFIED_DATE =
             @"ModifiedDate";
        public const string APP_SETTINGS_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string APP_SETTINGS_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string APP_SETTINGS_NAME =
             @"Name";
        public const string APP_SETTINGS_VALUE =
             @"Value";
        public const string ATTACHMENT_ATTACHMENT_DATA =
             @"AttachmentData";
        public const string ATTACHMENT_CONNECTION_ID =
             @"ConnectionID";
        public const string ATTACHMENT_CREATION_DATE =
             @"CreationDate";
        public const string ATTACHMENT_CREATION_DATE_TIME =
             @"CreationDateTime";
        public const string ATTACHMENT_DATA =
             @"Data";
        public const string ATTACHMENT_DATA_SOURCE_ID =
             @"DataSourceID";
        public const string ATTACHMENT_DESCRIPTION =
             @"Description";
        public const string ATTACHMENT_ENCRYPTION_KEY =
             @"EncryptionKey";
        public const string ATTACHMENT_FILE_SIZE =
             @"FileSize";
        public const string ATTACHMENT_FLAGS =
             @"Flags";
        public const string ATTACHMENT_GROUP_NAME =
             @"GroupName";
        public const string ATTACHMENT_HISTORY_ID =
             @"HistoryID";
        public const string ATTACHMENT_ID =
             @"ID";
        public const string ATTACHMENT_IS_PRIVATE =
             @"IsPrivate";
        public const string ATTACHMENT_PRIVATE_SUB_TYPE =
             @"PrivateSubType";
        public const string ATTACHMENT_SECURITY_GROUP =
             @"SecurityGroup";
        public const string ATTACHMENT_TODO_ID =
             @"TodoID";
        public const string ATTACHMENT_USERNAME =
             @"Username";
        /// <summary>
        /// The backup job uses paired keys for two targets: "IsEnabled" with "IsEnabledDatabase",
        /// and "Path" with "PathDatabase". "SuccessNotification" and "FailureNotification" form
        /// another pair. SQLBACKUP_TIMEOUT holds "SQLBackupTimeout". The user keys mix
        /// "CreationUsername" (lower-case n) with "CreationLoggedUserName" (upper-case N).
        /// </summary>
        public const string BACKUP_JOB_COPY_ONLY =
             @"CopyOnly";
        public const string BACKUP_JOB_CREATION_DATE =
             @"CreationDate";
        public const string BACKUP_JOB_CREATION_LOGGED_USER_NAME =
             @"CreationLoggedUserName";
        public const string BACKUP_JOB_CREATION_USERNAME =
             @"CreationUsername";
        public const string BACKUP_JOB_FAILURE_NOTIFICATION =
             @"FailureNotification";
        public const string BACKUP_JOB_HISTORY_LENGTH =
             @"HistoryLength";
        public const string BACKUP_JOB_ID =
             @"ID";
        public const string BACKUP_JOB_INTERVAL =
             @"Interval";
        public const string BACKUP_JOB_IS_ENABLED =
             @"IsEnabled";
        public const string BACKUP_JOB_IS_ENABLED_DATABASE =
             @"IsEnabledDatabase";
        public const string BACKUP_JOB_MODIFIED_DATE =
             @"ModifiedDate";
        public const string BACKUP_JOB_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string BACKUP_JOB_MODIFIED_USERNAME =
             @"ModifiedUsername";
        public const string BACKUP_JOB_PATH =
             @"Path";
        public const string BACKUP_JOB_PATH_DATABASE =
             @"PathDatabase";
        public const string BACKUP_JOB_SQLBACKUP_TIMEOUT =
             @"SQLBackupTimeout";
        public const string BACKUP_JOB_START_DATE_TIME =
             @"StartDateTime";
        public const string BACKUP_JOB_SUCCESS_NOTIFICATION =
             @"SuccessNotification";
        public const string BACKUP_JOB_TRUNCATE_LOG =
             @"TruncateLog";
        /// <summary>
        /// BACKUP_LOG_BACKUP_JOB_ID holds "BackupJobID", whereas BACKUP_JOB_ID holds "ID"; the
        /// log's link key is not the job's own key string. The log uses "StartDate" and "EndDate",
        /// while the job uses "StartDateTime". "Archived" differs from LOG_MESSAGE's "IsArchived".
        /// </summary>
        public const string BACKUP_LOG_ARCHIVED =
             @"Archived";
        public const string BACKUP_LOG_BACKUP_JOB_ID =
             @"BackupJobID";
        public const string BACKUP_LOG_DATABASE_FILE_NAME =
             @"DatabaseFileName";
        public const string BACKUP_LOG_END_DATE =
             @"EndDate";
        public const string BACKUP_LOG_FILE_NAME =
             @"FileName";
        public const string BACKUP_LOG_ID =
             @"ID";
        public const string BACKUP_LOG_NOTES =
             @"Notes";
        public const string BACKUP_LOG_START_DATE =
             @"StartDate";
        public const string BACKUP_LOG_SUCCESS =
             @"Success";
        /// <summary>
        /// CONNECTION_GROUP has three keys: "ConnectionID", "GroupName" and "ID". "GroupName" also
        /// appears in the attachment, connection, connection history and connection log groups.
        /// </summary>
        public const string CONNECTION_GROUP_CONNECTION_ID =
             @"ConnectionID";
        public const string CONNECTION_GROUP_GROUP_NAME =
             @"GroupName";
        public const string CONNECTION_GROUP_ID =
             @"ID";
        public const string CONNECTION_HISTORY_CONNECTION_ID =
             @"ConnectionID";
        public const string CONNECTION_HISTORY_CONNECTION_MASTER_SUB_TYPE =
             @"ConnectionMasterSubType";
        public const string CONNECTION_HISTORY_CONNECTION_SUB_TYPE =
             @"ConnectionSubType";
        public const string CONNECTION_HISTORY_CONNECTION_TYPE =
             @"ConnectionType";
        public const string CONNECTION_HISTORY_CREATION_DATE =
             @"CreationDate";
        public const string CONNECTION_HISTORY_DATA =
             @"Data";
        public const string CONNECTION_HISTORY_DATA_SOURCE_ID =
             @"DataSourceID";
        public const string CONNECTION_HISTORY_DESCRIPTION =
             @"Description";
        public const string CONNECTION_HISTORY_EVENT_PROCESSED =
             @"EventProcessed";
        public const string CONNECTION_HISTORY_EXPIRATION =
             @"Expiration";
        /// <summary>
        /// "GroupName" and "Groups" are two distinct keys in both this group and CONNECTIONS. A
        /// lookup for one never returns the other.
        /// </summary>
        public const string CONNECTION_HISTORY_GROUP_NAME =
             @"GroupName";
        public const string CONNECTION_HISTORY_GROUPS =
             @"Groups";
        public const string CONNECTION_HISTORY_HISTORY_TYPE =
             @"HistoryType";
        public const string CONNECTION_HISTORY_ID =
             @"ID";
        public const string CONNECTION_HISTORY_IMAGE =
             @"Image";
        public const string CONNECTION_HISTORY_IS_SUB_CONNECTION =
             @"IsSubConnection";
        public const string CONNECTION_HISTORY_IS_TEMPLATE =
             @"IsTemplate";
        public const string CONNECTION_HISTORY_KEYWORDS =
             @"Keywords";
        public const string CONNECTION_HISTORY_META_DATA =
             @"MetaData";
        public const string CONNECTION_HISTORY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string CONNECTION_HISTORY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string CONNECTION_HISTORY_MODIFIED_USERNAME =
             @"ModifiedUsername";
        public const string CONNECTION_HISTORY_NAME =
             @"Name";
        public const string CONNECTION_HISTORY_ORIGINAL_REPOSITORY_ID =
             @"OriginalRepositoryID";
        public const string CONNECTION_HISTORY_PERMISSION_CACHE_ID =
             @"PermissionCacheID";
        public const string CONNECTION_HISTORY_REPOSITORY_ID =
             @"RepositoryID";
        public const string CONNECTION_HISTORY_SECURITY_GROUP =
             @"SecurityGroup";
        public const string CONNECTION_HISTORY_SORT_PRIORITY =
             @"SortPriority";
        public const string CONNECTION_HISTORY_STATUS =
             @"Status";
        public const string CONNECTION_HISTORY_STATUS_MESSAGE =
             @"StatusMessage";
        public const string CONNECTION_HISTORY_URL_LINK =
             @"UrlLink";
        public const string CONNECTION_HISTORY_VERSION =
             @"Version";
        /// <summary>
        /// With the earlier REPOSITORY_NAME entry, CONNECTION_LOG has 51 constants. It holds three
        /// user-related keys, "ConnectionUsername", "Username" and "LoggedUserName", each a
        /// separate string. "ActiveTime" and "ActivityDuration" are separate keys, as are "Prompt"
        /// and "ClosePrompt", and "Details" and "DetailsID".
        /// </summary>
        public const string CONNECTION_LOG_ACTIVE_TIME =
             @"ActiveTime";
        public const string CONNECTION_LOG_ACTIVITY_DURATION =
             @"ActivityDuration";
        public const string CONNECTION_LOG_APPLICATION =
             @"Application";
        public const string CONNECTION_LOG_CLOSE_MODE =
             @"CloseMode";
        public const string CONNECTION_LOG_CLOSE_PROMPT =
             @"ClosePrompt";
        public const string CONNECTION_LOG_COMMENT =
             @"Comment";
        public const string CONNECTION_LOG_CONNECTION_ID =
             @"ConnectionID";
        public const string CONNECTION_LOG_CONNECTION_NAME =
             @"ConnectionName";
        public const string CONNECTION_LOG_CONNECTION_TYPE_NAME =
             @"ConnectionTypeName";
        public const string CONNECTION_LOG_CONNECTION_USERNAME =
             @"ConnectionUsername";
        public const string CONNECTION_LOG_COST =
             @"Cost";
        public const string CONNECTION_LOG_CREATION_DATE =
             @"CreationDate";
        public const string CONNECTION_LOG_CREDENTIAL_CONNECTION_ID =
             @"CredentialConnectionID";
        public const string CONNECTION_LOG_CUSTOM_FIELD1 =
             @"CustomField1";
        public const string CONNECTION_LOG_CUSTOM_FIELD2 =
             @"CustomField2";
        public const string CONNECTION_LOG_CUSTOM_FIELD3 =
             @"CustomField3";
        public const string CONNECTION_LOG_DATA =
             @"Data";
        public const string CONNECTION_LOG_DATA_SOURCE_ID =
             @"DataSourceID";
        public const string CONNECTION_LOG_DETAILS =
             @"Details";
        public const string CONNECTION_LOG_DETAILS_ID =
             @"DetailsID";
        /// <summary>
        /// The UTC keys here append "UTC" in upper case: "EndDateTimeUTC" and "StartDateTimeUTC".
        /// REPORT's keys use "Utc" instead ("CreatedUtc"), so an ordinal match on the suffix "UTC"
        /// misses them.
        /// </summary>
        public const string CONNECTION_LOG_END_DATE_TIME =
             @"EndDateTime";
        public const string CONNECTION_LOG_END_DATE_TIME_UTC =
             @"EndDateTimeUTC";
        public const string CONNECTION_LOG_GROUP_NAME =
             @"GroupName";
        public const string CONNECTION_LOG_HAS_RECORDING =
             @"HasRecording";
        public const string CONNECTION_LOG_HOST_NAME =
             @"HostName";
        public const string CONNECTION_LOG_ID =
             @"ID";
        public const string CONNECTION_LOG_IS_EMBEDDED =
             @"IsEmbedded";
        public const string CONNECTION_LOG_IS_PRIVATE =
             @"IsPrivate";
        public const string CONNECTION_LOG_LOGGED_USER_NAME =
             @"LoggedUserName";
        public const string CONNECTION_LOG_MACHINE_NAME =
             @"MachineName";
        public const string CONNECTION_LOG_MANUAL_CLOSED_BY =
             @"ManualClosedBy";
        /// <summary>
        /// "ManualEndDateTime" and "ManualClosedBy" are separate from "EndDateTime"; the group
        /// keeps both the regular and the manual end keys.
        /// </summary>
        public const string CONNECTION_LOG_MANUAL_END_DATE_TIME =
             @"ManualEndDateTime";
        public const string CONNECTION_LOG_MESSAGE =
             @"Message";
        public const string CONNECTION_LOG_MESSAGE_TYPE =
             @"MessageType";
        public const string CONNECTION_LOG_OPEN_MODE =
             @"OpenMode";
        public const string CONNECTION_LOG_ORIGINAL_REPOSITORY_ID =
             @"OriginalRepositoryID";
        public const string CONNECTION_LOG_PAM_CREDENTIAL_ID =
             @"PamCredentialID";
        public const string CONNECTION_LOG_PRIVATE_USER_ID =
             @"PrivateUserID";
        public const string CONNECTION_LOG_PROMPT =
             @"Prompt";
        public const string CONNECTION_LOG_RECORDING_ID =
             @"RecordingID";
        public const string CONNECTION_LOG_REPOSITORY_ID =
             @"RepositoryID";
        public const string CONNECTION_LOG_SECURITY_GROUP =
             @"SecurityGroup";
        public const string CONNECTION_LOG_START_DATE_TIME =
             @"StartDateTime";
        public const string CONNECTION_LOG_START_DATE_TIME_UTC =
             @"StartDateTimeUTC";
        public const string CONNECTION_LOG_STATUS =
             @"Status";
        public const string CONNECTION_LOG_SUPPORT_CLOSE =
             @"SupportClose";
        public const string CONNECTION_LOG_TICKET_NUMBER =
             @"TicketNumber";
        public const string CONNECTION_LOG_USER_INFO_ID =
             @"UserInfoID";
        public const string CONNECTION_LOG_USERNAME =
             @"Username";
        public const string CONNECTION_LOG_VERSION =
             @"Version";
        /// <summary>
        /// CONNECTIONS holds the seven count and flag keys that CONNECTION_HISTORY lacks, starting
        /// with "AttachmentCount" and "AttachmentPrivateCount". It has no "ConnectionID" or
        /// "HistoryType". Its "ModifiedUsername" uses a lower-case n while "ModifiedLoggedUserName"
        /// uses an upper-case N.
        /// </summary>
        public const string CONNECTIONS_ATTACHMENT_COUNT =
             @"AttachmentCount";
        public const string CONNECTIONS_ATTACHMENT_PRIVATE_COUNT =
             @"AttachmentPrivateCount";
        public const string CONNECTIONS_CONNECTION_MASTER_SUB_TYPE =
             @"ConnectionMasterSubType";
        public const string CONNECTIONS_CONNECTION_SUB_TYPE =
             @"ConnectionSubType";
        public const string CONNECTIONS_CONNECTION_TYPE =
             @"ConnectionType";
        public const string CONNECTIONS_CREATION_DATE =
             @"CreationDate";
        public const string CONNECTIONS_DATA =
             @"Data";
        public const string CONNECTIONS_DATA_SOURCE_ID =
             @"DataSourceID";
        public const string CONNECTIONS_DESCRIPTION =
             @"Description";
        public const string CONNECTIONS_EXPIRATION =
             @"Expiration";
        public const string CONNECTIONS_GROUP_NAME =
             @"GroupName";
        public const string CONNECTIONS_GROUPS =
             @"Groups";
        public const string CONNECTIONS_HANDBOOK_COUNT =
             @"HandbookCount";
        public const string CONNECTIONS_ID =
             @"ID";
        public const string CONNECTIONS_IMAGE =
             @"Image";
        public const string CONNECTIONS_INVENTORY_REPORT_COUNT =
             @"InventoryReportCount";
        public const string CONNECTIONS_IS_SUB_CONNECTION =
             @"IsSubConnection";
        public const string CONNECTIONS_IS_TEMPLATE =
             @"IsTemplate";
        public const string CONNECTIONS_KEYWORDS =
             @"Keywords";
        public const string CONNECTIONS_META_DATA =
             @"MetaData";
        public const string CONNECTIONS_MODIFIED_DATE =
             @"ModifiedDate";
        public const string CONNECTIONS_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string CONNECTIONS_MODIFIED_USERNAME =
             @"ModifiedUsername";
        public const string CONNECTIONS_NAME =
             @"Name";
        public const string CONNECTIONS_PERMISSION_CACHE_ID =
             @"PermissionCacheID";
        public const string CONNECTIONS_RECORDING_COUNT =
             @"RecordingCount";
        public const string CONNECTIONS_REPOSITORY_ID =
             @"RepositoryID";
        public const string CONNECTIONS_SECURITY_GROUP =
             @"SecurityGroup";
        public const string CONNECTIONS_SORT_PRIORITY =
             @"SortPriority";
        public const string CONNECTIONS_STATUS =
             @"Status";
        public const string CONNECTIONS_STATUS_MESSAGE =
             @"StatusMessage";
        public const string CONNECTIONS_TODO_OPEN_COUNT =
             @"TodoOpenCount";
        public const string CONNECTIONS_UNSAFE_PASSWORD =
             @"UnsafePassword";
        public const string CONNECTIONS_URL_LINK =
             @"UrlLink";
        public const string CONNECTIONS_VERSION =
             @"Version";
        /// <summary>
        /// CREDENTIAL has a single constant holding "ID"; it is the only member under that prefix.
        /// </summary>
        public const string CREDENTIAL_ID =
             @"ID";
        /// <summary>
        /// DATA_SOURCE_DATA_SOURCE_SETTING_MODIFIED_* repeats the prefix because the field itself
        /// starts with "DataSource", giving values such as
        /// "DataSourceSettingModifiedLoggedUserName". "DataVersion" and "DatabaseVersion" are
        /// distinct keys that differ by four letters, and "ConnectionCacheID" and
        /// "IntelligentCacheID" are separate cache keys.
        /// </summary>
        public const string DATA_SOURCE_BAD_PASSWORDS =
             @"BadPasswords";
        public const string DATA_SOURCE_CONNECTION_CACHE_ID =
             @"ConnectionCacheID";
        public const string DATA_SOURCE_LICENSES =
             @"Licenses";
        public const string DATA_SOURCE_DATA_SOURCE_SETTING_MODIFIED_LOGGED_USER_NAME =
             @"DataSourceSettingModifiedLoggedUserName";
        public const string DATA_SOURCE_DATA_SOURCE_SETTING_MODIFIED_USER_NAME =
             @"DataSourceSettingModifiedUserName";
        public const string DATA_SOURCE_DATA_VERSION =
             @"DataVersion";
        public const string DATA_SOURCE_DATABASE_VERSION =
             @"DatabaseVersion";
        public const string DATA_SOURCE_ID =
             @"ID";
        public const string DATA_SOURCE_INTELLIGENT_CACHE_ID =
             @"IntelligentCacheID";
        public const string DATA_SOURCE_SERVER_SETTINGS =
             @"ServerSettings";
        /// <summary>
        /// DATA_SOURCE_SETTING_HISTORY uses "ModifiedUserName" with a capital N, and its "Data" is
        /// the same string as many other groups' data keys.
        /// </summary>
        public const string DATA_SOURCE_SETTING_HISTORY_DATA =
             @"Data";
        public const string DATA_SOURCE_SETTING_HISTORY_EVENT_PROCESSED =
             @"EventProcessed";
        public const string DATA_SOURCE_SETTING_HISTORY_ID =
             @"ID";
        public const string DATA_SOURCE_SETTING_HISTORY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string DATA_SOURCE_SETTING_HISTORY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string DATA_SOURCE_SETTING_HISTORY_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        /// <summary>
        /// DATA_SOURCE_SETTINGS, holding "Settings", follows the SETTING_HISTORY entries although
        /// its name belongs to the DATA_SOURCE group. "Settings" is also USER_GROUP_INFO_SETTINGS's
        /// value.
        /// </summary>
        public const string DATA_SOURCE_SETTINGS =
             @"Settings";
        /// <summary>
        /// The GROUP_INFO_HISTORY entries sit between GROUP_INFO_DESCRIPTION and GROUP_INFO_ID, so
        /// the group's own ID and modified keys come after them. GROUP_INFO_DATA and
        /// GROUP_INFO_HISTORY_DATA both hold "Data".
        /// </summary>
        public const string GROUP_INFO_CREATED_BY_LOGGED_USER_NAME =
             @"CreatedByLoggedUserName";
        public const string GROUP_INFO_CREATED_BY_USER_NAME =
             @"CreatedByUserName";
        public const string GROUP_INFO_CREATION_DATE =
             @"CreationDate";
        public const string GROUP_INFO_DATA =
             @"Data";
        public const string GROUP_INFO_DATA_SOURCE_ID =
             @"DataSourceID";
        public const string GROUP_INFO_DESCRIPTION =
             @"Description";
        /// <summary>
        /// GROUP_INFO_HISTORY has seven keys that USER_INFO_HISTORY repeats exactly ("Data",
        /// "EventProcessed", "HistoryType", "ID", "ModifiedDate", "ModifiedLoggedUserName",
        /// "ModifiedUserName"), plus its link key "GroupInfoID" where the other group has
        /// "UserInfoID".
        /// </summary>
        public const string GROUP_INFO_HISTORY_DATA =
             @"Data";
        public const string GROUP_INFO_HISTORY_EVENT_PROCESSED =
             @"EventProcessed";
        public const string GROUP_INFO_HISTORY_GROUP_INFO_ID =
             @"GroupInfoID";
        public const string GROUP_INFO_HISTORY_HISTORY_TYPE =
             @"HistoryType";
        public const string GROUP_INFO_HISTORY_ID =
             @"ID";
        public const string GROUP_INFO_HISTORY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string GROUP_INFO_HISTORY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string GROUP_INFO_HISTORY_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string GROUP_INFO_ID =
             @"ID";
        public const string GROUP_INFO_MODIFIED_DATE =
             @"ModifiedDate";
        public const string GROUP_INFO_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string GROUP_INFO_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string GROUP_INFO_NAME =
             @"Name";
        /// <summary>
        /// LOG_MESSAGE holds both "UserID" and "UserName". "MessageType" is shared with
        /// CONNECTION_LOG_MESSAGE_TYPE, and "ServerName" with the printer group. "IsArchived" is
        /// not the same string as BACKUP_LOG's "Archived".
        /// </summary>
        public const string LOG_MESSAGE_CATEGORY =
             @"Category";
        public const string LOG_MESSAGE_CONTEXT_ID =
             @"ContextID";
        public const string LOG_MESSAGE_CREATION_DATE =
             @"CreationDate";
        public const string LOG_MESSAGE_ID =
             @"ID";
        public const string LOG_MESSAGE_IS_ARCHIVED =
             @"IsArchived";
        public const string LOG_MESSAGE_MESSAGE =
             @"Message";
        public const string LOG_MESSAGE_MESSAGE_TYPE =
             @"MessageType";
        public const string LOG_MESSAGE_REPOSITORY_ID =
             @"RepositoryID";
        public const string LOG_MESSAGE_SERVER_NAME =
             @"ServerName";
        public const string LOG_MESSAGE_TITLE =
             @"Title";
        public const string LOG_MESSAGE_USER_ID =
             @"UserID";
        public const string LOG_MESSAGE_USER_NAME =
             @"UserName";
        /// <summary>
        /// "IP" as a bare value exists only here; the other address keys are "IPAddress" and
        /// "IPAddressMac". "Platform" and "Source" are shared with LOGIN_HISTORY, and "FailType" is
        /// unique.
        /// </summary>
        public const string LOGIN_ATTEMPT_CREATION_DATE =
             @"CreationDate";
        public const string LOGIN_ATTEMPT_FAIL_TYPE =
             @"FailType";
        public const string LOGIN_ATTEMPT_ID =
             @"ID";
        public const string LOGIN_ATTEMPT_IP =
             @"IP";
        public const string LOGIN_ATTEMPT_PLATFORM =
             @"Platform";
        public const string LOGIN_ATTEMPT_SOURCE =
             @"Source";
        public const string LOGIN_ATTEMPT_USER_NAME =
             @"UserName";
        /// <summary>
        /// LOGIN_HISTORY has no "ID" constant. It keeps "LoginName" and "UserName" as two keys.
        /// "Token", "TokenExpirationDate" and "TokenInfo" are key names and carry no token content.
        /// </summary>
        public const string LOGIN_HISTORY_CREATION_DATE =
             @"CreationDate";
        public const string LOGIN_HISTORY_LAST_UPDATE_DATE =
             @"LastUpdateDate";
        public const string LOGIN_HISTORY_LOGIN_NAME =
             @"LoginName";
        public const string LOGIN_HISTORY_PLATFORM =
             @"Platform";
        public const string LOGIN_HISTORY_SOURCE =
             @"Source";
        public const string LOGIN_HISTORY_TOKEN =
             @"Token";
        public const string LOGIN_HISTORY_TOKEN_EXPIRATION_DATE =
             @"TokenExpirationDate";
        public const string LOGIN_HISTORY_TOKEN_INFO =
             @"TokenInfo";
        public const string LOGIN_HISTORY_USER_NAME =
             @"UserName";
        /// <summary>
        /// REPORT uses short audit keys, "CreatedBy" and "ModifiedBy", unlike the
        /// "CreatedByUserName" form of other groups. Its times are "CreatedUtc" and "ModifiedUtc".
        /// "Filter" is also SUBSCRIPTION_FILTER's value.
        /// </summary>
        public const string REPORT_CREATED_BY =
             @"CreatedBy";
        public const string REPORT_CREATED_UTC =
             @"CreatedUtc";
        public const string REPORT_FILTER =
             @"Filter";
        public const string REPORT_ID =
             @"ID";
        public const string REPORT_LAST_RUN =
             @"LastRun";
        public const string REPORT_MODIFIED_BY =
             @"ModifiedBy";
        public const string REPORT_MODIFIED_UTC =
             @"ModifiedUtc";
        public const string REPORT_NAME =
             @"Name";
        public const string REPORT_NEXT_RUN =
             @"NextRun";
        public const string REPORT_RECIPIENTS =
             @"Recipients";
        public const string REPORT_REPORT_TYPE =
             @"ReportType";
        public const string REPORT_SCHEDULING =
             @"Scheduling";
        /// <summary>
        /// The REPOSITORY_HISTORY entries sit between REPOSITORY_DESCRIPTION and REPOSITORY_ID. The
        /// history group repeats every REPOSITORY value except "CreationDate", and adds
        /// "EventProcessed", "HistoryType" and "RepositoryID".
        /// </summary>
        public const string REPOSITORY_CREATION_DATE =
             @"CreationDate";
        public const string REPOSITORY_DESCRIPTION =
             @"Description";
        public const string REPOSITORY_HISTORY_DESCRIPTION =
             @"Description";
        public const string REPOSITORY_HISTORY_EVENT_PROCESSED =
             @"EventProcessed";
        public const string REPOSITORY_HISTORY_HISTORY_TYPE =
             @"HistoryType";
        public const string REPOSITORY_HISTORY_ID =
             @"ID";
        public const string REPOSITORY_HISTORY_IMAGE_BYTES =
             @"ImageBytes";
        public const string REPOSITORY_HISTORY_IMAGE_NAME =
             @"ImageName";
        public const string REPOSITORY_HISTORY_IS_ALLOWED_OFFLINE =
             @"IsAllowedOffline";
        public const string REPOSITORY_HISTORY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string REPOSITORY_HISTORY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string REPOSITORY_HISTORY_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string REPOSITORY_HISTORY_NAME =
             @"Name";
        public const string REPOSITORY_HISTORY_REPOSITORY_ID =
             @"RepositoryID";
        public const string REPOSITORY_HISTORY_REPOSITORY_SETTINGS =
             @"RepositorySettings";
        public const string REPOSITORY_HISTORY_REPOSITORY_TYPE =
             @"RepositoryType";
        public const string REPOSITORY_ID =
             @"ID";
        public const string REPOSITORY_IMAGE_BYTES =
             @"ImageBytes";
        public const string REPOSITORY_IMAGE_NAME =
             @"ImageName";
        public const string REPOSITORY_IS_ALLOWED_OFFLINE =
             @"IsAllowedOffline";
        public const string REPOSITORY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string REPOSITORY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string REPOSITORY_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string REPOSITORY_NAME =
             @"Name";
        public const string REPOSITORY_REPOSITORY_SETTINGS =
             @"RepositorySettings";
        public const string REPOSITORY_REPOSITORY_TYPE =
             @"RepositoryType";
        /// <summary>
        /// SESSION_RECORDING's link key "ConnectionLogID" differs from CONNECTION_LOG_ID's own
        /// value "ID". The recording uses "StartTime" and "Duration" rather than start and end
        /// date-time keys. Its "HostName" matches CONNECTION_LOG but not INVENTORY_DEVICE's
        /// "Hostname".
        /// </summary>
        public const string SESSION_RECORDING_CONNECTION_ID =
             @"ConnectionID";
        public const string SESSION_RECORDING_CONNECTION_LOG_ID =
             @"ConnectionLogID";
        public const string SESSION_RECORDING_CREATION_DATE =
             @"CreationDate";
        public const string SESSION_RECORDING_DATA =
             @"Data";
        public const string SESSION_RECORDING_DURATION =
             @"Duration";
        public const string SESSION_RECORDING_FILE_SIZE =
             @"FileSize";
        public const string SESSION_RECORDING_FLAGS =
             @"Flags";
        public const string SESSION_RECORDING_FOLDER =
             @"Folder";
        public const string SESSION_RECORDING_HASH_VALUE =
             @"HashValue";
        public const string SESSION_RECORDING_HOST_NAME =
             @"HostName";
        public const string SESSION_RECORDING_ID =
             @"ID";
        public const string SESSION_RECORDING_ITEM_INDEX =
             @"ItemIndex";
        public const string SESSION_RECORDING_RECORDING_TYPE =
             @"RecordingType";
        public const string SESSION_RECORDING_RECORDING_SERVER_ID =
             @"RecordingServerID";
        public const string SESSION_RECORDING_START_TIME =
             @"StartTime";
        public const string SESSION_RECORDING_STORAGE_TYPE =
             @"StorageType";
        /// <summary>
        /// SUBSCRIPTION_EVENT's entries come before the plain SUBSCRIPTION ones. "Date" as a bare
        /// value exists only here. "HistoryID" is shared with the attachment group, and "ItemID"
        /// and "SubscriptionID" are unique.
        /// </summary>
        public const string SUBSCRIPTION_EVENT_DATE =
             @"Date";
        public const string SUBSCRIPTION_EVENT_EVENT_PROCESSED =
             @"EventProcessed";
        public const string SUBSCRIPTION_EVENT_HISTORY_ID =
             @"HistoryID";
        public const string SUBSCRIPTION_EVENT_ID =
             @"ID";
        public const string SUBSCRIPTION_EVENT_ITEM_ID =
             @"ItemID";
        public const string SUBSCRIPTION_EVENT_SUBSCRIPTION_ID =
             @"SubscriptionID";
        /// <summary>
        /// SUBSCRIPTION holds "IsAdd", "IsDelete" and "IsEdit". Together with USER_GROUP_INFO's
        /// "Add" and "CanAdd", the class has three spellings for the add, delete and edit keys, and
        /// none of them matches another.
        /// </summary>
        public const string SUBSCRIPTION_FILTER =
             @"Filter";
        public const string SUBSCRIPTION_FILTER_ID =
             @"FilterID";
        public const string SUBSCRIPTION_ID =
             @"ID";
        public const string SUBSCRIPTION_IS_ACTIVE =
             @"IsActive";
        public const string SUBSCRIPTION_IS_ADD =
             @"IsAdd";
        public const string SUBSCRIPTION_IS_DELETE =
             @"IsDelete";
        public const string SUBSCRIPTION_IS_EDIT =
             @"IsEdit";
        public const string SUBSCRIPTION_SUBSCRIPTION_TYPE =
             @"SubscriptionType";
        public const string SUBSCRIPTION_USER_ID =
             @"UserID";
        public const string TODO_ASSIGNED_TO_USER_ID =
             @"AssignedToUserID";
        public const string TODO_CLOSED_DATE =
             @"ClosedDate";
        public const string TODO_COMMENT =
             @"Comment";
        public const string TODO_CONNECTION_ID =
             @"ConnectionID";
        public const string TODO_CREATED_BY_LOGGED_USER_NAME =
             @"CreatedByLoggedUserName";
        public const string TODO_CREATED_BY_USER_NAME =
             @"CreatedByUserName";
        public const string TODO_CREATION_DATE =
             @"CreationDate";
        public const string TODO_CUSTOM_FIELD1 =
             @"CustomField1";
        public const string TODO_CUSTOM_FIELD2 =
             @"CustomField2";
        public const string TODO_CUSTOM_FIELD3 =
             @"CustomField3";
        public const string TODO_DATA =
             @"Data";
        public const string TODO_DUE_DATE =
             @"DueDate";
        public const string TODO_HISTORY_ASSIGNED_TO_USER_ID =
             @"AssignedToUserID";
        public const string TODO_HISTORY_CLOSED_DATE =
             @"ClosedDate";
        public const string TODO_HISTORY_COMMENT =
             @"Comment";
        public const string TODO_HISTORY_CONNECTION_ID =
             @"ConnectionID";
        public const string TODO_HISTORY_CREATED_BY_LOGGED_USER_NAME =
             @"CreatedByLoggedUserName";
        public const string TODO_HISTORY_CREATED_BY_USER_NAME =
             @"CreatedByUserName";
        public const string TODO_HISTORY_CREATION_DATE =
             @"CreationDate";
        public const string TODO_HISTORY_CUSTOM_FIELD1 =
             @"CustomField1";
        public const string TODO_HISTORY_CUSTOM_FIELD2 =
             @"CustomField2";
        public const string TODO_HISTORY_CUSTOM_FIELD3 =
             @"CustomField3";
        public const string TODO_HISTORY_DATA =
             @"Data";
        public const string TODO_HISTORY_DUE_DATE =
             @"DueDate";
        public const string TODO_HISTORY_EVENT_PROCESSED =
             @"EventProcessed";
        public const string TODO_HISTORY_HISTORY_TYPE =
             @"HistoryType";
        public const string TODO_HISTORY_ID =
             @"ID";
        public const string TODO_HISTORY_IS_PRIVATE =
             @"IsPrivate";
        public const string TODO_HISTORY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string TODO_HISTORY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string TODO_HISTORY_MODIFIED_USERNAME =
             @"ModifiedUsername";
        public const string TODO_HISTORY_NAME =
             @"Name";
        public const string TODO_HISTORY_PRIMARY_TODO_USERS_ID =
             @"PrimaryTodoUsersID";
        public const string TODO_HISTORY_PRIORITY =
             @"Priority";
        public const string TODO_HISTORY_SECURITY_GROUP =
             @"SecurityGroup";
        public const string TODO_HISTORY_STATUS =
             @"Status";
        public const string TODO_HISTORY_TODO_ID =
             @"TodoID";
        public const string TODO_HISTORY_USER_INFO_ID =
             @"UserInfoID";
        public const string TODO_ID =
             @"ID";
        public const string TODO_IS_PRIVATE =
             @"IsPrivate";
        public const string TODO_MODIFIED_DATE =
             @"ModifiedDate";
        public const string TODO_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string TODO_MODIFIED_USERNAME =
             @"ModifiedUsername";
        public const string TODO_NAME =
             @"Name";
        public const string TODO_PRIMARY_TODO_USERS_ID =
             @"PrimaryTodoUsersID";
        public const string TODO_PRIORITY =
             @"Priority";
        public const string TODO_SECURITY_GROUP =
             @"SecurityGroup";
        public const string TODO_STATUS =
             @"Status";
        public const string TODO_USER_INFO_ID =
             @"UserInfoID";
        /// <summary>
        /// USER_ACCOUNT shares many values with USER_INFO ("ConnectionOverrides", "Email",
        /// "FullName", "IsOwner", "Password", "PersonalConnections" and others). It adds
        /// "ConnectionOverridesCacheID", "PasswordFormat", "ResetTwoFactor", "SecurityKey",
        /// "UserMustChangePasswordAtNextLogon" and "UserSettings". "SecurityKey" is also held by
        /// USER_SECURITY.
        /// </summary>
        public const string USER_ACCOUNT_CONNECTION_OVERRIDES =
             @"ConnectionOverrides";
        public const string USER_ACCOUNT_CONNECTION_OVERRIDES_CACHE_ID =
             @"ConnectionOverridesCacheID";
        public const string USER_ACCOUNT_CREATED_BY_LOGGED_USER_NAME =
             @"CreatedByLoggedUserName";
        public const string USER_ACCOUNT_CREATED_BY_USER_NAME =
             @"CreatedByUserName";
        public const string USER_ACCOUNT_CREATION_DATE =
             @"CreationDate";
        public const string USER_ACCOUNT_DATA =
             @"Data";
        public const string USER_ACCOUNT_EMAIL =
             @"Email";
        public const string USER_ACCOUNT_FULL_NAME =
             @"FullName";
        public const string USER_ACCOUNT_ID =
             @"ID";
        public const string USER_ACCOUNT_IS_OWNER =
             @"IsOwner";
        public const string USER_ACCOUNT_IS_TEMPLATE =
             @"IsTemplate";
        public const string USER_ACCOUNT_LAST_LOGIN_DATE =
             @"LastLoginDate";
        public const string USER_ACCOUNT_LAST_PASSWORD_CHANGED_DATE =
             @"LastPasswordChangedDate";
        public const string USER_ACCOUNT_MODIFIED_DATE =
             @"ModifiedDate";
        public const string USER_ACCOUNT_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string USER_ACCOUNT_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string USER_ACCOUNT_PASSWORD =
             @"Password";
        public const string USER_ACCOUNT_PASSWORD_FORMAT =
             @"PasswordFormat";
        public const string USER_ACCOUNT_PASSWORD_SALT =
             @"PasswordSalt";
        public const string USER_ACCOUNT_PERSONAL_CONNECTION_CACHE_ID =
             @"PersonalConnectionCacheID";
        public const string USER_ACCOUNT_PERSONAL_CONNECTIONS =
             @"PersonalConnections";
        public const string USER_ACCOUNT_RESET_TWO_FACTOR =
             @"ResetTwoFactor";
        public const string USER_ACCOUNT_SECURITY_KEY =
             @"SecurityKey";
        public const string USER_ACCOUNT_USER_MUST_CHANGE_PASSWORD_AT_NEXT_LOGON =
             @"UserMustChangePasswordAtNextLogon";
        public const string USER_ACCOUNT_USER_SETTINGS =
             @"UserSettings";
        /// <summary>
        /// This second USER_GROUP_INFO block holds "CanAdd", "CanDelete" and "CanEdit", the same
        /// strings as the USER_INFO and USER_SECURITY permission keys. "GroupInfoID" and
        /// "UserInfoID" are its two link keys, and "Settings" matches DATA_SOURCE_SETTINGS.
        /// </summary>
        public const string USER_GROUP_INFO_CAN_ADD =
             @"CanAdd";
        public const string USER_GROUP_INFO_CAN_DELETE =
             @"CanDelete";
        public const string USER_GROUP_INFO_CAN_EDIT =
             @"CanEdit";
        public const string USER_GROUP_INFO_CREATION_DATE =
             @"CreationDate";
        public const string USER_GROUP_INFO_DATA_SOURCE_ID =
             @"DataSourceID";
        public const string USER_GROUP_INFO_GROUP_INFO_ID =
             @"GroupInfoID";
        public const string USER_GROUP_INFO_ID =
             @"ID";
        public const string USER_GROUP_INFO_SETTINGS =
             @"Settings";
        public const string USER_GROUP_INFO_USER_INFO_ID =
             @"UserInfoID";
        /// <summary>
        /// USER_INFO_HISTORY matches GROUP_INFO_HISTORY key for key, except that it links with
        /// "UserInfoID". Its user keys use "ModifiedUserName" with a capital N.
        /// </summary>
        public const string USER_INFO_HISTORY_DATA =
             @"Data";
        public const string USER_INFO_HISTORY_EVENT_PROCESSED =
             @"EventProcessed";
        public const string USER_INFO_HISTORY_HISTORY_TYPE =
             @"HistoryType";
        public const string USER_INFO_HISTORY_ID =
             @"ID";
        public const string USER_INFO_HISTORY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string USER_INFO_HISTORY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string USER_INFO_HISTORY_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string USER_INFO_HISTORY_USER_INFO_ID =
             @"UserInfoID";
        /// <summary>
        /// USER_PROFILE holds key names for contact and address fields, not any personal data.
        /// "Workphone" has a lower-case p, unlike "CellPhone". "UserID" and "ID" are separate keys,
        /// as are "CountryCode" and "CountryName", and "State" is shared with three other groups.
        /// </summary>
        public const string USER_PROFILE_ADDRESS =
             @"Address";
        public const string USER_PROFILE_CELL_PHONE =
             @"CellPhone";
        public const string USER_PROFILE_COMPANY_NAME =
             @"CompanyName";
        public const string USER_PROFILE_COUNTRY_CODE =
             @"CountryCode";
        public const string USER_PROFILE_COUNTRY_NAME =
             @"CountryName";
        public const string USER_PROFILE_CREATION_DATE =
             @"CreationDate";
        public const string USER_PROFILE_CULTURE =
             @"Culture";
        public const string USER_PROFILE_DEPARTMENT =
             @"Department";
        public const string USER_PROFILE_FAX =
             @"Fax";
        public const string USER_PROFILE_FIRST_NAME =
             @"FirstName";
        public const string USER_PROFILE_GRAVATAR_EMAIL =
             @"GravatarEmail";
        public const string USER_PROFILE_ID =
             @"ID";
        public const string USER_PROFILE_JOB_TITLE =
             @"JobTitle";
        public const string USER_PROFILE_LAST_NAME =
             @"LastName";
        public const string USER_PROFILE_NAME =
             @"Name";
        public const string USER_PROFILE_PHONE =
             @"Phone";
        public const string USER_PROFILE_SERIAL =
             @"Serial";
        public const string USER_PROFILE_STATE =
             @"State";
        public const string USER_PROFILE_SUBSCRIBE_TO_NEWSLETTER =
             @"SubscribeToNewsletter";
        public const string USER_PROFILE_USER_ID =
             @"UserID";
        public const string USER_PROFILE_WORKPHONE =
             @"Workphone";
        /// <summary>
        /// The roaming-settings key is "Setting", singular, with "SettingType" beside it, while
        /// USER_GROUP_INFO and DATA_SOURCE use "Settings". The two differ by one trailing s, so
        /// neither matches the other. "CacheID" appears only here without a qualifier.
        /// </summary>
        public const string USER_ROAMING_SETTINGS_CACHE_ID =
             @"CacheID";
        public const string USER_ROAMING_SETTINGS_CREATED_BY_LOGGED_USER_NAME =
             @"CreatedByLoggedUserName";
        public const string USER_ROAMING_SETTINGS_CREATED_BY_USER_NAME =
             @"CreatedByUserName";
        public const string USER_ROAMING_SETTINGS_CREATION_DATE =
             @"CreationDate";
        public const string USER_ROAMING_SETTINGS_ID =
             @"ID";
        public const string USER_ROAMING_SETTINGS_MODIFIED_DATE =
             @"ModifiedDate";
        public const string USER_ROAMING_SETTINGS_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string USER_ROAMING_SETTINGS_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string USER_ROAMING_SETTINGS_SETTING =
             @"Setting";
        public const string USER_ROAMING_SETTINGS_SETTING_TYPE =
             @"SettingType";
        public const string USER_ROAMING_SETTINGS_USER_ID =
             @"UserID";
        /// <summary>
        /// USER_SECURITY repeats many USER_INFO strings ("CanAdd", "CustomSecurity",
        /// "IsAdministrator", "IsLockedOut", "UserType" and others) and adds access, login and
        /// licence keys. "LoginEmail" differs from USER_INFO's "Email". "UserLicenceTypeMode" is
        /// spelled with "Licence", so a search for "License" does not find it.
        /// </summary>
        public const string USER_SECURITY_ACCOUNT_SETTINGS =
             @"AccountSettings";
        public const string USER_SECURITY_ASSIGNED =
             @"Assigned";
        public const string USER_SECURITY_AUTHENTICATION_TYPE =
             @"AuthenticationType";
        public const string USER_SECURITY_CAN_ADD =
             @"CanAdd";
        public const string USER_SECURITY_CAN_ADD_CREDENTIALS =
             @"CanAddCredentials";
        public const string USER_SECURITY_CAN_ADD_DATA_ENTRY =
             @"CanAddDataEntry";
        public const string USER_SECURITY_CAN_DELETE =
             @"CanDelete";
        public const string USER_SECURITY_CAN_DELETE_CREDENTIALS =
             @"CanDeleteCredentials";
        public const string USER_SECURITY_CAN_DELETE_DATA_ENTRY =
             @"CanDeleteDataEntry";
        public const string USER_SECURITY_CAN_EDIT =
             @"CanEdit";
        public const string USER_SECURITY_CAN_EDIT_CREDENTIALS =
             @"CanEditCredentials";
        public const string USER_SECURITY_CAN_EDIT_DATA_ENTRY =
             @"CanEditDataEntry";
        public const string USER_SECURITY_CREATED_BY_LOGGED_USER_NAME =
             @"CreatedByLoggedUserName";
        public const string USER_SECURITY_CREATED_BY_USER_NAME =
             @"CreatedByUserName";
        public const string USER_SECURITY_CREATION_DATE =
             @"CreationDate";
        public const string USER_SECURITY_CUSTOM_SECURITY =
             @"CustomSecurity";
        public const string USER_SECURITY_DATA_SOURCE_ID =
             @"DataSourceID";
        public const string USER_SECURITY_DEPARTMENTS =
             @"Departments";
        public const string USER_SECURITY_FAILED_PASSWORD_ATTEMPT_COUNT =
             @"FailedPasswordAttemptCount";
        public const string USER_SECURITY_FAILED_PASSWORD_ATTEMPT_WINDOW_START =
             @"FailedPasswordAttemptWindowStart";
        /// <summary>
        /// The six access flags use differing casing: "HasAccessCli" is mixed case, while
        /// "HasAccessPVM" and "HasAccessRDM" are upper case. A case-sensitive lookup must use each
        /// string exactly as declared.
        /// </summary>
        public const string USER_SECURITY_HAS_ACCESS_CLI =
             @"HasAccessCli";
        public const string USER_SECURITY_HAS_ACCESS_LAUNCHER =
             @"HasAccessLauncher";
        public const string USER_SECURITY_HAS_ACCESS_PVM =
             @"HasAccessPVM";
        public const string USER_SECURITY_HAS_ACCESS_RDM =
             @"HasAccessRDM";
        public const string USER_SECURITY_HAS_ACCESS_WEB =
             @"HasAccessWeb";
        public const string USER_SECURITY_HAS_ACCESS_WEB_LOGIN =
             @"HasAccessWebLogin";
        public const string USER_SECURITY_ID =
             @"ID";
        public const string USER_SECURITY_IS_ADMINISTRATOR =
             @"IsAdministrator";
        public const string USER_SECURITY_IS_ENABLED =
             @"IsEnabled";
        public const string USER_SECURITY_IS_LOCKED_OUT =
             @"IsLockedOut";
        public const string USER_SECURITY_LAST_LOCKOUT_DATE =
             @"LastLockoutDate";
        public const string USER_SECURITY_LOGIN_EMAIL =
             @"LoginEmail";
        public const string USER_SECURITY_MODIFIED_DATE =
             @"ModifiedDate";
        public const string USER_SECURITY_MODIFIED_LOGGED_USER_NAME =
             @"ModifiedLoggedUserName";
        public const string USER_SECURITY_MODIFIED_USER_NAME =
             @"ModifiedUserName";
        public const string USER_SECURITY_NAME =
             @"Name";
        public const string USER_SECURITY_REPOSITORIES =
             @"Repositories";
        public const string USER_SECURITY_SECURITY_KEY =
             @"SecurityKey";
        public const string USER_SECURITY_UPN =
             @"UPN";
        public const string USER_SECURITY_USER_LICENCE_TYPE_MODE =
             @"UserLicenceTypeMode";
        public const string USER_SECURITY_USER_TYPE =
             @"UserType";
    }
}
