using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities;
using Daldevel.Hub.Interoperability.Entities.Security;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;
using Daldevel.Hub.Interoperability.Entities.Security.RoleModels;

namespace Daldevel.Hub.Interoperability.Tests
{
    /// <summary>
    /// Vault permissions loaded from the server, updated for a user whose role changed.
    /// </summary>
    public class HubSecurityFaultTests
    {
        [Fact]
        public void VaultSecurity_DropsAListedUserWhoseRoleNoLongerGrantsTheRight()
        {
            var listed = new AssetUserID { ID = Guid.NewGuid(), DisplayName = "ann" };
            var security = new VaultSecurityOverride([new AssetPermission("!Edit") { Users = [listed] }], []);
            var user = new HubUser(listed) { SecurityRights = new CustomRole { VaultRights = [SecurityRightDefinition.ViewRightKey] } };

            security.UpdateSecurityRights(user);

            Assert.Empty(security.Permissions[0].Users);
        }
    }
}
