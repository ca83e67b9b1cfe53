/*
 * Declares three conversion kinds: None 0, PuttyToIterm 1 and ItermToIterm 2.
 */
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionConvertionType
    {
        None,
        PuttyToIterm,
        ItermToIterm,
    }
}
