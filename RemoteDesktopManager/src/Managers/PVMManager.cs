/*
 * Starts the password vault manager application when its IPC endpoint does not answer, waits for
 * it to respond, and reads its entry list. IsActive probes the endpoint by calling GetItems on the
 * shared proxy. EnsureIsPresent uses that probe before and after launching the executable found
 * through the installation path service, and keeps the launched process in pvmProcess so StopPVM
 * can kill it later. GetEntries calls EnsureIsPresent first, then parses newline-separated,
 * pipe-delimited lines into PVMInfo objects, and GetName searches those objects by ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PVMManager
    {
        /// <summary>
        /// Holds the process launched by EnsureIsPresent. It stays null if the vault was already
        /// answering or the launch never happened, so StopPVM only kills an instance this class
        /// started.
        /// </summary>
        static Process pvmProcess = null;

        private static bool pvmstartedlocally = false;
        /// <summary>
        /// Set to true only after a launched instance answers the probe. StopPVM resets it only
        /// when it actually kills the process.
        /// </summary>
        public static bool PVMStartedLocally { get { return PVMManager.pvmstartedlocally; } set { PVMManager.pvmstartedlocally = value; } }

        public static PasswordVaultManagerStatus EnsureIsPresent()
        {
            if (IsActive())
                return PasswordVaultManagerStatus.Running;

            // With this option off, the method reports Running without launching anything, even
            // though the probe just failed. Later proxy calls then fail on their own.
            if (!Kernel.OptionService.Options.EnsurePasswordVaultManagerPresent)
                return PasswordVaultManagerStatus.Running;

            string installationPath = Kernel.InstallationPathService.GetPath(Business.PasswordVaultManagerCredentialResolverConnectionTypeDescriptor.ApplicationName, true, true, false);
            string applicationPath = FileUtils.Combine(installationPath, Business.PasswordVaultManagerCredentialResolverConnectionTypeDescriptor.ApplicationFileName);

            if (!File.Exists(applicationPath))
            {
                // Only an empty path leads to the configuration prompt. A configured path that
                // points at a missing file falls through to the second existence check and returns
                // NotRunning.
                if (string.IsNullOrEmpty(installationPath))
                {
                    if (!Kernel.InstallationPathService.EnsureConfigured(Business.PasswordVaultManagerCredentialResolverConnectionTypeDescriptor.ApplicationName, true))
                        return PasswordVaultManagerStatus.NotRunning;

                    installationPath = Kernel.InstallationPathService.GetPath(Business.PasswordVaultManagerCredentialResolverConnectionTypeDescriptor.ApplicationName, true, true, false);
                    applicationPath = FileUtils.Combine(installationPath, Business.PasswordVaultManagerCredentialResolverConnectionTypeDescriptor.ApplicationFileName);
                }
            }

            if (!File.Exists(applicationPath))
                return PasswordVaultManagerStatus.NotRunning;

            try
            {
                pvmProcess = Process.Start(applicationPath);

                int count = 0;
                // KeePassDelay is the number of one-second polls. For example, 10 allows about ten
                // seconds for the vault to answer. Zero or a negative value skips polling and goes
                // straight to killing the process.
                int nbAttempts = Kernel.OptionService.KeePassDelay;
                while (count < nbAttempts)
                {
                    if (IsActive())
                    {
                        PVMStartedLocally = true;
                        return PasswordVaultManagerStatus.Running;
                    }

                    count++;
                    System.Threading.Thread.Sleep(1000);
                }

                // Timed out: the launched process is killed if it is still running, the outcome is
                // reported as UserAbort, and PVMStartedLocally stays false.
                if (pvmProcess != null)
                    if (!Business.BusinessHelper.HasExited(pvmProcess))
                        pvmProcess.Kill();

                return PasswordVaultManagerStatus.UserAbort;
            }
            catch (Exception ex)
            {
                // Any failure while starting or polling the process is reported as NotRunning.
                // pvmProcess may still refer to the started process.
                LogManager.LogDebug(ex, false);
                return PasswordVaultManagerStatus.NotRunning;
            }
        }

        /// <summary>
        /// Plain holder for one parsed entry: the raw ID, the name still in marker form, and the
        /// user name.
        /// </summary>
        public class PVMInfo
        {
            public PVMInfo(string id, string name, string userName)
            {
                ID = id;
                Name = name;
                UserName = userName;
            }

            string _id;
            public string ID
            {
                get { return _id; }
                set { _id = value; }
            }

            string _name;
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            string _userName;
            public string UserName
            {
                get { return _userName; }
                set { _userName = value; }
            }
        }

        public enum PasswordVaultManagerStatus
        {
            Running,
            NotRunning,
            UserAbort
        }

        public static PVMInfo[] GetEntries()
        {
            // The status returned here is ignored. If the vault is unreachable, the GetItems call
            // below throws and is handled by the catch blocks.
            EnsureIsPresent();

            List<PVMInfo> list = new List<PVMInfo>();
            try
            {
                string data = PasswordVaultManagerCredentialCommunicator.Proxy.GetItems();

                if (!string.IsNullOrEmpty(data))
                {
                    foreach (string entry in data.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Trace for the line "abc|Host<<br/>>A|bob": the marker becomes "\n", and
                        // the split gives "abc", "Host\nA" and "bob". The name is then turned back
                        // into "Host<<br/>>A", while a user name would keep the "\n" form.
                        string[] splits = entry.Replace("<<br/>>", "\n").Split('|');
                        string name = string.Empty;
                        if (splits.Length > 1)
                            name = splits[1].Replace("\n", "<<br/>>");//unescape

                        string userName = string.Empty;
                        if (splits.Length > 2)
                            userName = splits[2];

                        // Split on a non-empty line always returns at least one element, so every
                        // line yields an entry, and missing fields stay empty.
                        if (splits.Length > 0)
                            list.Add(new PVMInfo(splits[0], name, userName));
                    }
                }
            }
            catch (System.Runtime.Remoting.RemotingException rex)
            {
                LogManager.LogDebug(rex, false);
                // A remoting failure is shown to the user, while other exceptions are only logged.
                // In both cases, entries parsed before the failure are still returned.
                Kernel.UIService.ShowErrorMessage(Properties.MsgResources.UnableToCommunicateWithPassswordVaultManagerPleaseVerifyDatabaseIsOpened, false);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
            return list.ToArray();
        }

        public static string GetName(string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
                return null;

            var entries = GetEntries();
            foreach (PVMInfo info in entries)
            {
                // Case-insensitive match; the first match wins. Each call fetches the whole list
                // again over IPC.
                if (info.ID.ToUpper() == uuid.ToUpper())
                    return Normalize(info.Name);
            }
            return null;
        }

        /// <summary>
        /// Makes a full GetItems round trip and discards the data; any exception counts as
        /// inactive.
        /// </summary>
        public static bool IsActive()
        {
            try
            {
                PasswordVaultManagerCredentialCommunicator.Proxy.GetItems();
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false);
                return false;
            }
        }        

        public static string Normalize(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Turns the marker left in PVMInfo.Name into a real newline. Null or empty input is
            // returned unchanged.
            return value.Replace("<<br/>>", "\n");
        }

        public static void StopPVM()
        {
            if (pvmProcess != null)
            {
                // If the process has already exited, nothing is killed and PVMStartedLocally keeps
                // its current value.
                if (!Business.BusinessHelper.HasExited(pvmProcess))
                {
                    pvmProcess.Kill();
                    PVMStartedLocally = false;
                }
            }
        }
    }
}
