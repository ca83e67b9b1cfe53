/*
 * Applies one fixed mapping to every file, with lowercase column names grouping, name, url,
 * username, password, extra and totp; the header passed in is not read.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class LastPassCsvImporter : CsvPasswordImporter
    {
        public LastPassCsvImporter(ICsvPasswordImporterExecutionContext context): base(context)
        {
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping("grouping", "name", "url", "username", "password", "extra", string.Empty, "totp");
        }
    }
}
