/*
 * Maps a password CSV with fixed lowercase names url, username and password, leaving the first and
 * last names empty; the header passed in is ignored.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class MozillaFirefoxCsvImporter : CsvPasswordImporter
    {
        public MozillaFirefoxCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping(string.Empty, "url", "username", "password", string.Empty);
        }
    }
}
