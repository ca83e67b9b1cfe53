namespace Daldevel.RemoteDesktopManager
{
    public enum VariableMode
    {
        Company,
        Computer,
        Custom,
        Customer,
        Database,
        Document,
        Domain,
        EmbeddedPlaceholder,
        Environment,
        Global,
        Group,
        Identity,
        LinkedOwner,
        Macro,
        MacroScriptTools,
        Parent,
        ParentSessionOnly,
        Session,
        Site,
        Software,
    }
}
