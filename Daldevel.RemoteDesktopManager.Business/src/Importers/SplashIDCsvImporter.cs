/*
 * Configures the base CSV importer for header-less files, supplying a fixed five-column header and
 * mapping its first column to the group and the rest to name, user name, password and URL.
 */
namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class SplashIDCsvImporter : CsvPasswordImporter
    {
        public SplashIDCsvImporter(ICsvPasswordImporterExecutionContext context) : base(context)
        {
        }

        public override bool HasHeader => false;

        protected override string[] GetDynamicHeader()
        {
            // These names must match the mapping below exactly as spelled, including
            // "PlashIDType".
            return ["PlashIDType", "Name", "Username", "Password", "Url"];
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            return new CsvImportMapping(
                groupFieldName: "PlashIDType",
                nameFieldName: "Name",
                urlFieldName: "Url",
                userNameFieldName: "Username",
                domainFieldName: string.Empty,
                passwordFieldName: "Password",
                descriptionFieldName: null);
        }
    }
}
