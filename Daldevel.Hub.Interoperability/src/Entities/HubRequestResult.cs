using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Entities
{
    /// <summary>
    /// Represents the data structure for a RequestResult when performing actions with a Hub instance.
    /// </summary>
    public class HubRequestResult<T>
    {
        /// <summary>
        /// An user friendly string containing information about the command's result message.
        /// </summary>
        public string Message { get; internal set; } = string.Empty;

        /// <summary>
        /// A more specific string containing information about the command's result message.
        /// </summary>
        public string DetailedMessage { get; set; } = string.Empty;

        /// <summary>
        /// Whether or not the request was successful or not.
        /// </summary>
        public bool Success { get; internal set; } = false;

        /// <summary>
        /// Optional data from the command.
        /// </summary>
        public T Data { get; internal set; }

        /// <summary>
        /// The SaveResult state of the command.
        /// </summary>
        public SaveResult Result { get; set; }
    }
}
