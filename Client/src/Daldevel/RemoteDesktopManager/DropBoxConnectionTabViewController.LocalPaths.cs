using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DropBoxConnectionTabViewController
    {
        /// <summary>
        /// Fills the local path popup with the personal and business sync folders of the desktop
        /// Dropbox client (its ~/.dropbox/info.json, as the GTK view reads it), then selects the
        /// path chosen so far (the stored local path at first), adding it when it is none of them.
        /// </summary>
        private void LoadLocalPaths()
        {
            string localPath = string.IsNullOrEmpty(cbLocalPath.TitleOfSelectedItem) ? ConnectionDataSource?.LocalPath : cbLocalPath.TitleOfSelectedItem;
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string dropBoxSettings = Path.Combine(home, ".dropbox", "info.json");
            cbLocalPath.RemoveAllItems();

            try
            {
                if (File.Exists(dropBoxSettings))
                {
                    JObject dropboxInfo = JObject.Parse(File.ReadAllText(dropBoxSettings));
                    foreach (string account in new[] { "personal", "business" })
                    {
                        string path = dropboxInfo[account]?["path"]?.Value<string>();
                        if (!string.IsNullOrEmpty(path))
                        {
                            cbLocalPath.AddItem(path.Replace("~", home, StringComparison.Ordinal));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A malformed settings file only loses the suggestions.
                LogManager.LogSilentError(e);
            }

            if (!string.IsNullOrEmpty(localPath))
            {
                if (cbLocalPath.IndexOfItem(localPath) < 0)
                {
                    cbLocalPath.AddItem(localPath);
                }

                cbLocalPath.SelectItem(localPath);
            }
        }
    }
}
