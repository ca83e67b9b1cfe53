using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for a MongoDB server, stored under the MongoDB type value (its settings editor names it).
    /// </summary>
    public class MongoDBPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public MongoDBPamProviderTypeDescriptor() : base("MongoDB PAM Provider", PamConnectionType.MongoDB, SvgNames.Database)
        {
        }
    }
}
