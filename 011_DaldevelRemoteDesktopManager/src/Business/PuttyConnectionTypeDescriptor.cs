namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes PuTTY entries. Their settings stay in connection.Putty, and the sub-mode (PuttyConnectionType) picks
    /// the connector through PuttyConnectionConnectorDescriptor.
    /// </summary>
    public class PuttyConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public PuttyConnectionTypeDescriptor() : base(nameof(ConnectionType.Putty), ConnectionType.Putty, nameof(ConnectionType.Putty))
        {
            SupportEmbedded = true;
        }
    }
}
