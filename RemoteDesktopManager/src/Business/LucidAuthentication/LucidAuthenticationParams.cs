/*
 * Carries login options as settable properties. Each flag starts false and each string and the
 * dictionary start null, except PersistToken, which starts true.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    public class LucidAuthenticationParams
    {
        public string DefaultUser { get; set; }
        public Dictionary<string, string> ExtraAuthenticationParameters { get; set; }
        public string OrgId { get; set; }
        public bool PersistToken { get; set; } = true;
        public bool PromptLogin { get; set; }
        public string PublicKey { get; set; }
        public bool RequireKey { get; set; }
        public bool SkipWaitingForLucid { get; set; }
        public bool UseStaging { get; set; }
    }
}
