using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Kind of item the add-entry command creates.
    /// </summary>
    public enum AddConnectionType
    {
        Default,
        Session,
        Credentials,
        Group,
        DataEntry,
        Document,
        Contact,
        SessionTool,
        Import,
        LoginWeb
    }
}
