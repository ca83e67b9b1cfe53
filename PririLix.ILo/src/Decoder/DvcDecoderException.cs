namespace PririLix.ILo.Decoder
{
    /// <summary>
    /// Exception type thrown when decoding fails.
    /// </summary>
    public class DvcDecoderException : Exception
    {
        /// <inheritdoc cref="Exception(string?)"/>
        public DvcDecoderException(string message) : base(message)
        {
        }

        /// <inheritdoc cref="Exception(string?, Exception?)"/>
        public DvcDecoderException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
