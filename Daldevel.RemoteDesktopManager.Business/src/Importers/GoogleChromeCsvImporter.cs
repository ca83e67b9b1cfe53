/*
 * Maps a password CSV onto fixed lowercase column names: name, url, username and password, plus an
 * empty last name. The header passed in is ignored, so every file gets the same mapping.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class GoogleChromeCsvImporter : CsvPasswordImporter
    {
        public GoogleChromeCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping("name", "url", "username", "password", string.Empty);
        }
    }
}
