/*
 * Pairs a repository access request with the PAM role type to grant; both are settable so a prompt
 * can fill them.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRepositoryAccessRequestEntityResult
    {
        RepositoryAccessRequestEntity Request { get; set; }

        PamRoleType PamRoleToGrant { get; set; }
    }
}
