/*
 * Fills the static name-to-type table _connectionLoaderConnectionPropertyType with one entry per
 * connection property. Each entry pairs a property name string with the
 * ConnectionLoaderPropertyType tag recorded for it. The single method makes 274 Add calls one
 * after another and does nothing else: it takes no input, returns nothing, and never clears or
 * checks the table first. Because it writes shared static state, the table object must already
 * exist when the method runs. Because the method only adds, calling it a second time on the same
 * filled table would try to add every name again.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Security.Cryptography;
using Device = Daldevel.RemoteDesktopManager.Data.DataModel.Device;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Builds the table purely by side effect. Each statement is an independent Add of a
        /// literal key and a literal tag, so for a keyed collection the order of entries has no
        /// effect on lookups. Insertion stops at the first call that throws, and the entries
        /// already added stay in place. If _connectionLoaderConnectionPropertyType is null when
        /// this runs, the very first Add raises NullReferenceException and nothing is stored. No
        /// name is repeated in the list, which matters because Add on a Dictionary throws
        /// ArgumentException for a key it already holds.
        /// </summary>
        private static void AddConnectionLoaderConnectionPropertyType()
        {
            // Keys are string literals matched as written. Callers must use this exact spelling
            // and casing unless the table was built with a case-insensitive comparer. For example,
            // under the default ordinal comparer of a Dictionary<string, T>, a lookup of
            // "username" instead of "UserName" finds nothing.
            _connectionLoaderConnectionPropertyType.Add("UserName", ConnectionLoaderPropertyType.String);
            // Credential-like names such as Password, and later KeyPassphrase and
            // AdminModePassword, get the same String tag as any other text value. The table
            // records only the kind of value, not whether the value is sensitive.
            _connectionLoaderConnectionPropertyType.Add("Password", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("Domain", ConnectionLoaderPropertyType.String);
            // This is the first Enum entry. The tag only marks the value as enumeration-typed and
            // does not store which enum type applies. Code converting the value for
            // AuthentificationLevel therefore cannot learn the concrete enum from this table.
            _connectionLoaderConnectionPropertyType.Add("AuthentificationLevel", ConnectionLoaderPropertyType.Enum);
            // SecurityLevel is the first of nine keys tagged Int. The others are StringOption24,
            // EnumOption9, EnumOption11, EnumOption22, EnumOption23, EnumOption24, EnumOption28
            // and IntOption2. The prefix of a name does not decide its tag, so the tag passed in
            // each call is the only thing to go by.
            _connectionLoaderConnectionPropertyType.Add("SecurityLevel", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("VMId", ConnectionLoaderPropertyType.String);
            // AccessKey, PublicKey, PrivateKey and KeyPassphrase all carry the String tag. The
            // table has no separate tag for key material, so these four share String with ordinary
            // text fields such as Domain and VMId.
            _connectionLoaderConnectionPropertyType.Add("AccessKey", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("PublicKey", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("PrivateKey", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("KeyPassphrase", ConnectionLoaderPropertyType.String);
            // OpenConnectionWithAdministrator and OpenConsoleSession are the first entries tagged
            // Bool. Along with later Bool names such as EditMode and KeepSizeRatio, they mark
            // values the table classifies as true/false rather than text.
            _connectionLoaderConnectionPropertyType.Add("OpenConnectionWithAdministrator", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("OpenConsoleSession", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("DomainShortName", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RemoteAppProgram", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RemoteAppStartMode", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("RemoteAppProgramCommandLine", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("RemoteAppWorkingDirectory", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RemoteAppAlias", ConnectionLoaderPropertyType.String);
            // LocalDeviceRedirection is tagged String, while its companion
            // LocalDeviceRedirectionDynamicMode is tagged Enum. Names that share a stem do not
            // share a tag, so each must be registered and looked up separately.
            _connectionLoaderConnectionPropertyType.Add("LocalDeviceRedirection", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("LocalDeviceRedirectionDynamicMode", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("ToggleFullScreenShortcut", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("DisableRDSCrapEntizationPrint", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("EnablePrinterRedirection", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnablePrinterAutoCreation", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RunFromConsoleEx", ConnectionLoaderPropertyType.String);
            // Gateway-related names appear in several separate runs: GatewayCredentialsSource
            // here, the block beginning with GatewayUserName, and the RDGateway series further
            // down. A search for one gateway property should therefore cover the whole list, not
            // just one run.
            _connectionLoaderConnectionPropertyType.Add("GatewayCredentialsSource", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("AdminModeAsk", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("AdminModePassword", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHRequestPseudoTerminal", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHUsePublicAndPrivateKey", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("PowershellUseSSH", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHOpenXWindow", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("AllowRemoteDesktopScreenSharing", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EditMode", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("PromptForCredentials", ConnectionLoaderPropertyType.String);
            // GatewayUserName through GatewayAuthorizationMethodAccessToken form a run of ten
            // consecutive gateway keys. A new gateway name can be added next to them without
            // affecting lookups, because order in the table is not significant.
            _connectionLoaderConnectionPropertyType.Add("GatewayUserName", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("GatewayPassword", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("GatewayDomain", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("UseFarmForLoadBalance", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("GatewayCredentials", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("GatewayAdvanceCredentialsKey", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("GatewayServerName", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("GatewayProfileUsageMethod", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("GatewayAuthorizationMethod", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("GatewayAuthorizationMethodAccessToken", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("PCB", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("PromptUserWhenCantReconnect", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("UseDomainBroadcastLevel", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RenderingEngine", ConnectionLoaderPropertyType.String);
            // HorizontalScale and VerticalScale carry the String tag, not Int or Decimal. The
            // table therefore classifies a scale value as text, and turning it into a number is up
            // to whatever reads it.
            _connectionLoaderConnectionPropertyType.Add("HorizontalScale", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("VerticalScale", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("KeepSizeRatio", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StretchCursor", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("ShareFolderDriveLetter", ConnectionLoaderPropertyType.String);
            // ImageMode, FtpEncoding and ViewType form a run of three Enum entries. As with every
            // Enum tag, the concrete enum type for each name is not recorded here.
            _connectionLoaderConnectionPropertyType.Add("ImageMode", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("FtpEncoding", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("ViewType", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("EnableLogo", ConnectionLoaderPropertyType.Bool);
            // AWSPrivateKeyId is the only key in the whole list tagged Guid. It is the one name
            // whose value the table classifies as a Guid rather than as text or another scalar
            // kind.
            _connectionLoaderConnectionPropertyType.Add("AWSPrivateKeyId", ConnectionLoaderPropertyType.Guid);
            _connectionLoaderConnectionPropertyType.Add("WakeOnLanAddress", ConnectionLoaderPropertyType.String);
            // WakeOnLanPort carries the String tag, so the table does not restrict the port value
            // to an integer kind. The same holds for WakeOnLanAddress and WakeOnLanServer beside
            // it.
            _connectionLoaderConnectionPropertyType.Add("WakeOnLanPort", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("WakeOnLanServer", ConnectionLoaderPropertyType.String);
            // The four HyperV names (HyperVHost, HyperVRDPDirectConnect, HyperVEnhancedMode and
            // HyperVGuests) are all tagged String.
            _connectionLoaderConnectionPropertyType.Add("HyperVHost", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("HyperVRDPDirectConnect", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("HyperVEnhancedMode", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("HyperVGuests", ConnectionLoaderPropertyType.String);
            // The RDGateway series has ten StringProps entries, three BoolProps entries and two
            // EnumProps entries, each with its own tag. The word in the name and the tag are set
            // independently, so a new member of the series needs its tag chosen explicitly in its
            // Add call.
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps1", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps2", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps3", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps4", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps5", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps6", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps7", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps8", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps9", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayStringProps10", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayBoolProps1", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayBoolProps2", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayBoolProps3", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayEnumProps1", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("RDGatewayEnumProps2", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("RemoteDesktopType", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("SSHFileTransferProtocol", ConnectionLoaderPropertyType.Enum);
            // The SSH series uses non-contiguous suffixes: SSHString13, 14, 16, 18 through 26, 33,
            // 34, 38, 39 and 41, plus SSHBool8 through SSHBool12 and SSHEnum6 and SSHEnum7. Gaps
            // such as SSHString15 or SSHString17 have no entry, so a lookup for them misses.
            _connectionLoaderConnectionPropertyType.Add("SSHString13", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHString14", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHAuthentMethode", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("SSHString16", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHProxyType", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("SSHString18", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("SSHString19", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHString20", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHString21", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHString22", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHString23", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHString24", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHString25", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHString26", ConnectionLoaderPropertyType.String);
            // SSHBool8 and SSHBool9 come straight after SSHString26, while SSHBool10, SSHBool11
            // and SSHBool12 sit further down between other SSHString names. The Bool part of the
            // series is not stored as one contiguous block.
            _connectionLoaderConnectionPropertyType.Add("SSHBool8", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHBool9", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHEnum6", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHEnum7", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("SSHString33", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHString34", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHBool10", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHString38", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("SSHString39", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("SSHBool11", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHBool12", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("SSHString41", ConnectionLoaderPropertyType.String);
            // The generic option series starts here. StringOption, BoolOption, EnumOption and
            // IntOption names are interleaved, and their numbers skip. For example, StringOption7
            // is followed by BoolOption0 and then StringOption10, so StringOption8 and
            // StringOption9 are not registered.
            _connectionLoaderConnectionPropertyType.Add("StringOption0", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption1", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption2", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption3", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption4", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption5", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption6", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption7", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption0", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption10", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption11", ConnectionLoaderPropertyType.String);
            // EnumOption0 is the first EnumOption entry. From here on, EnumOption names carry
            // several different tags (Enum, Int, Complex, Decimal and String), so the tag in each
            // call, not the prefix, tells how the value is classified.
            _connectionLoaderConnectionPropertyType.Add("EnumOption0", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("StringOption12", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption13", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption3", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption19", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption20", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption4", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption4", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("EnumOption5", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("StringOption21", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption6", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("EnumOption7", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("StringOption22", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption23", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption24", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("StringOption25", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption8", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("EnumOption9", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("StringOption27", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption28", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption29", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption11", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("StringOption30", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption7", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption8", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption33", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption34", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption10", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption11", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption12", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("EnumOption13", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("StringOption35", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption36", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption37", ConnectionLoaderPropertyType.String);
            // EnumOption15 is the only entry tagged Complex. Every other name gets one of String,
            // Bool, Enum, Int, Long, Decimal or Guid.
            _connectionLoaderConnectionPropertyType.Add("EnumOption15", ConnectionLoaderPropertyType.Complex);
            _connectionLoaderConnectionPropertyType.Add("StringOption38", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption17", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("StringOption55", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption56", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption57", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption58", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption21", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("StringOption64", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption23", ConnectionLoaderPropertyType.Bool);
            // EnumOption22, EnumOption23 and EnumOption24 are all tagged Int. Within a few entries
            // they are separated by StringOption65, StringOption66 and StringOption67, which are
            // tagged String.
            _connectionLoaderConnectionPropertyType.Add("EnumOption22", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("StringOption65", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption23", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("StringOption66", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption67", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption24", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("BoolOption24", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption25", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption26", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption68", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption69", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption27", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption28", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption72", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption73", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption74", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption75", ConnectionLoaderPropertyType.String);
            // EnumOption26 is the only key tagged Decimal. It sits between StringOption75 and
            // StringOption76, both tagged String.
            _connectionLoaderConnectionPropertyType.Add("EnumOption26", ConnectionLoaderPropertyType.Decimal);
            _connectionLoaderConnectionPropertyType.Add("StringOption76", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption77", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption27", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption78", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption79", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption80", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption28", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("StringOption82", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption83", ConnectionLoaderPropertyType.String);
            // BoolOption32 through BoolOption38 are spread across this stretch between String
            // entries, with EnumOption29 tagged Enum among them. All seven BoolOption names in the
            // stretch are tagged Bool.
            _connectionLoaderConnectionPropertyType.Add("BoolOption32", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption84", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption33", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption85", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption86", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption34", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("EnumOption29", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("BoolOption35", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption36", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption87", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption37", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption38", ConnectionLoaderPropertyType.Bool);
            // From StringOption88 through StringOption114, every entry is tagged String, including
            // EnumOption30 between StringOption100 and StringOption101. That makes 28 consecutive
            // calls with the same tag: thirteen before EnumOption30, EnumOption30 itself, and
            // fourteen after it.
            _connectionLoaderConnectionPropertyType.Add("StringOption88", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption89", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption90", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption91", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption92", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption93", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption94", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption95", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption96", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption97", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption98", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption99", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption100", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("EnumOption30", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption101", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption102", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption103", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption104", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption105", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption106", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption107", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption108", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption109", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption110", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption111", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption112", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption113", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption114", ConnectionLoaderPropertyType.String);
            // The numbering jumps here from EnumOption30 to EnumOption61 and from StringOption114
            // to StringOption239. Names in those ranges are not registered by this method.
            _connectionLoaderConnectionPropertyType.Add("EnumOption61", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("StringOption239", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption240", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption241", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption242", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption243", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption244", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption245", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption246", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption247", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption248", ConnectionLoaderPropertyType.String);
            // BoolOption numbering picks up at 81 after BoolOption38, and BoolOption81 through
            // BoolOption96 all carry the Bool tag. Some numbers within that span, such as
            // BoolOption86, BoolOption88 and BoolOption89, have no entry.
            _connectionLoaderConnectionPropertyType.Add("BoolOption81", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption82", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption249", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption250", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption251", ConnectionLoaderPropertyType.String);
            // IntOption1 is the only key tagged Long. The other IntOption name, IntOption2, is
            // tagged Int, so the two IntOption entries do not share a tag.
            _connectionLoaderConnectionPropertyType.Add("IntOption1", ConnectionLoaderPropertyType.Long);
            _connectionLoaderConnectionPropertyType.Add("StringOption252", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption83", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption84", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption253", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption254", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption255", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption256", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption85", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption257", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption258", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption87", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption260", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption261", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption262", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption90", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption269", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption91", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption92", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("StringOption273", ConnectionLoaderPropertyType.String);
            // EnumOption62 is the last EnumOption entry, and IntOption2 the last Int entry. Both
            // come after the last Long entry, IntOption1, which shows again that tags are not
            // grouped by kind in this list.
            _connectionLoaderConnectionPropertyType.Add("EnumOption62", ConnectionLoaderPropertyType.Enum);
            _connectionLoaderConnectionPropertyType.Add("IntOption2", ConnectionLoaderPropertyType.Int);
            _connectionLoaderConnectionPropertyType.Add("StringOption280", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("StringOption281", ConnectionLoaderPropertyType.String);
            _connectionLoaderConnectionPropertyType.Add("BoolOption95", ConnectionLoaderPropertyType.Bool);
            _connectionLoaderConnectionPropertyType.Add("BoolOption96", ConnectionLoaderPropertyType.Bool);
            // StringOption283 is the last of the 274 entries. A new property is registered by
            // adding one more Add call of the same form, and any position in the list works
            // equally. Its name must not already appear above, because a repeated key makes Add on
            // a Dictionary throw ArgumentException, which would skip every entry after it.
            _connectionLoaderConnectionPropertyType.Add("StringOption283", ConnectionLoaderPropertyType.String);
        }
    }
}
