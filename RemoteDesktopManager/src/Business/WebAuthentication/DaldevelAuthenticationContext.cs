namespace Daldevel.RemoteDesktopManager.Business.WebAuthentication
{
    /// <summary>
    /// What a WebAuthentication signs in against: the staging or production identity service, and whether it may show
    /// a sign-in window (CloudManager.CreateAuthenticationContext / CreateAuthenticationContextWindowless).
    /// </summary>
    public class DaldevelAuthenticationContext
    {
        public bool UseStaging { get; set; }

        /// <summary>
        /// No sign-in window may be shown: only silent operations (token refresh) are done.
        /// </summary>
        public bool Windowless { get; set; }
    }
}
