/*
 * Configures the base CSV importer for a four-column layout, mapping Software to the group,
 * Version to the name, RegistrationName to the URL slot and Serial to the user-name slot.
 */
namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class SerialCsvImporter : CsvPasswordImporter
    {
        public SerialCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        public override bool HasHeader => true;

        protected override string[]? GetDynamicHeader()
        {
            return ["Software", "Version", "RegistrationName", "Serial"];
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            // There is no password or domain column, so both names are empty and the description
            // name is null.
            return new CsvImportMapping(
                groupFieldName: "Software",
                nameFieldName: "Version",
                urlFieldName: "RegistrationName",
                userNameFieldName: "Serial",
                domainFieldName: string.Empty,
                passwordFieldName: string.Empty,
                descriptionFieldName: null);
        }
    }
}
