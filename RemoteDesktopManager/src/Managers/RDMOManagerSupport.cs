using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The support message the log, diagnostic and profiling views send through the online service.
    /// </summary>
    internal static class RDMOManagerSupport
    {
        extension(RDMOManager)
        {
            /// <summary>Hands on to CloudManager.SendSupportMessage: true once the message was sent.</summary>
            internal static bool SendSupportMessage(string subject, string message, bool includeInfo = true, List<RDMOEmailAttachment> attachments = null)
                => CloudManager.SendSupportMessage(subject, message, includeInfo, attachments);
        }
    }
}
