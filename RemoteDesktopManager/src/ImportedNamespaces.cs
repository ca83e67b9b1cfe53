// Namespaces of the maker's libraries that some files import without using any of their types;
// declared here so those imports resolve.

namespace Daldevel.Platform
{
}

namespace Daldevel.Analytics.Sdk
{
}

namespace Daldevel.Svn
{
}

namespace Services.Commands
{
}

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.Common
{
}

namespace Daldevel.Hub.Framework.ApiClient.Models
{
}

namespace Daldevel.Hub.Framework.Core.Pedm
{
}

namespace Daldevel.Cloud.HubApiWrapper.Model.Response
{
}

namespace Daldevel.Hub.Clients.Common
{
}

namespace Daldevel.ResourcesData
{
}
