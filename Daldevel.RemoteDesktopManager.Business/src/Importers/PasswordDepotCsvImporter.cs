/*
 * Reads Password Depot CSV exports through the shared CSV importer, splitting fields on semicolons
 * and mapping columns by header name.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Password Depot exports use semicolons as separators.
    /// </summary>
    public sealed class PasswordDepotCsvImporter : CsvPasswordImporter
    {
        public PasswordDepotCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        public override char Separator => ';';

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            // Arguments follow the seven-column order used elsewhere: group, name, URL, user name,
            // domain, password, notes.
            return new CsvImportMapping("Category", "Description", "URL", "User Name", "Domain", "Password", "Comments");
        }
    }
}
