using System;
using System.ComponentModel;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Public key information model, to be used with <see cref="CryptoHelper"/> to wrap a
    /// <see cref="System.Security.Cryptography.RSAParameters"/>
    /// </summary>
    [Serializable]
    [AngularModelGenerator]
    public class PublicKey
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PublicKey()
        {
            // Both values start as empty strings so that a default key serialises without nulls.
            Exponent = string.Empty;
            Modulus = string.Empty;
        }

        /// <summary>
        /// Public exponent.
        /// </summary>
        [DefaultValue("")]
        public string Exponent { get; set; }

        /// <summary>
        /// Public modulus.
        /// </summary>
        [DefaultValue("")]
        public string Modulus { get; set; }
    }
}
