using Daldevel.RemoteDesktopManager.Business;

namespace Client.Controls;

/// <summary>
/// The key a PrivateKeyView edits.
/// </summary>
public class PrivateKeyModel
{
    public PrivateKeyModel(DataPrivateKey dataPrivateKey)
    {
        DataPrivateKey = dataPrivateKey;
    }

    public DataPrivateKey DataPrivateKey { get; }
}
