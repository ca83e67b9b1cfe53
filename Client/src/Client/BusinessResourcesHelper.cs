/*
 * Exposes the BusinessResources culture and resource manager through BaseResourceHelper, as one
 * shared instance.
 */
using System.Resources;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    public class BusinessResourcesHelper : BaseResourceHelper
    {
        /// <summary>
        /// The private constructor leaves SharedHelper as the only way to get an instance.
        /// </summary>
        BusinessResourcesHelper()
        {
        }

        static BusinessResourcesHelper sharedHelper;

        public static BusinessResourcesHelper SharedHelper
        {
            get
            {
                // The instance is created on first access and reused after that.
                if (sharedHelper == null)
                {
                    sharedHelper = new BusinessResourcesHelper();
                }

                return sharedHelper;
            }
        }

        public override CultureInfo Culture { get { return BusinessResources.Culture; } }
        public override ResourceManager ResourceManager { get { return BusinessResources.ResourceManager; } }
    }
}
