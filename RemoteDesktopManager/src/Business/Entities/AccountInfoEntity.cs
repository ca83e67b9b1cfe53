namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The signed-in online account's owner.</summary>
    public class AccountInfoEntity
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
