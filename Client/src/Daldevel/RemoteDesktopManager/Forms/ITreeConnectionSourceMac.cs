namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// An entry tree of the macOS front end: a tree source that is also a macOS entry source.
    /// </summary>
    public interface ITreeConnectionSourceMac : Forms.ITreeConnectionSource, Forms.IConnectionSourceMac
    {
    }
}
