/*
 * Carries a connection data source, a configured flag and configuration text; subclasses can
 * change the flag and text, and can override Persist to save them.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityProviderConfigurationResult
    {
        public SecurityProviderConfigurationResult(IConnectionDataSource dataSource, bool isConfigured, string configuration)
        {
            DataSource = dataSource;
            this.IsConfigured = isConfigured;
            Configuration = configuration;
        }

        /// <summary>
        /// Set only by this class's constructor, unlike the two properties below.
        /// </summary>
        public IConnectionDataSource DataSource { get; private set; }

        public string Configuration { get; protected set; }
        public bool IsConfigured { get; protected set; }

        /// <summary>
        /// The base version does nothing.
        /// </summary>
        public virtual void Persist()
        {
            
        }
    }
}
