using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Thrown when the account SQL Server signed in (Azure Active Directory) isn't the one the data source
    /// was set up with.
    /// </summary>
    public class ActiveDirectoryMismatchConnectionException : Exception
    {
        public ActiveDirectoryMismatchConnectionException(string expectedUser, string actualUser)
            : base($"{expectedUser} <> {actualUser}")
        {
            this.ExpectedUser = expectedUser;
            this.ActualUser = actualUser;
        }

        public string ExpectedUser { get; }

        public string ActualUser { get; }
    }
}
