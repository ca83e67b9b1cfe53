/*
 * Builds plain-text shortcut help with one "Text: keys" line per entry in
 * ShortcutManager.Shortcuts. Shortcuts whose key string is null or empty are skipped.
 */
namespace Daldevel.RemoteDesktopManager.Services;

using System.Text;
using Client.Managers;
using Daldevel.RemoteDesktopManager.Business;

public class ShortcutService : IShortcutService
{
    public string ServiceName => "ShortcutService";
    
    public string GenerateHelp()
    {
        StringBuilder help = new StringBuilder();

        foreach (var shortcut in ShortcutManager.Shortcuts)
        {
            string itemKeys = shortcut.GetKeysString();

            if (!string.IsNullOrEmpty(itemKeys))
            {
                help.AppendLine($"{shortcut.Text}: {itemKeys}");
            }
        }

        return help.ToString();
    }
}
