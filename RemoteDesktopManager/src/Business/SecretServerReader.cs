/*
 * Chooses and holds the Secret Server adapter used to read credentials for a connection, and
 * disposes that adapter with this object. The configured server version picks the branch, and the
 * connection's web URL picks between a Windows-authentication reader and a web reader. The time
 * spent building the adapter is written to the debug log.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecretServerReader : IDisposable
    {
        public SecretServerReader(CredentialsConnection credentialConnection)
        {
            var watch = Stopwatch.StartNew();

            // All four listed versions share one branch; for a version not listed no case matches
            // and Proxy stays null unless it is set later through its setter.
            switch (Kernel.OptionService.Options.SecretServerVersion)
            {
                case SecretServerVersion.SS101:
                case SecretServerVersion.SS80:
                case SecretServerVersion.SS90:
                case SecretServerVersion.Default:
                    {
                        // Lower-casing the URL makes the "windowsauth" test case-insensitive; a
                        // null or empty URL goes to the web reader.
                        if (!string.IsNullOrEmpty(credentialConnection.SecretServerWebUrl) && credentialConnection.SecretServerWebUrl.ToLower().Contains("windowsauth"))
                        {
                            Proxy = new PasswordManagers.SecretServer.SecretServerWinAuthReader101(credentialConnection);
                        }
                        else
                        {
                            Proxy = new PasswordManagers.SecretServer.SecretServerWebReader101(credentialConnection);
                        }
                    }
                    break;
            }

            watch.Stop();
            LogManager.LogDebug("SecretServerReader ctor took : " + watch.ElapsedMilliseconds + " millisecond for the first try.");
        }

        public SecretServer.ISecretServerAdapter Proxy { get; set; }

        public void Dispose()
        {
            if (Proxy != null)
            {
                Proxy.Dispose();
            }
        }
    }
}
