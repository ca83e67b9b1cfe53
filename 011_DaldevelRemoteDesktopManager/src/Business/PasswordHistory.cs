using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password an entry held before, with who changed it and when.
    /// </summary>
    [Serializable]
    public class PasswordHistory
    {
        public bool IsRevealed { get; set; }
        public string ItemID { get; set; }
        public string LoggedModifiedBy { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// A view over ModifiedDateTimeString, which is what is stored (round-trip format).
        /// </summary>
        [XmlIgnore]
        public DateTime ModifiedDateTime
        {
            get => DateTime.TryParse(ModifiedDateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : DateTime.MinValue;
            set => ModifiedDateTimeString = value.ToString("o", CultureInfo.InvariantCulture);
        }

        public string ModifiedDateTimeString { get; set; }

        /// <summary>
        /// Whole days since the password was changed.
        /// </summary>
        [XmlIgnore]
        public int PasswordAge => (int)(DateTime.Now - ModifiedDateTime).TotalDays;

        /// <summary>
        /// A view over SafePassword, which is what is stored (encrypted).
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get => Managers.EncryptionManager.DecryptBasic(SafePassword, nameof(PasswordHistory));
            set => SafePassword = Managers.EncryptionManager.EncryptBasic(value, nameof(PasswordHistory));
        }

        public string SafePassword { get; set; }
    }
}
