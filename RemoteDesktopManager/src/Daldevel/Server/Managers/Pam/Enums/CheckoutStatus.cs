namespace Daldevel.Server.Managers.Pam.Enums
{
    public enum CheckoutStatus
    {
        Pending,
        Approved,
        Active,
        Denied,
        CheckedIn,
    }
}
