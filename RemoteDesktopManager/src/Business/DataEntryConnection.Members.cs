using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class DataEntryConnection
    {
        public DataEntryAlarmValue[] Alarms { get; set; }

        public DataEntryOtherValue[] Others { get; set; }

        public DataEntryDoorCodeValue[] DoorCodes { get; set; }

        [DefaultValue("")]
        public string InsurancePolicyHolderName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string InsuranceNameValue { get; set; } = string.Empty;

        [DefaultValue("")]
        public string InsuranceNumberValue { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VehicleOwnerLinkID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string InsuranceAgentNameOwner { get; set; } = string.Empty;

        public DateTime? InsuranceEndDate { get; set; }

        public DateTime? InsuranceDeliveryDate { get; set; }

        [DefaultValue("")]
        public string InsuranceCompanyOwner { get; set; } = string.Empty;

        public DataEntryIPListItem[] IPList { get; set; }

        [DefaultValue("")]
        public string InsuranceCoverageAmount { get; set; } = string.Empty;

        public DataEntryInsuranceType InsuranceType { get; set; }

        [DefaultValue("")]
        public string WebOTPPrivateVaultSearchString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string WebOTPCredentialId { get; set; } = string.Empty;

        [DefaultValue("")]
        public string InsuranceCompanyOwnerLinkID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string InsuranceAgentNameOwnerLinkID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CreditCardOwnerLinkID { get; set; } = string.Empty;

        public VehicleType VehicleType { get; set; }

        [DefaultValue(0)]
        public int VehicleYear { get; set; }

        public DateTime? FireArmPurchaseDate { get; set; }

        [DefaultValue("")]
        public string WifiBaseStationUsername { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VehicleOwnerCustom { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VehicleColor { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VehicleModel { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VehicleBrand { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmFFLWebsite { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmFFLEmail { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmFFLPhoneNumber { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmFFLDealer { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmWebsite { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmEmail { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmAmmoRange { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmAmmoHomeDefense { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmMagazineCapacity { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmCaliber { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmCost { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmSerialNumber { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmModelNumber { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmFinish { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmDescription { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FireArmManufacturerName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string WebOTPApplication { get; set; } = string.Empty;

        [DefaultValue("")]
        public string WebOTPAccount { get; set; } = string.Empty;

        public DefaultBoolean SoftwareHidden { get; set; }

        public SoftwareContactItem[] SoftwareContacts { get; set; } = Array.Empty<SoftwareContactItem>();

        [XmlIgnore]
        public List<SoftwareContactItem> SoftwareContactsList
        {
            get => SoftwareContacts.OrEmpty().ToList();
            set => SoftwareContacts = value?.ToArray() ?? Array.Empty<SoftwareContactItem>();
        }

        [DefaultValue("")]
        public string ApplicationSendKeyHost { get; set; } = string.Empty;

        public EquivalentUrlItem[] EquivalentUrlItems { get; set; } = Array.Empty<EquivalentUrlItem>();

        [DefaultValue("")]
        public string VehicleInsuranceNumber { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VehicleLicensePlateNumber { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VehicleVINNumber { get; set; } = string.Empty;

        /// <summary>Null while the vehicle has no purchase date.</summary>
        public DateTime? VehiclePurchaseDate { get; set; }

        public DateTime PassportDateOfBirth { get; set; }

        public DateTime PassportDateOfIssue { get; set; }

        [DefaultValue("")]
        public string ApplicationSendKeyDomain { get; set; } = string.Empty;

        public BrowserExtensionLinkerCompareType BrowserExtensionLinkerCompareType { get; set; }

        [DefaultValue("")]
        public string FireArmPhoneNumber { get; set; } = string.Empty;

        [DefaultValue("")]
        public string WalletDriverStateOfIssue { get; set; } = string.Empty;

        public DateTime? WalletDriverDateOfIssue { get; set; }

        public DataEntryCryptocurrencyType CryptocurrencyType { get; set; }

        /// <summary>
        /// The wallet's keys: its public address and its encrypted private key.
        /// </summary>
        [XmlElement("DIBitkeys")]
        public DataBitkeys Bitkeys { get; set; }

        public bool WebClearCache { get; set; }

        public DataEntryConnectionType CommonConnectionType() => this.GetConnectionType();

        public string CommonConnectionSubType() => this.GetConnectionSubType();

        public bool HasType(DataEntryConnectionType dataEntryConnectionType) => this.HasConnectionType(dataEntryConnectionType);

        public DataEntryConnectionTypeInfo Find(DataEntryConnectionType dataEntryConnectionType, string subConnectionType = null) => this.GetConnectionTypeInfo(dataEntryConnectionType, subConnectionType);

        /// <summary>
        /// The alarm codes: the typed list, or else those an older entry keeps in its alarm information.
        /// </summary>
        public DataEntryAlarmValue[] GetDataEntryAlarmValues() => this.Alarms ?? this.GetStoredValues<DataEntryAlarmValue>(DataEntryConnectionType.AlarmInformation);

        public DataEntryDoorCodeValue[] GetDataEntryDoorCodeValues() => this.DoorCodes ?? this.GetStoredValues<DataEntryDoorCodeValue>(DataEntryConnectionType.DoorCode);

        public DataEntryIPListItem[] GetDataEntryIPItemValues() => this.IPList ?? this.GetStoredValues<DataEntryIPListItem>(DataEntryConnectionType.IPList);

        // The custom entry's name/value pairs, stored under the Custom type info.
        public DataEntryOtherValue[] GetDataEntryOtherValues() => this.OtherValues;

        public static string GetEquivalentUrlDescription(EquivalentUrlItem[] items) => string.Join(Environment.NewLine, (items ?? Array.Empty<EquivalentUrlItem>()).Select(i => i.Url));

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool ShowUrl { get; set; }
        public bool SkipCredentialConfirmationBasicAuth { get; set; }

        private T[] GetStoredValues<T>(DataEntryConnectionType dataEntryConnectionType)
        {
            var info = this.Find(dataEntryConnectionType);
            return info == null || string.IsNullOrEmpty(info.Data) ? Array.Empty<T>() : Managers.SerializationManager.LoadObjectFromString(info.Data, typeof(T[]), false, null) as T[] ?? Array.Empty<T>();
        }
    }
}
