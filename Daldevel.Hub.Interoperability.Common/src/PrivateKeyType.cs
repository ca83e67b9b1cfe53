/*
 * Lists the kinds of private key source. Six base values run from 0 to 5, and many extra names
 * alias them. Distinct values 6 to 10 are added further down. Since aliases share numbers, code
 * should compare values rather than names.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// NoKey is 0, so a value that was never set means there is no key.
    /// </summary>
    [AngularModelGenerator]
    public enum PrivateKeyType
    {
        NoKey = 0,
        File = 1,
        Data = 2,
        Link = 3,
        MyDefault = 4,
        PrivateVault = 5,
        /// <summary>
        /// None, Nothing and Undefined are other names for NoKey, so each matches a stored 0.
        /// </summary>
        None = NoKey,
        Nothing = NoKey,
        Undefined = NoKey,
        /// <summary>
        /// These four names all equal Data (2), so parsing any of them yields 2.
        /// </summary>
        CONTENT = Data,
        Text = Data,
        PrivateKeyText = Data,
        Raw = Data,
        Path = File,
        PrivateKeyFile = File,
        Connection = Link,
        PrivateKeyConnection = Link,
        UsePrivateKeyConnection = Link,
        /// <summary>
        /// This is a distinct value, 10, though it sits among aliases; the next free number is 11.
        /// </summary>
        IdentityFromCredential = 10,
        Repository = Link,
        MyPersonalKey = MyDefault,
        MyPersonalPrivateKey = MyDefault,
        UseMyPersonalPrivateKey = MyDefault,
        PrivateKeyPersonalVault = PrivateVault,
        UserVault = PrivateVault,
        UserVaultPrivateKeyConnection = PrivateVault,
        Vault = PrivateVault,
        /// <summary>
        /// Values 6 to 9 are distinct members, and OpenSSHFormat is the only alias among them,
        /// equal to 7.
        /// </summary>
        IdentityFromSearch = 6,
        OpenSSH = 7,
        OpenSSHFormat = OpenSSH,
        UnlockedPrivateKey = 8,
        UsePrivateKeyConnectionAndPassphrase = 9,
    }
}
