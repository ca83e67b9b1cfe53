/*
 * Turns SMB failures into user-facing messages from MsgResources. ToErrorString maps the kind of
 * SMB task that failed to a generic failure text. TryGetErrorMessage inspects an exception:
 * SMBException status codes get specific texts, and a user cancellation gets the cancelled text.
 * Any other non-null exception is logged silently and reported as an unexpected error.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.SMB;
using SMBLibrary;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class SMBHelper
    {
        
        /// <summary>
        /// Task kinds not listed below, including values added later, fall through to the
        /// unknown-failure text.
        /// </summary>
        public static string ToErrorString(this SMBTaskType resultType)
        {
            switch (resultType)
            {
                case SMBTaskType.List:
                    return MsgResources.SMBListFailed;
                case SMBTaskType.CreateDirectory:
                    return MsgResources.SMBCreateDirectoryFailed;
                case SMBTaskType.Delete:
                    return MsgResources.SMBDeleteFailed;
                case SMBTaskType.Move:
                    return MsgResources.SMBMoveFailed;
                case SMBTaskType.Copy:
                    return MsgResources.SMBCopyFailed;
                case SMBTaskType.Rename:
                    return MsgResources.SMBRenameFailed;
                case SMBTaskType.Upload:
                    return MsgResources.SMBUploadFailed;
                case SMBTaskType.Download:
                    return MsgResources.SMBDownloadFailed;
                default:
                    return MsgResources.SMBUnknownFailed;
            }
        }

        /// <summary>
        /// For any non-null exception this sets message and returns true; only a null exception
        /// returns false and leaves message unchanged. The checks run in order: SMB status first,
        /// then cancellation, then the generic fallback.
        /// </summary>
        public static bool TryGetErrorMessage(Exception e, ref string message)
        {
            if (e is SMBException smbException)
            {
                switch (smbException.Status)
                {
                    case NTStatus.STATUS_ACCESS_DENIED:
                        message = MsgResources.AccessDenied;
                        break;

                    case NTStatus.STATUS_LOGON_FAILURE:
                    case NTStatus.STATUS_WRONG_PASSWORD:
                        message = MsgResources.SMBInvalidPasswordOrLoginFailure;
                        break;
                    case NTStatus.STATUS_ACCOUNT_DISABLED:
                    case NTStatus.STATUS_ACCOUNT_LOCKED_OUT:
                    case NTStatus.STATUS_ACCOUNT_RESTRICTION:
                    case NTStatus.STATUS_ACCOUNT_EXPIRED:
                    case NTStatus.STATUS_INVALID_LOGON_HOURS:
                    case NTStatus.STATUS_INVALID_WORKSTATION:
                    case NTStatus.STATUS_PASSWORD_EXPIRED:
                    case NTStatus.STATUS_LOGON_TYPE_NOT_GRANTED:
                    case NTStatus.STATUS_PASSWORD_MUST_CHANGE:
                        // The status is formatted as its enum name; for example,
                        // STATUS_ACCOUNT_LOCKED_OUT is inserted into the account-error text.
                        message = string.Format(MsgResources.SMBUserAccountError,smbException.Status);
                        break;
                    default:
                        // Any other status, such as STATUS_OBJECT_NAME_NOT_FOUND, is inserted into
                        // the generic internal-error text.
                        message = string.Format(MsgResources.InternalError, smbException.Status);
                        break;
                }
                

                return true;
            }

            if (e is SMBUserCancelledException)
            {
                message = MsgResources.TheRequestHasBeenCancelled;
                return true;
            }

            if (e != null)
            {
                // Only this fallback branch logs the exception.
                LogManager.LogSilentError(e);
                message = MsgResources.AnUnexpectedErrorOccured;
                return true;
            }

            return false;
        }
    }
}
