/*
 * Lists the actions a dashboard can trigger, such as session, VPN, check-out, viewing, copying,
 * document, navigation and entry-creation actions. No member has an explicit value, so each one's
 * number is its position from zero (EXECUTE is 0, CONNECT is 1). Inserting or reordering members
 * changes the numbers of every member after it.
 */
namespace Client.Enums
{
    public enum DashboardActionType
    {
        EXECUTE,
        CONNECT,
        OPEN_SESSION,
        RUN_MACRO,
        RUN_MACRO_IN_PREVIOUS_WINDOW,
        DIRECT_NO_JUMP,
        CLOSE_SESSION,
        OPEN_WITHOUT_VPN,
        OPEN_VPN,
        CLOSE_VPN,
        APPROVE,
        PENDING_CHECKOUTS,
        CHECK_IN,
        CHECK_OUT,
        GRANT_CHECK_OUT,
        VIEW,
        VIEW_DOCUMENT,
        VIEW_SCRIPT,
        VIEW_OTP,
        VIEW_PASSWORD,
        COPY_CUSTOM_1,
        COPY_CUSTOM_2,
        COPY_CUSTOM_3,
        COPY_CUSTOM_FIELD_1,
        COPY_CUSTOM_FIELD_2,
        COPY_CUSTOM_FIELD_3,
        COPY_USERNAME,
        COPY_PASSWORD,
        COPY_OTP,
        COPY_SERIAL,
        COPY_USERNAME_PASSWORD,
        COPY_DOMAIN,
        NAVIGATE_URL,
        UPDATE_DOCUMENT,
        SAVE_DOCUMENT_AS,
        REVOKE_TEMPORARY_ACCESS,
        SELECT_ENTRY_IN_NAVIGATION_PANE,
        CANCEL_REQUEST,
        REFRESH,
        SWITCH_TO_CONNECTON_REPOSITORY,
        SELECT_AND_OPEN,
        SELECT_CONNECTION_VAULT,
        ADD_ENTRY,
        ADD_SESSION,
        ADD_FOLDER,
        ADD_DATA_ENTRY,
        ADD_CREDENTIALS,
        ADMIN_VAULT_SETTINGS,
        ADMIN_SYSTEM_SETTINGS,
        PROPERTIES,
    }
}
