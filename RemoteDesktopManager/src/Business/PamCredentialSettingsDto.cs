using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The just-in-time elevation a checkout of an account asks for; the subclasses add the directory's settings.</summary>
    public class PamCredentialSettingsDto
    {
        public Daldevel.Server.Managers.Pam.Enums.PamCredentialType CredentialType { get; set; }
    }
}
