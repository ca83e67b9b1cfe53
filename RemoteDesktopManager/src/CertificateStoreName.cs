/*
 * Declares two small enums: BitsPerByte (cs7 0, cs8 1) and CertificateStoreName (My 0, WebHosting
 * 1).
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum BitsPerByte
    {
        cs7,
        cs8
    }

    public enum CertificateStoreName
    {
        My,
        WebHosting
    }
}
