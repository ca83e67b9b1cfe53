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
        public virtual SecureString ApplicationPassword { get; set; }

        public virtual bool ApplicationPasswordEncrypt => OptionManager.Options.ApplicationPasswordEncrypt;

        public virtual string EncryptionInfo
        {
            get => OptionManager.Options.EncryptionInfo;
            set => OptionManager.Options.EncryptionInfo = value;
        }

        public virtual int NotificationExpiringDays => OptionManager.Options.NotificationExpiringDays;

        public virtual bool IsProfilerLevel(ProfilerLevel level) => ProfileManager.IsProfilerLevel(level);
    }
}
