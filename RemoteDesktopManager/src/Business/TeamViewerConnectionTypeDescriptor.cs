namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes TeamViewer entries. The front end registers an external connector and a settings editor for it. The
    /// tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class TeamViewerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public TeamViewerConnectionTypeDescriptor() : base(nameof(ConnectionType.TeamViewer), ConnectionType.TeamViewer, nameof(ConnectionType.TeamViewer))
        {
            SupportExternal = true;
        }
    }
}
