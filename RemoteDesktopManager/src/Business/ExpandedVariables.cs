namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How variables are written in an entry's fields.
    /// </summary>
    public static class ExpandedVariables
    {
        /// <summary>
        /// The character a variable starts (and ends) with.
        /// </summary>
        public const char NameStart = '$';

        /// <summary>
        /// The variable of the entry's own name.
        /// </summary>
        public const string Name = Managers.VariableManager.NameVariable;
    }
}
