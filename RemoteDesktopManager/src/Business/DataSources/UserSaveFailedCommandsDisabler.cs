using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// For a batch of user saves: while it is alive, the current data source's security part shows
    /// no failed-save messages or failed-command warnings (DisableSaveFailedCommands); disposing it
    /// puts the flag back as it was.
    /// </summary>
    public sealed class UserSaveFailedCommandsDisabler : IDisposable
    {
        private readonly SecuritySubDataSource security;

        private readonly bool previous;

        public UserSaveFailedCommandsDisabler()
        {
            this.security = ConnectionManager.DataSource?.Security;
            if (this.security != null)
            {
                this.previous = this.security.DisableSaveFailedCommands;
                this.security.DisableSaveFailedCommands = true;
            }
        }

        public void Dispose()
        {
            if (this.security != null)
            {
                this.security.DisableSaveFailedCommands = this.previous;
            }
        }
    }
}
