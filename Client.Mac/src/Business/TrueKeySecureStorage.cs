/*
 * Keeps the TrueKey device ID and device token in the shared application options under two fixed
 * names, so the TrueKey code can read and write them through ISecureStorage.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using PasswordManagerAccess.Common;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class TrueKeySecureStorage : ISecureStorage
    {
        public TrueKeySecureStorage()
        {
        }

        public string LoadString(string name)
        {
            // Any name other than the two known ones yields an empty string.
            string value = String.Empty;

            if (name == "TrueKeyDeviceID")
                value = OptionManager.Options.TrueKeyDeviceID;
            else if (name == "TrueKeyDeviceToken")
                value = OptionManager.Options.TrueKeyDeviceToken;

            return value;
        }

        public void StoreString(string name, string value)
        {
            if (name == "TrueKeyDeviceID")
                OptionManager.Options.TrueKeyDeviceID = value;
            else if (name == "TrueKeyDeviceToken")
                OptionManager.Options.TrueKeyDeviceToken = value;

            // Options are saved on every call, even when the name matched neither key.
            OptionManager.SaveOptions();
        }
    }
}
