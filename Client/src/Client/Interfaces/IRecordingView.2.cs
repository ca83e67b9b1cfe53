using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Client.Interfaces
{
    /// <summary>
    /// View that plays back or records a session; it takes the connection result and its container
    /// from outside.
    /// </summary>
    public interface IRecordingView
    {
        /// <summary>
        /// Gets or sets the <see cref="EmbeddedConnectionResult"/> used by the <see cref="IRecordingView"/>
        /// </summary>
        EmbeddedConnectionResult ConnectionResult { get; set; }

        /// <summary>
        /// If <see cref="IRecordingView"/> is attached to a container <see cref="IFormConnectionContainer"/> is specified for usage
        /// </summary>
        IFormConnectionContainer EmbeddedContainer { get; set; }
    }
}
