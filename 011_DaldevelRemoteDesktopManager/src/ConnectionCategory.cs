using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionCategory
    {
        RemoteConnection,
        Virtualization,
        Other,
        System,
        CloudExplorer,
        Document,
        General,
        AddOn
    }
}
