namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class PamUserSummary
    {
        public PamUserSummary(Entities.UserEntity user) : this(user.UserAccount.FullName, user.ID, user.Display)
        {
        }
    }
}
