/*
 * Wraps a Keeper vault PasswordRecord so the rest of the application can read its title, login,
 * password and uid, each falling back to an empty string when no record was given. It also finds a
 * TOTP extra field and turns its stored data into an OTPInfo, using OtpHelper's default OTPInfo
 * whenever there is none or it can't be read. Folder is kept separately and is set by callers
 * rather than taken from the record.
 */
using System;
using System.Linq;
using KeeperSecurity.Vault;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class KeeperRecord
    {
        private readonly PasswordRecord _passwordRecord;
        private FolderNode _folder;

        public KeeperRecord(PasswordRecord passwordRecord)
        {
            _passwordRecord = passwordRecord;
        }


        public bool ContainsOTP
        {
            get
            {
                // True only when the record exists and at least one extra field has type TOTP,
                // compared case-insensitively; a null record or a null field list gives false.
                if (_passwordRecord?.ExtraFields != null)
                    if (_passwordRecord.ExtraFields.Count > 0)
                        if (_passwordRecord.ExtraFields.Any(ef => string.Equals(ef.FieldType, "TOTP", StringComparison.OrdinalIgnoreCase)))
                            return true;
                return false;
            }
        }

        public FolderNode Folder
        {
            get => _folder;
            set => _folder = value;
        }

        public string Login => _passwordRecord == null ? string.Empty : _passwordRecord.Login;


        public OTPInfo OTPInfo
        {
            get
            {
                // Any failure while reading or parsing, including an error from OtpHelper, is
                // caught below and yields the default OTPInfo, so this getter does not throw.
                try
                {
                    if (!ContainsOTP)
                        return OtpHelper.GetDefaultOTPInfo();
                    // Takes the first TOTP field; its Custom dictionary must hold a "data" entry,
                    // and the string form of that value is what gets parsed.
                    var data = _passwordRecord.ExtraFields.FirstOrDefault(ef => string.Equals(ef.FieldType, "TOTP", StringComparison.OrdinalIgnoreCase));
                    if (data?.Custom == null || !data.Custom.ContainsKey("data"))
                        return OtpHelper.GetDefaultOTPInfo();
                    return OtpHelper.ParseOTPString(data.Custom["data"].ToString());
                }
                catch (Exception)
                {
                    return OtpHelper.GetDefaultOTPInfo();
                }
            }
        }

        public string Password => _passwordRecord == null ? string.Empty : _passwordRecord.Password;

        public string Title => _passwordRecord == null ? string.Empty : _passwordRecord.Title;

        public string Uid => _passwordRecord == null ? string.Empty : _passwordRecord.Uid;
    }
}
