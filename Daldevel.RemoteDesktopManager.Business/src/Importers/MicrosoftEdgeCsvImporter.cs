/*
 * Uses the same mapping for every file, ignoring its header: lowercase name, url, username and
 * password, then an empty name.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class MicrosoftEdgeCsvImporter : CsvPasswordImporter
    {
        public MicrosoftEdgeCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping("name", "url", "username", "password", string.Empty);
        }
    }
}
