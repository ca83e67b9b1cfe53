using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The error report the error window sends through the online service.
    /// </summary>
    internal static class RDMOManagerErrorReport
    {
        extension(RDMOManager)
        {
            /// <summary>Hands on to CloudManager.SendErrorMessage: true once the report was sent.</summary>
            internal static bool SendErrorMessage(string content, string xml, RDMOEmailAttachment[] attachments = null)
                => CloudManager.SendErrorMessage(content, xml, attachments);
        }
    }
}
