using System.Security;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's options, reached through BusinessManager.OptionService: reads and
    /// writes the application options.
    /// </summary>
    public class BusinessOptionService
    {
        /// <summary>
        /// The application password, held in memory only while the application is unlocked.
        /// </summary>
        public SecureString ApplicationPassword { get; set; }

        public bool ApplicationPasswordEncrypt => OptionManager.Options.ApplicationPasswordEncrypt;

        public string EncryptionInfo
        {
            get => OptionManager.Options.EncryptionInfo;
            set => OptionManager.Options.EncryptionInfo = value;
        }

        public int NotificationExpiringDays => OptionManager.Options.NotificationExpiringDays;

        public bool IsProfilerLevel(ProfilerLevel level) => ProfileManager.IsProfilerLevel(level);
    }
}
