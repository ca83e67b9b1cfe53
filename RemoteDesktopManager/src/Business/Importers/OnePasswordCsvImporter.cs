namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// You may export data from 1Password as CSV 1PIF or other/unknown formats, but the only format that can be imported is the CSV version.
    /// To export as a CSV in 1Password, Go to 1Password > File > Export > Line by line, Select as CSV and click Save.
    /// </summary>
    public class OnePasswordCsvImporter : CsvPasswordImporter
    {
        /// <summary>
        /// The header row is never read, so every export gets this same fixed column mapping.
        /// </summary>
        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping(string.Empty, "title", "url", "username", "domain", "password", "note");
        }
    }
}
