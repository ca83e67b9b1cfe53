/*
 * Names the views a dashboard can show. Members number from zero in declared order, and
 * UNSUPPORTED is last.
 */
namespace Client.Enums
{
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
        PAM_VAULT_ROOT,
        UNSUPPORTED
    }
}
