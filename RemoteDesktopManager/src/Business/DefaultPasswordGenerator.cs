namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The built-in password generator, used when no template is chosen.
    /// </summary>
    public static class DefaultPasswordGenerator
    {
        /// <summary>
        /// The ID a password complexity takes when it is the built-in generator's own, written like the other
        /// reserved IDs ("&lt;&lt;Custom&gt;&gt;", "&lt;&lt;Inherited&gt;&gt;", "&lt;&lt;None&gt;&gt;").
        /// </summary>
        public const string PasswordComplexityName = "<<Default>>";
    }
}
