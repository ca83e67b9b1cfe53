using System.Net;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A Duo API reply as DuoManager reads it: each reply class maps its own JSON and carries the HTTP
    /// status, which is no data member and is set by DuoManager after the call.
    /// </summary>
    public interface BaseDuoJson
    {
        HttpStatusCode HttpStatusCode { get; set; }
    }
}
