namespace Daldevel.RemoteDesktopManager.Business.Passwords
{
    /// <summary>
    /// Character lists the password generator leaves out.
    /// </summary>
    public static class Definitions
    {
        /// <summary>Characters easily mistaken for one another.</summary>
        public const string LookAlike = "O0oIl1|";

        /// <summary>Characters a pattern never produces: controls and whitespace other than the space.</summary>
        public const string InvalidPasswordSymbols = "\0\t\r\n\v\f";
    }
}
