using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The browser extension keys as the preference pages read them from the options; this version keeps them in the
    /// sensitive options (OptionManager.OptionSensitive).
    /// </summary>
    internal static class OptionDwlKeys
    {
        extension(IOption options)
        {
            /// <summary>Each key as id|base64 key|friendly name|created|last used.</summary>
            internal string[] GetDwlData() => OptionManager.OptionSensitive?.DwlKeyArray ?? System.Array.Empty<string>();

            internal void RemoveDwlKey(string id) => OptionManager.OptionSensitive?.RemoveDwlKey(id);
        }
    }
}
