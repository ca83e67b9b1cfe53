namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether variables are replaced in documentation; Default and Inherited take the parent's choice.
    /// </summary>
    public enum DocumentationVariableSupport
    {
        Default,
        Yes,
        No,
        None = No,
        Inherited,
    }
}
