
/*
 * Returns one fixed mapping whatever the header: Group, Title, URL, Username, an empty fifth name,
 * Password and Notes.
 */
namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class KeePassXCCsvImporter : CsvPasswordImporter
    {
        public KeePassXCCsvImporter(ICsvPasswordImporterExecutionContext context): base(context)
        {
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping("Group", "Title", "URL", "Username", "", "Password", "Notes");
        }
    }
}
