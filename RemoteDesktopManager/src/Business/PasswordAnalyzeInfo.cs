/*
 * Exposes one connection's password facts for an analysis list: strength, pwned status, how often
 * the same password appears, age and expiration, plus the same strength and pwned checks for a
 * separately set VPN password. Each costly value is computed on first read and cached in a
 * nullable field; the host password itself is fetched once from the connection service unless a
 * constructor supplied it. Update swaps the connection and clears the main password caches so the
 * next reads recompute against the new connection.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordAnalyzeInfo
    {
        private int? _passwordStrength;
        private SecureString _password;
        private bool _passwordRetrieved;
        private int? _passwordVpnStrength;
        private SecureString _passwordVpn;
        private bool? _pwnedPasswordVpn;
        private Connection _connection;
        private string _hostVpn;
        private bool? _pwnedPassword;
        /// <summary>
        /// Maps the hash code of a password's text to its occurrence count; replaced by the
        /// caller's dictionary when the password constructor gets a non-empty password.
        /// </summary>
        private readonly Dictionary<int, int> _passwordModificationDateDic = new Dictionary<int, int>();
        private int? _passwordApearance;

        public PasswordAnalyzeInfo(Connection connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// Shown under the given name, the strength rated by the given evaluator (with its strength method) instead
        /// of the security service.
        /// </summary>
        public PasswordAnalyzeInfo(Connection connection, string name, IBusinessPasswordEvaluator evaluator) : this(connection)
        {
            _name = name;
            _evaluator = evaluator;
        }

        private readonly string _name;
        private readonly IBusinessPasswordEvaluator _evaluator;

        public PasswordAnalyzeInfo(Connection connection, SecureString password, Dictionary<int, int> passOccurance) : this(connection)
        {
            // An empty password leaves _passwordRetrieved false and the dictionary empty, so the
            // password is later fetched from the connection and Appearance yields null.
            if (StringUtils.IsNullOrEmpty(password))
            {
                return;
            }

            _password = password;
            _passwordRetrieved = true;
            _passwordModificationDateDic = passOccurance;
        }

        public string Ago => Date.HasValue ? FormatManager.ToAgoString(Date.Value) : string.Empty;

        public int? Appearance
        {
            get
            {
                if (_passwordApearance.HasValue)
                {
                    return _passwordApearance.Value;
                }

                if (StringUtils.IsNullOrEmpty(_passwordSecureString))
                {
                    return null;
                }

                // Lookup goes through the string's GetHashCode, so the dictionary must have been
                // built with the same hash of the same text; a missing key returns null without
                // caching, so each later read tries again.
                if (!_passwordModificationDateDic.ContainsKey(StringUtils.FromSecureString(_passwordSecureString).GetHashCode()))
                {
                    return null;
                }

                _passwordApearance = _passwordModificationDateDic[StringUtils.FromSecureString(_passwordSecureString).GetHashCode()];
                return _passwordApearance.Value;
            }
        }

        public bool? PwnedPasswordVpn
        {
            get
            {
                if (IsPasswordVpnEmpty)
                {
                    return null;
                }

                // Only a true result is reported: a cached or fresh false becomes null, so this
                // property yields true or null. The cache can also be preset from outside through
                // PwnedPasswordVpnCache, which skips the service call.
                if (PwnedPasswordVpnCache.HasValue)
                {
                    if (!PwnedPasswordVpnCache.Value)
                    {
                        return null;
                    }
                    return PwnedPasswordVpnCache.Value;

                }
                PwnedPasswordVpnCache = BusinessManager.SecurityService.GetPasswordPwned(StringUtils.FromSecureString(_passwordVpn));

                if (!PwnedPasswordVpnCache.Value)
                {
                    return null;
                }
                return PwnedPasswordVpnCache.Value;

            }
        }

        public bool? PwnedPasswordVpnCache
        {
            get
            {
                return _pwnedPasswordVpn;
            }
            set
            {
                _pwnedPasswordVpn = value;
            }
        }

        public Connection Connection
        {
            get { return _connection; }
            private set { _connection = value; }
        }

        public DateTime? Date
        {
            get
            {
                // The first PasswordHistory entry supplies the date; with no history or no
                // connection the date is null, and Ago is then empty.
                if (Connection == null || Connection.MetaInformation.PasswordHistory.Length == 0)
                {
                    return null;
                }

                return Connection.MetaInformation.PasswordHistory[0].ModifiedDateTime;
            }
        }

        public string Description
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                return Connection.Description;
            }
        }

        public DateTime? ExpireDate
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                return Connection.MetaInformation.Expiration;
            }
        }

        public string Group
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                return Connection.Group;
            }
        }

        public string HostVpn
        {
            get
            {
                return _hostVpn;
            }
            set
            {
                _hostVpn = value;
            }
        }

        public bool IsPasswordEmpty
        {
            get { return StringUtils.IsNullOrEmpty(_passwordSecureString); }
        }

        public bool IsPasswordVpnEmpty
        {
            get { return StringUtils.IsNullOrEmpty(_passwordVpn); }
        }

        public string Name
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                // A name given to the constructor overrides the connection's formatted name, but
                // without a connection the result is still null.
                return _name ?? Connection.NameFormatted;
            }
        }

        public string PasswordStrength
        {
            get
            {
                if (!PasswordStrengthValue.HasValue)
                {
                    return null;
                }

                // The evaluator's quality string is used when an evaluator exists and returns
                // non-null; otherwise the security service rates the same value.
                return _evaluator?.GetPasswordQualityString(PasswordStrengthValue.Value) ?? BusinessManager.SecurityService.GetPasswordQualityString(PasswordStrengthValue.Value);
            }
        }

        public int? PasswordStrengthValue
        {
            get
            {
                if (_passwordStrength.HasValue)
                {
                    return _passwordStrength.Value;
                }

                // Computed once per password: with an evaluator its own strength method is used,
                // otherwise the security service's Google method estimator; Update clears this
                // cache.
                _passwordStrength = _evaluator != null
                    ? _evaluator.GetPasswordStrength(StringUtils.FromSecureString(_passwordSecureString))
                    : BusinessManager.SecurityService.EstimatePasswordWithGoogleMethod(StringUtils.FromSecureString(_passwordSecureString));
                return _passwordStrength.Value;
            }
        }

        public string PasswordStrengthVpn
        {
            get
            {
                if (!PasswordStrengthVpnValue.HasValue)
                {
                    return null;
                }

                return BusinessManager.SecurityService.GetPasswordQualityString(PasswordStrengthVpnValue.Value);
            }
        }

        public int? PasswordStrengthVpnValue
        {
            get
            {
                if (_passwordVpnStrength.HasValue)
                {
                    return _passwordVpnStrength.Value;
                }

                // The VPN strength always uses the security service, even when an evaluator was
                // supplied.
                _passwordVpnStrength = BusinessManager.SecurityService.EstimatePasswordWithGoogleMethod(StringUtils.FromSecureString(_passwordVpn));
                return _passwordVpnStrength.Value;
            }
        }

        public bool? PwnedPasswordCache
        {
            get
            {
                return _pwnedPassword;
            }
            set
            {
                _pwnedPassword = value;
            }
        }

        public bool? PwnedPassword
        {
            get
            {
                if (IsPasswordEmpty)
                {
                    return null;
                }

                if (PwnedPasswordCache.HasValue)
                {
                    if (!PwnedPasswordCache.Value)
                    {
                        return null;
                    }
                    return PwnedPasswordCache.Value;

                }

                // Same rule as PwnedPasswordVpn: the service answer is cached, and false is
                // reported as null.
                PwnedPasswordCache = BusinessManager.SecurityService.GetPasswordPwned(StringUtils.FromSecureString(_passwordSecureString));

                if (!PwnedPasswordCache.Value)
                {
                    return null;
                }
                return PwnedPasswordCache.Value;

            }
        }

        /// <summary>
        /// Write-only; setting a new VPN password does not clear a cached VPN strength or pwned
        /// result, so set it before reading those.
        /// </summary>
        public SecureString SetVPNPasswordValue
        {
            set { _passwordVpn = value; }
        }

        public string UserName
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }
                return Connection.HostUserNameValue;
            }
        }

        private SecureString _passwordSecureString
        {
            get
            {
                // The flag, not a null check, marks the fetch as done, so a null or empty host
                // password is also fetched only once.
                if (_passwordRetrieved)
                {
                    return _password;
                }

                // Retrieves the connection's host password through the connection service, passing
                // false as the second argument, and wraps it as a SecureString.
                _password = StringUtils.ToSecureString(BusinessManager.ConnectionService.GetHostPassword(Connection, false));
                _passwordRetrieved = true;
                return _password;
            }
        }
        #region API

        public void Update(Connection connection)
        {
            Connection = connection;
            // The VPN password, the VPN pwned cache, the name, evaluator and occurrence dictionary
            // are kept; clearing _passwordRetrieved drops any constructor-given password so the
            // new connection's password is fetched.
            _passwordVpnStrength = null;
            _passwordStrength = null;
            _passwordApearance = null;
            _passwordRetrieved = false;
            _pwnedPassword = null;
        }

        #endregion
    }
}
