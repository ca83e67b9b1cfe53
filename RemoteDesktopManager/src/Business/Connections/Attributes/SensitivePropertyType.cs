namespace Daldevel.RemoteDesktopManager.Business.Connections.Attributes
{
    /// <summary>
    /// What a protected value is: a password, another sensitive field, a password a manager
    /// (vault) handles, a property reference or a placeholder; None for a plain value.
    /// </summary>
    public enum SensitivePropertyType
    {
        None,
        Password,
        Sensitive,
        ManagedByManager,
        Property,
        PlaceHolder,
    }
}
