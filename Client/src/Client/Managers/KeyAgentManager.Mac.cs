using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Managers;

public static partial class KeyAgentManager
{
    /// <summary>
    /// macOS form of NeedKeyPassword (the GTK form, KeyAgentManager.Gtk.cs, runs KeyAgentNeedPasswordDialog).
    /// The agent calls this when a key needs a passphrase. The password sheet, run on the UI thread,
    /// names the key path, or the key info when there is no path. A cancel or an empty entry returns null.
    /// </summary>
    private static SecretString NeedKeyPassword(string keypath, string keyinfo)
    {
        return ThreadManager.InvokeAndReturn(() =>
        {
            var password = Kernel.UIService.ShowLoginPassword($"{UIResources.lblEnterPassword} {UIResources.lblFor.ToLower()} {(string.IsNullOrEmpty(keypath) ? keyinfo : keypath)}", null);

            return string.IsNullOrEmpty(password) ? null : SecretStringUtils.FromString(password);
        }, false);
    }
}
