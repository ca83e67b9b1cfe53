/*
 * Data for a KeePass source: an account entry with credentials and optional OTP info, and settings
 * that name the database, keyfile, mode, filter and filtered account list. The account
 * constructors never leave Username, Domain or Password null. The settings class has no
 * constructor, so its strings and array start null.
 */
using System;
using System.Net.Http;
using System.Collections.Concurrent;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Newtonsoft.Json;
using Daldevel;
using System.Security;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeePassAccount
    {
        public KeePassAccount()
        {
            ID = String.Empty;
            Name = String.Empty;
            Username = String.Empty;
            Domain = String.Empty;
            Password = new SecureString();
        }
        /// <summary>
        /// Only the ID and name are supplied; the credentials start empty.
        /// </summary>
        public KeePassAccount(string id, string name)
        {
            ID = id;
            Name = name;
            Username = String.Empty;
            Domain = String.Empty;
            Password = new SecureString();
        }       

        public string Domain { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned.
        /// </summary>
        public OTPInfo OTPInfo { get; set; }
        public SecureString Password { get; set; }
        public string Username { get; set; }
    }

    public class KeePassSettings
    {
        public bool AllowCustomCredentials { get; set; }
        public string Database { get; set; }
        public string Filter { get; set; }
        public KeePassAccount[] FilteredAccountList { get; set; }
        public string Keyfile { get; set; }
        public KeePassMode Mode { get; set; }
        public bool OpenFromUrl { get; set; }
        /// <summary>
        /// Unlike KeePassAccount.Password, this is kept as a plain string.
        /// </summary>
        public string Password { get; set; }
        public string ServerPassword { get; set; }
        public string ServerUsername { get; set; }
    }
}
