using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// Implemented by view controllers that expose an embedded connection's result and container.
    /// </summary>
    public interface IRecordingViewController
    {
        EmbeddedConnectionResult ConnectionResult { get; set; }

        IFormConnectionContainer EmbeddedContainer { get; set; }

        /// <summary>
        /// The frame the recorder takes on a tick (null when the view has none to give).
        /// </summary>
        ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight);
    }
}
