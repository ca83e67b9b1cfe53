using System;

namespace Daldevel.RemoteDesktopManager.Business.Onboarding
{
    /// <summary>
    /// What the first-run wizard chose: the data source, the entries it imported and whether it set the UI options.
    /// </summary>
    public class OnboardingData
    {
        public Guid DatasourceID { get; set; }

        public Connection[] ImportedConnections { get; set; }

        public bool UIOptionsChanged { get; set; }
    }
}
