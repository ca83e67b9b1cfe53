/*
 * Holds the client name, version and password text for a login, each starting as empty text so
 * none is null on a new instance.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LoginParameterEntity
    {
        public LoginParameterEntity()
        {
            this.Client = string.Empty;
            this.Version = string.Empty;
            this.SafePassword = string.Empty;
        }

        [DefaultValue("")]
        public string Client { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string Version { get; set; }
    }
}
