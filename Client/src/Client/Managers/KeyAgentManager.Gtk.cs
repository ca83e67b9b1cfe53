using Daldevel.Protocols;
using Client.Windows.KeyAgent;

namespace Client.Managers;

public static partial class KeyAgentManager
{
    /// <summary>
    /// The agent calls this when a key needs a passphrase. The dialog shows the key path, or the
    /// key info when there is no path. Any response other than Ok returns null.
    /// </summary>
    private static SecretString NeedKeyPassword(string keypath, string keyinfo)
    {
        using KeyAgentNeedPasswordDialog winPassword = new(string.IsNullOrEmpty(keypath) ? keyinfo : keypath);

        return winPassword.Run() == (int)Gtk.ResponseType.Ok ? winPassword.Password : null;
    }
}
