/*
 * Declares an entity type with only an empty parameterless constructor and no members.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LoginAtemptEntity
    {
        public LoginAtemptEntity()
        {
        }
    }
}
