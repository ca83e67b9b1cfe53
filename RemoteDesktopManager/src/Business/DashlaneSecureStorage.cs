/*
 * Secure storage that ignores the key name. Every load returns the single DashlaneDeviceUKI
 * option, and every store overwrites it and saves the options at once.
 */
using Daldevel.RemoteDesktopManager.Managers;
using PasswordManagerAccess.Common;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashlaneSecureStorage : ISecureStorage
    {
        public string LoadString(string name)
        {
            return OptionManager.Options.DashlaneDeviceUKI;
        }

        public void StoreString(string name, string value)
        {
            OptionManager.Options.DashlaneDeviceUKI = value;
            OptionManager.SaveOptions(false);
        }
    }
}
