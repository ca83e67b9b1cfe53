namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionUniversalCategory
    {
        None,
        Undefined,
        Credential,
        CreditCard,
        Document,
        EmbeddedControl,
        Favorite,
        Folder,
        General,
        Group,
        Host,
        Inventory,
        Misc,
        MultiFactorAuthenticators,
        Remote,
        RemoteControl,
        SecureNote,
        Terminal,
        Tool,
    }
}
