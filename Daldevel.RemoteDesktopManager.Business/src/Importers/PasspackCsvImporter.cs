/*
 * Handles a CSV with no header row: HasHeader is false, GetDynamicHeader names the seven
 * positional columns, and the fixed mapping refers to five of those names.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System.Web;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class PasspackCsvImporter : CsvPasswordImporter
    {
        public PasspackCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        public override bool HasHeader => false;

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping("Name", "Link", "User ID", "Password", "Notes");
        }

        protected override string[] GetDynamicHeader()
        {
            // Order decides which position each name labels, e.g. zero-based position 3 is "Link".
            return new[] { "Name", "User ID", "Password", "Link", "Tags", "Notes", "Email" };
        }
    }
}
