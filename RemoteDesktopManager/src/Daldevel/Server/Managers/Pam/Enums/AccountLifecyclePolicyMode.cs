namespace Daldevel.Server.Managers.Pam.Enums
{
    public enum AccountLifecyclePolicyMode
    {
        Default,
        Custom,
    }
}
