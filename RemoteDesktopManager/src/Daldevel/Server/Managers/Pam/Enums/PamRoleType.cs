namespace Daldevel.Server.Managers.Pam.Enums
{
    /// <summary>
    /// The PAM role granted with a vault access request. None, NoRole and the server's
    /// RDM_PAM_ROLE_SERVER_NONE are the same "no role" value.
    /// </summary>
    public enum PamRoleType
    {
        Unknown = -1,
        None = 0,
        NoRole = None,
        RDM_PAM_ROLE_SERVER_NONE = None,
        sys_engine = 1,
        web_all = 2,
    }
}
