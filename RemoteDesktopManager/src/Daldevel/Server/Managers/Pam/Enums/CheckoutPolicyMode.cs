namespace Daldevel.Server.Managers.Pam.Enums
{
    /// <summary>Which checkout policy a PAM provider follows: the default one, its parent's, or the policy it names.</summary>
    public enum CheckoutPolicyMode
    {
        Default,
        Inherited,
        Specific,
    }
}
