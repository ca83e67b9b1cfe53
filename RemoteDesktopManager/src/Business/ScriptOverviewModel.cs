/*
 * Holds the data for an overview script. The model keeps a file name, script text, warnings and
 * entries. Each entry groups its rows by section and adds a custom field table, sub-connection
 * overviews and temporary access warnings.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewEntry
    {
        public OverviewRow[] AdditionalInfoRows;
        public OverviewRow[] AssetRows;
        public OverviewRow[] ConnectionRows;
        public OverviewTable CustomFieldTable;
        public OverviewRow[] GeneralRows;
        public string Image;
        public SubConnectionOverview[] SubConnectionOverviews;
        public string SubTitle;
        public TemporaryAccessWarning[] TemporaryAccessWarnings;
        public string Title;
    }

    public enum WarningStateColor
    {
        Info,
        Error,
        Warn
    }

    public class OverviewWarning
    {
        public string StateColor;
        public string StateTitle;
        public string Title;

        /// <summary>
        /// The color maps to a lowercase name; any value outside the three enum members, such as
        /// (WarningStateColor)7, falls back to "info".
        /// </summary>
        public OverviewWarning(string title, string stateTitle, WarningStateColor color)
        {
            this.Title = title;
            this.StateTitle = stateTitle;
            this.StateColor = color switch
            {
                WarningStateColor.Info => "info",
                WarningStateColor.Error => "error",
                WarningStateColor.Warn => "warn",
                _ => "info",
            };
        }
    }

    public class OverviewModel
    {
        public OverviewEntry[] Entries;
        public string FileName;
        public string Script;
        public OverviewWarning[] Warnings;
    }

    public class TemporaryAccessWarning
    {
        public string Details;
        public string Title;
    }
}
