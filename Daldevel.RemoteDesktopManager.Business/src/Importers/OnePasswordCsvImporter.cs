/*
 * Uses the same mapping for every file whatever its header: an empty first name, then title, url,
 * username, domain, password and note.
 */
using System.Web;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class OnePasswordCsvImporter : CsvPasswordImporter
    {
        public OnePasswordCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping(string.Empty, "title", "url", "username", "domain", "password", "note");
        }
    }
}
