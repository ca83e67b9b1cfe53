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
        /// When the password was set, where it is older than its change here (entered by hand); a
        /// view over PasswordAgeDateTimeString, which is what is stored (round-trip format).
        /// </summary>
        [XmlIgnore]
        public DateTime? PasswordAgeDateTime
        {
            get => DateTime.TryParse(PasswordAgeDateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : null;
            set => PasswordAgeDateTimeString = value?.ToString("o", CultureInfo.InvariantCulture);
        }

        public string PasswordAgeDateTimeString { get; set; }

        /// <summary>
        /// PasswordAgeDateTime as a relative "ago" text; empty without one.
        /// </summary>
        [XmlIgnore]
        public string PasswordAgo => PasswordAgeDateTime.HasValue ? Managers.HtmlExportManager.GetRowValueDateAgo(PasswordAgeDateTime.Value) : string.Empty;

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
