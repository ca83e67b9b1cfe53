/*
 * Two independent flags for emergency access, both false until set; the class has no logic of its
 * own.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardEmergencyAccessProperties
    {
        public bool AllowEmergencyAccess {
            get;
            set;
        }

        public bool IgnoreHourlyRestrictions {
            get;
            set;
        }

        public OneIdentitySafeguardEmergencyAccessProperties()
        {
        }
    }
}
