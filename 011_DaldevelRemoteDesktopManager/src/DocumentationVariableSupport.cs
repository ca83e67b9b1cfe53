namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether variables are replaced in documentation; Default (Inherited) takes the parent's choice.
    /// </summary>
    public enum DocumentationVariableSupport
    {
        Default,
        Yes,
        No,
        None = No,
        Inherited = Default,
    }
}
