namespace Daldevel.SpiceworksManagement.Business
{
	/// <summary>
	/// The element types of a device record in the Spiceworks API's XML, each named by its element
	/// (see <see cref="SpiceworksDevice"/>). Nothing reads their content, so they hold no members and
	/// the serializer skips what they contain.
	/// </summary>
	public class recordsRecordAssettag { }
	public class recordsRecordBassettag { }
	public class recordsRecordBdescription { }
	public class recordsRecordBdevicetype { }
	public class recordsRecordBiosdate { }
	public class recordsRecordBiosversion { }
	public class recordsRecordBlocation { }
	public class recordsRecordBmanufacturer { }
	public class recordsRecordBmodel { }
	public class recordsRecordBname { }
	public class recordsRecordBprimaryownername { }
	public class recordsRecordBserialnumber { }
	public class recordsRecordCpurchasedate { }
	public class recordsRecordCpurchaseprice { }
	public class recordsRecordCreatedon { }
	public class recordsRecordCurrentuser { }
	public class recordsRecordDN { }
	public class recordsRecordDomain { }
	public class recordsRecordDomainrole { }
	public class recordsRecordErroralertcount { }
	public class recordsRecordInstalldate { }
	public class recordsRecordIpcomparable { }
	public class recordsRecordKernel { }
	public class recordsRecordLastbackuptime { }
	public class recordsRecordLastbootuptime { }
	public class recordsRecordLastqrcodetime { }
	public class recordsRecordLastscantime { }
	public class recordsRecordLocation { }
	public class recordsRecordMacaddress { }
	public class recordsRecordManagementoid { }
	public class recordsRecordManuallyadded { }
	public class recordsRecordManufacturer { }
	public class recordsRecordMdmserviceid { }
	public class recordsRecordMemory { }
	public class recordsRecordModel { }
	public class recordsRecordNumberoflicensedusers { }
	public class recordsRecordNumberofprocessors { }
	public class recordsRecordOfflineat { }
	public class recordsRecordOnlineat { }
	public class recordsRecordOpenticketcount { }
	public class recordsRecordOperatingsystem { }
	public class recordsRecordOsarchitecture { }
	public class recordsRecordOsserialnumber { }
	public class recordsRecordPagecount { }
	public class recordsRecordPortscanresults { }
	public class recordsRecordPrimaryownername { }
	public class recordsRecordProcessorarchitecture { }
	public class recordsRecordProcessortype { }
	public class recordsRecordProductcategories { }
	public class recordsRecordProductinfoid { }
	public class recordsRecordRawmanufacturer { }
	public class recordsRecordRawmodel { }
	public class recordsRecordRawoperatingsystem { }
	public class recordsRecordRawprocessortype { }
	public class recordsRecordReportedbyid { }
	public class recordsRecordScanpreferences { }
	public class recordsRecordServicepackmajorversion { }
	public class recordsRecordServicepackminorversion { }
	public class recordsRecordSiteid { }
	public class recordsRecordSpiceversion { }
	public class recordsRecordSwid { }
	public class recordsRecordUpdatedon { }
	public class recordsRecordUptime { }
	public class recordsRecordUserid { }
	public class recordsRecordUserprimary { }
	public class recordsRecordUuid { }
	public class recordsRecordVM { }
	public class recordsRecordVersion { }
	public class recordsRecordVprolevel { }
	public class recordsRecordWarningalertcount { }
	public class recordsRecordWindowsproductid { }
	public class recordsRecordWindowsuser { }
}
