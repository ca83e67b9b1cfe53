using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Onboarding;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        private static OnboardingData onboardingData;

        /// <summary>
        /// What the first-run wizard chose, set when it finishes. The entries it imported are added to the data
        /// source it set up once that data source is opened.
        /// </summary>
        public static OnboardingData OnboardingData
        {
            get => onboardingData;
            set
            {
                onboardingData = value;
                DataSourceManager.DataSourceChanged += AddOnboardingConnections;
            }
        }

        private static void AddOnboardingConnections(object sender, DataSourceChangedEventArgs e)
        {
            if (e.DataSource?.ID != OnboardingData.DatasourceID)
            {
                return;
            }

            DataSourceManager.DataSourceChanged -= AddOnboardingConnections;

            if (!OnboardingData.ImportedConnections.IsNullOrEmpty())
            {
                AddConnections(e.DataSource, OnboardingData.ImportedConnections.ToList());
            }
        }
    }
}
