using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The first-run wizard's pages, each from its HTML resource (Resources/Onboarding). A page's buttons post to the
    /// wizard's script message handlers; BuildGlobalHtml then wraps the page in the shared document (style sheet,
    /// step, the post function the pages call).
    /// </summary>
    public static class OnboardingViewManager
    {
        private const string ResourcePrefix = "Daldevel.RemoteDesktopManager.Resources.Onboarding.";

        public static void BuildDataSourceSelectionPage(StringBuilder html) => AppendPage(html, "DataSourceSelection");

        public static void BuildLocalDataSourcePage(StringBuilder html) => AppendPage(html, "LocalDataSource");

        public static void BuildCloudDataSourcePage(StringBuilder html) => AppendPage(html, "CloudDataSource");

        public static void BuildTeamDataSourcePage(StringBuilder html) => AppendPage(html, "TeamDataSource");

        public static void BuildHubBusinessDataSourcePage(StringBuilder html) => AppendPage(html, "HubBusinessDataSource");

        public static void BuildBRAROVANPage(StringBuilder html) => AppendPage(html, "BRAROVAN");

        public static void BuildManageEntriesPage(StringBuilder html) => AppendPage(html, "ManageEntries");

        public static void BuildImportPage(StringBuilder html) => AppendPage(html, "ImportEntries");

        public static void BuildUISettingsPage(StringBuilder html) => AppendPage(html, "UISettings");

        /// <summary>
        /// Wraps the page already written in the shared document: the style sheet (a style block, or none), the
        /// step out of the step count, and the page.
        /// </summary>
        public static void BuildGlobalHtml(StringBuilder html, int currentStep, int stepCount, string css)
        {
            var page = html.ToString();
            html.Clear();
            html.Append(GetPage("Global")
                .Replace("{step}", currentStep.ToString())
                .Replace("{stepCount}", stepCount.ToString())
                .Replace("{css}", css ?? string.Empty)
                .Replace("{page}", page));
        }

        private static void AppendPage(StringBuilder html, string name) => html.Append(GetPage(name));

        private static string GetPage(string name) => ManifestManager.GetText(ResourcePrefix + name + ".htm") ?? string.Empty;
    }
}
