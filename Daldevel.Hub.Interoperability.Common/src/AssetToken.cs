/*
 * Bundles a token ID with an encrypted company key, a login result, repository summaries, security
 * result strings, the user account, a version string, and flags requiring a password change or an
 * emergency key. Repositories and SecurityResult are left out of serialized output when they are
 * null or empty.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetToken
    {
        public Guid ID { get; set; }
        public byte[] EncryptedCompanyKey { get; set; }
        public ServerLoginResult LoginResult {get; set; }
        public AssetRepositorySummary[] Repositories { get; set; }

        public bool ShouldSerializeRepositories()
        {
            return ((Repositories?.Length ?? 0) > 0);
        }

        public string[] SecurityResult { get; set; }

        public bool ShouldSerializeSecurityResult()
        {
            return ((SecurityResult?.Length ?? 0) > 0);
        }

        public AssetUserAccount UserAccount { get; set; }
        public string Version { get; set; }
        public bool ForcePasswordChange { get; set; }
        public bool ForceEmergencyKey { get; set; }
    }
}
