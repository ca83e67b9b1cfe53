namespace Daldevel.Hub.Interoperability.Exceptions
{
    /// <summary>
    /// Exception which occurs when the given lucid tokens are invalid.
    /// </summary>
    public class LucidTokensIsInvalidHubException : HubException
    {
        /// <summary>
        /// Creates a new LucidTokensIsInvalid Hub Exception with an optional message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        public LucidTokensIsInvalidHubException(string message = "Invalid lucid tokens") : base(message)
        {
            // The message is reused as the detailed message, so both properties carry the same
            // text.
            DetailedMessage = message;
        }
    }
}
