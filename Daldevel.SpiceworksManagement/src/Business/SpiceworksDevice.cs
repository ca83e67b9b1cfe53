using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Daldevel.ModelGenerator.Serialization;

#pragma warning disable 1591

namespace Daldevel.SpiceworksManagement.Business
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(ElementName="record")]
    public partial class SpiceworksDevice
    {

        [System.Xml.Serialization.XmlElementAttribute("asset-tag")]
        public recordsRecordAssettag assettag
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("auto-tag")]
        public string AutoTag
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-asset-tag")]
        public recordsRecordBassettag bassettag
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-description")]
        public recordsRecordBdescription bdescription
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-device-type")]
        public recordsRecordBdevicetype bdevicetype
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-location")]
        public recordsRecordBlocation blocation
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-manufacturer")]
        public recordsRecordBmanufacturer bmanufacturer
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-model")]
        public recordsRecordBmodel bmodel
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-name")]
        public recordsRecordBname bname
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-primary-owner-name")]
        public recordsRecordBprimaryownername bprimaryownername
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("b-serial-number")]
        public recordsRecordBserialnumber bserialnumber
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("bios-date")]
        public recordsRecordBiosdate biosdate
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("bios-version")]
        public recordsRecordBiosversion biosversion
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("c-purchase-date")]
        public recordsRecordCpurchasedate cpurchasedate
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("c-purchase-price")]
        public recordsRecordCpurchaseprice cpurchaseprice
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("created-on")]
        public recordsRecordCreatedon createdon
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("current-user")]
        public recordsRecordCurrentuser currentuser
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("description")]
        public string Description
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("device-type")]
        public string devicetype
        {
            get; set;
        }

        public recordsRecordDN dn
        {
            get; set;
        }

        public recordsRecordDomain domain
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("domain-role")]
        public recordsRecordDomainrole domainrole
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("error-alert-count")]
        public recordsRecordErroralertcount erroralertcount
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("exclude-tag")]
        public string excludetag
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("id")]
        public int Id
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("install-date")]
        public recordsRecordInstalldate installdate
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("ip-address")]
        public string ipaddress
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("ip-comparable")]
        public recordsRecordIpcomparable ipcomparable
        {
            get; set;
        }

        public recordsRecordKernel kernel
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("last-backup-time")]
        public recordsRecordLastbackuptime lastbackuptime
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("last-boot-up-time")]
        public recordsRecordLastbootuptime lastbootuptime
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("last-qrcode-time")]
        public recordsRecordLastqrcodetime lastqrcodetime
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("last-scan-time")]
        public recordsRecordLastscantime lastscantime
        {
            get; set;
        }

        public recordsRecordLocation location
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("mac-address")]
        public recordsRecordMacaddress macaddress
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("management-oid")]
        public recordsRecordManagementoid managementoid
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("manually-added")]
        public recordsRecordManuallyadded manuallyadded
        {
            get; set;
        }

        public recordsRecordManufacturer manufacturer
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("mdm-service-id")]
        public recordsRecordMdmserviceid mdmserviceid
        {
            get; set;
        }

        public recordsRecordMemory memory
        {
            get; set;
        }

        public recordsRecordModel model
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("name")]
        public string Name
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("number-of-licensed-users")]
        public recordsRecordNumberoflicensedusers numberoflicensedusers
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("number-of-processors")]
        public recordsRecordNumberofprocessors numberofprocessors
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("offline-at")]
        public recordsRecordOfflineat offlineat
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("online-at")]
        public recordsRecordOnlineat onlineat
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("open-ticket-count")]
        public recordsRecordOpenticketcount openticketcount
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("operating-system")]
        public recordsRecordOperatingsystem operatingsystem
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("os-architecture")]
        public recordsRecordOsarchitecture osarchitecture
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("os-serial-number")]
        public recordsRecordOsserialnumber osserialnumber
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("page-count")]
        public recordsRecordPagecount pagecount
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("port-scan-results")]
        public recordsRecordPortscanresults portscanresults
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("primary-owner-name")]
        public recordsRecordPrimaryownername primaryownername
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("processor-architecture")]
        public recordsRecordProcessorarchitecture processorarchitecture
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("processor-type")]
        public recordsRecordProcessortype processortype
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("product-categories")]
        public recordsRecordProductcategories productcategories
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("product-info-id")]
        public recordsRecordProductinfoid productinfoid
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("raw-manufacturer")]
        public recordsRecordRawmanufacturer rawmanufacturer
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("raw-model")]
        public recordsRecordRawmodel rawmodel
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("raw-operating-system")]
        public recordsRecordRawoperatingsystem rawoperatingsystem
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("raw-processor-type")]
        public recordsRecordRawprocessortype rawprocessortype
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("reported-by-id")]
        public recordsRecordReportedbyid reportedbyid
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("scan-preferences")]
        public recordsRecordScanpreferences scanpreferences
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("scan-state")]
        public string scanstate
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("serial-number")]
        public string serialnumber
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("server-name")]
        public string servername
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("service-pack-major-version")]
        public recordsRecordServicepackmajorversion servicepackmajorversion
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("service-pack-minor-version")]
        public recordsRecordServicepackminorversion servicepackminorversion
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("site-id")]
        public recordsRecordSiteid siteid
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("spice-version")]
        public recordsRecordSpiceversion spiceversion
        {
            get; set;
        }

        public recordsRecordSwid swid
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("up-time")]
        public recordsRecordUptime uptime
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("updated-on")]
        public recordsRecordUpdatedon updatedon
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("user-id")]
        public recordsRecordUserid userid
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("user-primary")]
        public recordsRecordUserprimary userprimary
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("user-tag")]
        public string usertag
        {
            get; set;
        }

        public recordsRecordUuid uuid
        {
            get; set;
        }

        public recordsRecordVersion version
        {
            get; set;
        }

        public recordsRecordVM vm
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("vpro-level")]
        public recordsRecordVprolevel vprolevel
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("warning-alert-count")]
        public recordsRecordWarningalertcount warningalertcount
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("windows-product-id")]
        public recordsRecordWindowsproductid windowsproductid
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElementAttribute("windows-user")]
        public recordsRecordWindowsuser windowsuser
        {
            get; set;
        }

        public SpiceworksDevice Clone()
        {
            return this.MemberwiseClone() as SpiceworksDevice;
        }
    }
}
