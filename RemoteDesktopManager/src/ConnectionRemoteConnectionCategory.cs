/*
 * Declares three categories: Other 0, General 1 and AddOn 2.
 */
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionRemoteConnectionCategory
    {
        Other,
        General,
        AddOn
    }
}
