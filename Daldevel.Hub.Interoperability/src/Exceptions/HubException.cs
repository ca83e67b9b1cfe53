using System;
using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Exceptions
{
    /// <summary>
    /// Master Hub Exception.
    /// </summary>
    public class HubException : Exception
    {
        /// <summary>
        /// Creates a new Hub Exception with the given message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        public HubException(string message) : base(message)
        {
            // This is set to empty rather than left null, so ToString never prints a null detail.
            DetailedMessage = string.Empty;
        }

        /// <summary>
        /// Creates a new Hub Exception with the given message and detailed message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        /// <param name="detailedMessage">The detailed more specific message to display.</param>
        public HubException(string message, string detailedMessage) : base(message)
        {
            DetailedMessage = detailedMessage;
        }

        /// <summary>
        /// Creates a new Hub Exception with the given message, detailed message and SaveResult.
        /// </summary>
        /// <param name="message">The message to display.</param>
        /// <param name="detailedMessage">The detailed more specific message to display.</param>
        /// <param name="result">The SaveResult state of the command failure.</param>
        public HubException(string message, string detailedMessage, SaveResult result) : base(message)
        {
            DetailedMessage = detailedMessage;
            // Result is only set by this constructor and the server-result constructor. Elsewhere
            // it keeps the SaveResult default value.
            Result = result;
        }

        /// <summary>
        /// Creates a new Hub Exception with a serverResult.
        /// </summary>
        /// <param name="serverResult">The serverResult.</param>
        public HubException(BaseResultEntity serverResult) : base(serverResult.ErrorMessage)
        {
            DetailedMessage = serverResult.DetailedErrorMessage;
            Result = serverResult.Result;
        }

        /// <summary>
        /// The detailed more specific message to display.
        /// </summary>
        public string DetailedMessage { get; set; }

        /// <summary>
        /// The SaveResult state of the command failure.
        /// </summary>
        public SaveResult Result { get; set; }

        /// <summary>
        /// The SaveResult and DetailedMessage to display.
        /// </summary>
        /// <returns>String representation of this exception.</returns>
        public override string ToString()
        {
            // The base message is left out, so the string shows only the result and the detail,
            // for example "Error : Vault not found".
            return $"{Result} : {DetailedMessage}";
        }
    }
}
