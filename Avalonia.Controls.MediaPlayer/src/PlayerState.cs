/// <summary>
/// Lifecycle of a media backend. The guards compare states by order: a source is accepted from
/// SourceSelected up to, but not including, Error; volume and source changes apply from Initialized
/// up to, but not including, Loading; release is allowed from Ready through Completed. Completed is
/// the Closed state a backend reaches at the end of the media.
/// </summary>
internal enum PlayerState
{
    Untouched,
    Initializing,
    SourceSelected,
    Initialized,
    Preparing,
    Prepared,
    Ready,
    Playing,
    Paused,
    Stopped,
    Closed,
    Completed = Closed,
    Loading,
    Error,
    Releasing,
    Uninitializing,
    Closing
}
