/*
 * Declares six empty subclasses in the Client.Scaffolds namespace, each marked with the MetaData
 * attribute and each deriving from the business type of the same name. Each adds only a
 * parameterless constructor that does nothing beyond the base constructor, so every property and
 * behaviour comes from the base class. The attribute and the local namespace are the only
 * differences from the base types.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    [MetaData]
    public class TeamViewerConnection : Daldevel.RemoteDesktopManager.Business.TeamViewerConnection
    {
        public TeamViewerConnection()
        {
        }
    }

    [MetaData]
    public class ToolConnection : Daldevel.RemoteDesktopManager.Business.ToolConnection
    {
        public ToolConnection()
        {
        }
    }

    [MetaData]
    public class CmdConnection : Daldevel.RemoteDesktopManager.Business.CmdConnection
    {
        public CmdConnection()
        {
        }
    }

    [MetaData]
    public class S3ConnectionDataSource : Daldevel.RemoteDesktopManager.Business.DataSources.S3ConnectionDataSource
    {
        public S3ConnectionDataSource()
        {
        }
    }

    [MetaData]
    public class PuttyConnection : Daldevel.RemoteDesktopManager.Business.PuttyConnection
    {
        public PuttyConnection()
        {
        }
    }

    [MetaData]
    public class VNCConnection : Daldevel.RemoteDesktopManager.Business.VNCConnection
    {
        public VNCConnection()
        {
        }
    }
}
