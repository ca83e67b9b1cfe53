namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where an entry made from a template takes its port.
    /// </summary>
    public enum TemplatePortSource
    {
        NotOverridable,
        DefaultForType,
    }
}
