using System;
using System.Collections.Generic;


namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Two-factor login details sent to the login screen, covering both the Duo fields and the
    /// one-time password fields.
    /// </summary>
    public class TwoFactorEntity
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public TwoFactorEntity()
        {

        }
        /// <summary>
        /// A list of duo device
        /// </summary>
        public List<DuoDevice> DuoDevices { get; set; }
        /// <summary>
        /// A URL to enrol user for duo
        /// </summary>
        public String DuoEnrollUrl { get; set; }
        /// <summary>
        /// Flag to check if the duo login has been allow
        /// </summary>
        public bool DuoIsAllow { get; set; }
        /// <summary>
        /// Flag to check if the duo login has been deny
        /// </summary>
        public bool DuoIsDeny { get; set; }
        /// <summary>
        /// Check if the user is enroled
        /// </summary>
        public Boolean DuoIsNotEnroled { get; set; }
        /// <summary>
        /// flag to check if the duo connection is troubling
        /// </summary>
        public bool DuoIsUnableToConnect { get; set; }
        /// <summary>
        /// Email use have acess to for the TOTP. Normally the data source server email.
        /// </summary>
        public String Email { get; set; }
        /// <summary>
        /// Phone associate in the time base one time password
        /// </summary>
        public String Phone { get; set; }
        /// <summary>
        /// QRCode URL for the TOTP
        /// </summary>
        public String QRCodeUrl { get; set; }
        /// <summary>
        /// Secret key to check if the TOTP is valid with the user typed code
        /// </summary>
        public String SecretKey { get; set; }
        /// <summary>
        /// The specify two factor authentication type for the login screen
        /// </summary>
        public TwoFactorAuthenticationType TwoFactorAuthenticationType { get; set; }
        /// <summary>
        /// Username def.
        /// </summary>
        public String UserName { get; set; }

    }
}
