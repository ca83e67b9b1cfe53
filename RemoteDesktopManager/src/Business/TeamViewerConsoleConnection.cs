/*
 * Settings for a web-based console connection type: the login form's control identifiers, a mode,
 * an ID and a second password kept apart from the inherited one. TeamViewerPassword is an
 * XmlIgnore view over SafeTeamViewerPassword; its setter encrypts with EncryptBasic and the key
 * from DeviceOnlyPassword and its getter decrypts, so only the encrypted form is stored.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class TeamViewerConsoleConnection : WebConnection
    {
        public TeamViewerConsoleConnection()
        {
            // SafePassword and UserName, not declared in this part, are cleared here;
            // SafeTeamViewerPassword is not set, so it starts as null, which the getter still
            // turns into empty.
            SafePassword = string.Empty;
            UserName = string.Empty;
            TeamViewerId = string.Empty;
        }

        [System.ComponentModel.DefaultValue(TeamViewerConsoleMode.Default)]
        public TeamViewerConsoleMode Mode { get; set; }

        /// <summary>
        /// Get-only overrides and constants naming the login form's controls; XmlSerializer does
        /// not write them.
        /// </summary>
        public override string PasswordControlId
        {
            get
            {
                return "Password"; //$NON-NLS-1$
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string SafeTeamViewerPassword { get; set; }

        public string SubmitControlClass
        {
            get
            {
                return "_js-submit"; //$NON-NLS-1$
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string TeamViewerId { get; set; }

        /// <summary>
        /// Virtual, so a subclass may replace how the value is read or written; here null or empty
        /// maps to empty in both directions and DecryptBasic is skipped for an unset value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public virtual string TeamViewerPassword
        {
            get
            {
                if (string.IsNullOrEmpty(SafeTeamViewerPassword)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(SafeTeamViewerPassword, DeviceOnlyPassword());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeTeamViewerPassword = string.Empty;
                    return;
                }

                SafeTeamViewerPassword = Managers.EncryptionManager.EncryptBasic(value, DeviceOnlyPassword());
            }
        }

        public override string UserNameControlId
        {
            get
            {
                return "Username"; //$NON-NLS-1$
            }
        }

        /// <summary>
        /// Shallow copy; the fields declared here are strings and an enum, so changing the clone
        /// does not change the source.
        /// </summary>
        public TeamViewerConsoleConnection Clone()
        {
            var clone = MemberwiseClone() as TeamViewerConsoleConnection;
            return clone;
        }

        /// <summary>
        /// Key for both encrypting and decrypting SafeTeamViewerPassword; the two must match.
        /// </summary>
        private static string DeviceOnlyPassword()
        {
            return "DEVICE_ONLY_PASSWORD_PLACEHOLDER";
        }
    }
}
