namespace Client
{
    /// <summary>
    /// Names the Passwordstate password-list tree uses for its nodes.
    /// </summary>
    public static class PasswordsTask
    {
        /// <summary>The label of the tree's root node, under which the password lists are grouped.</summary>
        public const string PASSWORD_LISTS = "Password Lists";
    }
}
