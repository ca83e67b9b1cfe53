using System.Xml.Serialization;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the data source's licence list shows of a licence. Each value comes from the licence's
    /// own state, so an unverified serial shows as invalid.
    /// </summary>
    public partial class DataSourceLicense
    {
        /// <summary>
        /// Whether the list shows the serial in clear; a view flag, never saved.
        /// </summary>
        [XmlIgnore]
        public bool IsRevealed { get; set; }

        /// <summary>
        /// A package groups several modules under one serial; users are assigned to it as to a
        /// product licence.
        /// </summary>
        public bool IsPackage { get; set; }

        /// <summary>
        /// The order code the licence token was issued under, handed back when it is regenerated.
        /// </summary>
        public string OSC { get; set; }

        public string LicenseDescription => string.IsNullOrEmpty(this.Description) ? this.LicenseString : this.Description;

        public string LicenseString => this.License.IsValid ? $"{this.ProductName} {this.License.ProductType}" : string.Empty;

        public string MaximumUsersLabel => this.IsUnlimited ? UIResources.lblUnlimited : this.MaximumUsers.ToString();

        public string SvgName => this.IsModule ? SvgNames.PAM : SvgNames.ApplicationRDM;

        public Image LargeImage => ImageResources.GetSvgLargeImage(this.SvgName);

        /// <summary>A licence with neither a serial nor a token.</summary>
        public bool IsEmpty => string.IsNullOrEmpty(this.Serial) && string.IsNullOrEmpty(this.SerialJwt);

        /// <summary>Whether the licence's token verifies (see RegistrationManager.ValidateLicenseJwt).</summary>
        public bool IsValidJWT => !string.IsNullOrEmpty(this.SerialJwt) && RegistrationManager.ValidateLicenseJwt(this.SerialJwt);

        public string ProductDescription => string.IsNullOrEmpty(this.Name) ? this.LicenseString : this.Name;

        /// <summary>
        /// A serial still being typed: empty, or with the input mask's placeholders ('_') left in it.
        /// </summary>
        public static bool IsIncompleteSerial(string serial)
        {
            return string.IsNullOrEmpty(serial) || serial.Contains('_');
        }

        public string GetCalculatedDescription()
        {
            return this.LicenseDescription;
        }

        public string GetActiveUsersString()
        {
            return (this.ActiveUsersCount ?? this.GetActiveUserCount()).ToString();
        }

        public Image GetStatusImage()
        {
            if (this.IsExpired)
            {
                return ImageResources.StatusExpiredSmall;
            }

            if (!this.IsValid)
            {
                return ImageResources.ErrorSmall;
            }

            return this.ExpiringSoon || this.IsMaximumUsersReached() ? ImageResources.StatusWarningSmall : ImageResources.StatusSuccessSmall;
        }

        public string GetStatusImageToolTip()
        {
            if (this.IsExpired)
            {
                return UIResources.lblExpired;
            }

            if (!this.IsValid)
            {
                return UIResources.Error;
            }

            return this.ExpiringSoon ? UIResources.lblExpiring : UIResources.lblLicense;
        }
    }
}
