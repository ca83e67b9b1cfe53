/*
 * Carries a list of accounts plus a count that is kept and set separately from Accounts.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkGetAccountsResult
    {
        #region Properties

        public int AccountCount { get; set; }

        public List<CyberArkAccount> Accounts { get; set; }

        #endregion Properties
    }
}
