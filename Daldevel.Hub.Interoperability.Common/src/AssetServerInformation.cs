/*
 * Reports the server's enabled and migrating state, its public key and its version string, and
 * extracts the major version number from that string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetServerInformation
    {
        public bool IsEnabled { get; set; }
        public bool IsMigrating { get; set; }
        public PublicKey PublicKey {get; set ;}
        public string Version { get; set; }

        // Takes the text before the first dot and parses it as an integer. For example, "3.2.1"
        // yields 3. A first part that is not a number yields 0, because TryParse sets its output
        // to 0 on failure.
        public int GetMajorServerVersion()
        {
            int serverMajorVersion;
            var serverVersionParts = this.Version.Split('.');
            if (serverVersionParts.Length > 0)
            {
                Int32.TryParse(serverVersionParts[0], out serverMajorVersion);
            }
            else
            {
                serverMajorVersion = 2;
            }

            return serverMajorVersion;
        }
    }
}
