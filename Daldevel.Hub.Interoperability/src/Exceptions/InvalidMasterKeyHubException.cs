namespace Daldevel.Hub.Interoperability.Exceptions
{
    /// <summary>
    /// Exception which occurs when the given masterkey is invalid.
    /// </summary>
    public class InvalidMasterKeyHubException : HubException
    {
        /// <summary>
        /// Creates a new InvalidMasterKey Hub Exception with an optional message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        public InvalidMasterKeyHubException(string message = "Invalid masterkey") : base(message)
        {
            // The message is reused as the detailed message, so both properties carry the same
            // text.
            DetailedMessage = message;
        }
    }
}
