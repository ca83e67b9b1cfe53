/*
 * Gives each operation outcome a single integer: zero for success and negative values for
 * failures. Generic failures sit near zero, and FTP, WebDAV and SSH failures are grouped around
 * -1000, -2000 and -3000. The trailing names are aliases that share values with earlier members,
 * so comparisons through any alias behave identically. For example, Success, Ok, IO_OK and None
 * are all 0, but ToString on 0 returns just one of those names.
 */
namespace Daldevel.Protocols;

public enum CompletionCode
{
    SUCCESS = 0,
    Ok = SUCCESS,
    FAIL = -1,
    FAIL_PERMISSION_DENIED = -3,
    FAIL_OUT_OF_STORAGE_SPACE = -4,
    FAIL_FILE_DOES_EXIST = -5,
    FAIL_REACHED_LIMIT = -8,
    FAIL_PATH_DOES_NOT_EXIST = -10,
    /// <summary>
    /// END_OF_FILE is negative like the failures, so a plain "code &lt; 0" test counts it as a
    /// failure too.
    /// </summary>
    END_OF_FILE = -13,
    FAIL_HOST_NOT_FOUND = -15,
    FAIL_HOST_UNREACHABLE = -19,
    FAIL_NETWORK_DOWN = -20,
    FAIL_TIMEOUT = -21,
    FAIL_CONNECTION_RESET = -22,
    FAIL_NOT_CONNECTED = -23,
    FAIL_ABORTED = -25,
    FAIL_NOT_IMPLEMENTED = -26,
    FAIL_ALREADY_CONNECTED = -27,
    FAIL_NEED_MORE_DATA = -28,
    FAIL_FILE_TYPE_UNKNOWN = -30,
    FAIL_NEED_PASSWORD = -32,
    FAIL_BUFFER_TOO_SMALL = -33,
    FAIL_PROTOCOL_ERROR = -34,
    FTP_FAIL_BAD_REPLY = -1000,
    FTP_FAIL_LOGGIN_DENIED = -1001,
    FTP_FAIL_FILE_UNAVAILABLE = -1003,
    FTP_FAIL_SHUTTING_DOWN = -1004,
    FTP_FAIL_DATA_CONNECTION = -1005,
    FTP_FAIL_ABORTED = -1006,
    FTP_FAIL_SERVER_ERROR = -1007,
    FTP_FAIL_SERVER_FULL = -1008,
    FTP_FAIL_SYNTAX_ERROR = -1009,
    FTP_FAIL_INVALID_ARG = -1010,
    FTP_FAIL_NOT_IMPLEMENTED = -1011,
    FTP_FAIL_BAD_SEQUENCE = -1012,
    FTP_FAIL_NOT_LOGGED_IN = -1013,
    FTP_FAIL_NO_ACCOUNT = -1014,
    FTP_FAIL_PERMISSION_DENIED = -1015,
    FTP_FAIL = -1016,
    FTP_FAIL_TIMEOUT = -1017,
    FTP_FAIL_SOME_FILE_NOT_TRANSFERED = -1018,
    FTP_FAIL_ACTIVE_MODE_CONFLICT = -1019,
    FTP_FAIL_ACTIVE_MODE_DENIED = -1020,
    WEBDAV_FAIL_MOVED = -2001,
    WEBDAV_FAIL_LOCKED = -2002,
    SSH_FAIL_LOST_CONNECTION = -3001,
    SSH_FAIL_OPERATION_NOT_SUPPORTED_BY_SERVER = -3002,
    SSH_FAIL_KEY_DUPLICATE = -3004,
    SSH_FAIL_NO_ALGO = -3005,
    SSH_FAIL_NO_MATCH = -3006,
    // The names the core's data sources test the results with.
    Success = SUCCESS,
    Failure = FAIL,
    Timeout = FAIL_TIMEOUT,
    ProtocolError = FAIL_PROTOCOL_ERROR,
    ConnectionFailed = FAIL_NOT_CONNECTED,
    // The names the macOS terminal view controllers test a disconnection with (no error).
    IO_OK = SUCCESS,
    None = SUCCESS,
    // The connection closed under the session (the peer dropped it).
    ERROR_CONNECTION_CLOSED = FAIL_CONNECTION_RESET,
}

/// <summary>
/// Hands the sender and the final CompletionCode to the subscriber in a single callback.
/// </summary>
public delegate void CompletedHandler(object sender, CompletionCode code);
