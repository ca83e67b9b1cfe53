using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The import of an export saved as JSON (the JSON import action): the entries it holds, put under the current
    /// group as the RDM file import does (ImportExportManager.GetConnectionFiles).
    /// </summary>
    public static class JsonImportManager
    {
        /// <summary>
        /// The export the file holds (null for an empty file); its entries' groups are placed under currentGroup when
        /// one is given.
        /// </summary>
        public static RDMExport Import(ConnectionEngine engine, string fileName, string currentGroup, string masterkey = null)
        {
            var export = JsonConvert.DeserializeObject<RDMExport>(File.ReadAllText(fileName));
            if (export?.Connections == null || string.IsNullOrEmpty(currentGroup))
            {
                return export;
            }

            foreach (var connection in export.Connections)
            {
                connection.Group = string.IsNullOrEmpty(connection.Group) ? currentGroup : currentGroup + "\\" + connection.Group;
            }

            return export;
        }
    }
}
