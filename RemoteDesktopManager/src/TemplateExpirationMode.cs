namespace Daldevel.RemoteDesktopManager
{
    public enum TemplateExpirationMode
    {
        AddDuration,
        AlwaysRenew,
        Automatic,
        Dynamic,
        ExpirationDate,
        ExpiresInPeriod,
        Immortal,
        Never,
        SettableValue,
        Static,
    }
}
