using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The outcome of checking a PAM account's credentials against its system.</summary>
    public class PamHeartbeatResult
    {
        public bool IsSuccessful { get; set; }

        public string Error { get; set; }

        public PamHeartbeatResult()
        {
        }

        public PamHeartbeatResult(bool isSuccessful, string error = null)
        {
            IsSuccessful = isSuccessful;
            Error = error;
        }
    }
}
