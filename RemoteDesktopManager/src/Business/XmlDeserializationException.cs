using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Keeps the XML text that failed to deserialize so it can be inspected after the error is
    /// caught.
    /// </summary>
    public class XmlDeserializationException : Exception
    {
        /// <summary>
        ///     Construit une nouvelle instance de <see cref="XmlDeserializationException" />
        /// </summary>
        public XmlDeserializationException() { }

        /// <summary>
        ///     Construit une nouvelle instance de <see cref="XmlDeserializationException" />
        ///     à partir d'une exception existante.
        /// </summary>
        /// <param name="message">
        ///     Message qui décrit l'exception.
        /// </param>
        /// <param name="innerException">
        ///     Exception qui a donné naissance à l'exception courante, ou référence nulle.
        /// </param>
        /// <param name="xml">
        ///     Xml passée lors de la désérialization.
        /// </param>
        public XmlDeserializationException(string message, Exception innerException, string xml) : base(message, innerException)
        {
            // Stored as given, so Xml may be null, and it stays null when the parameterless
            // constructor is used. The setter is public, so callers can also fill it in after
            // construction.
            Xml = xml;
        }

        /// <summary>
        /// Xml passée lors de la désérialization.
        /// </summary>
        public string Xml { get; set; }
    }
}
