/*
 * Fifteen named dashboard view options, with implicit values counting up from zero.
 */
namespace Client.Enums;

public enum DashboardViewsOption
{
    OVERVIEW,
    ROOT_OVERVIEW,
    ADMINISTRATION,
    DOCUMENTATION,
    ATTACHMENTS,
    MACRO_SCRIPT_TOOLS,
    MANAGEMENT_TOOLS,
    ASSET,
    LOGS,
    RECORDINGS,
    PERMISSIONS,
    REFERENCED_BY,
    ENTRIES,
    PASSWORD_LIST,
    PAM_VAULT_ROOT
}
