namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A private key as an entry or a credential hands it to a session: inline data or a file,
    /// with its pass phrase, or a credential entry that holds it.
    /// </summary>
    public class DataPrivateKey
    {
        public string PrivateKeyConnectionID { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyOverrideDomain { get; set; }

        public string PrivateKeyOverridePassword { get; set; }

        public string PrivateKeyOverrideUsername { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        /// <summary>
        /// Name looked up in the user's vault when the key comes from there.
        /// </summary>
        public string PrivateKeySearchString { get; set; }

        /// <summary>The private key given by a dynamic (variable) value, and its description.</summary>
        public string PrivateKeyDynamicValue { get; set; } = string.Empty;

        public string PrivateKeyDynamicDescription { get; set; } = string.Empty;

        /// <summary>
        /// True when both keys hold the same values (two nulls are equal).
        /// </summary>
        public static bool IsEqual(DataPrivateKey x, DataPrivateKey y)
        {
            if (x is null || y is null)
                return x is null && y is null;

            return x.PrivateKeyConnectionID == y.PrivateKeyConnectionID && x.PrivateKeyData == y.PrivateKeyData && x.PrivateKeyFileName == y.PrivateKeyFileName
                && x.PrivateKeyOverrideDomain == y.PrivateKeyOverrideDomain && x.PrivateKeyOverridePassword == y.PrivateKeyOverridePassword
                && x.PrivateKeyOverrideUsername == y.PrivateKeyOverrideUsername && x.PrivateKeyPassPhrase == y.PrivateKeyPassPhrase
                && x.PrivateKeyPromptForPassPhrase == y.PrivateKeyPromptForPassPhrase && x.PrivateKeyType == y.PrivateKeyType
                && x.PrivateKeySearchString == y.PrivateKeySearchString;
        }
    }
}
