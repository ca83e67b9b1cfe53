/*
 * Add-entry feature that builds a Connection of its type and subtype on first read.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class CustomAddFeatureAction : FeatureAction
{
    // Fields
    private Connection connection;

    // Constructor
    public CustomAddFeatureAction()
    {
        // Off by default; an object initializer runs after this and can turn it back on.
        IsSupported = false;
    }

    // Properties
    public Connection Connection
    {
        get
        {
            Connection result;
            // Cached on first read, so later changes to ConnectionType or ConnectionSubType do not
            // reach it.
            if ((object)(result = connection) == null)
            {
                Connection newConnection = new Connection();
                newConnection.ConnectionType = this.ConnectionType;
                newConnection.ConnectionSubType = ConnectionSubType;
                this.connection = newConnection;
                result = newConnection;
            }
            return result;
        }
    }
    public string ConnectionSubType { get; set; }

    public Daldevel.RemoteDesktopManager.ConnectionType ConnectionType { get; set; }
}
