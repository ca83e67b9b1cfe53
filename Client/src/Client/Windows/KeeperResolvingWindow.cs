/*
 * Signs a user in to a vault in the background while this modal dialog is open, then answers the
 * dialog with Ok or None. The constructor stores the sign-in inputs and calls LoadSettings, which
 * runs on a worker task. That task builds encrypted JSON configuration storage and an Auth object
 * wired to the nested KeeperAuthUI callbacks, optionally sets a device name and a regional server,
 * and then blocks on KeeperManager.LoadVaultData. While it waits, the SDK calls the callbacks.
 * They set the static KeeperManager progress flags and tasks and show their prompts on the UI
 * thread through ThreadManager. The result is left in Vault or Exception before Respond is called.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using KeeperSecurity.Authentication;
using KeeperSecurity.Authentication.Async;
using KeeperSecurity.Configuration;
using VaultOnline = KeeperSecurity.Vault.VaultOnline;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows
{
    /// <summary>
    /// Signs in to the vault on a background task and answers the modal dialog with Ok on success
    /// or None on failure, leaving the outcome in Vault or Exception.
    /// </summary>
    public class KeeperResolvingWindow : BaseModalDialog
    {
        #region Private
        /// <summary>
        /// May be null; when it is, neither a device name nor a regional server is set, and the
        /// endpoint defaults are used.
        /// </summary>
        private readonly Connection connection;
        /// <summary>
        /// Becomes the AES key bytes of the configuration protector registered under
        /// protectionName.
        /// </summary>
        private readonly string encryptionKey;
        /// <summary>
        /// Passed with username and password to KeeperManager.LoadVaultData once the Auth object is
        /// ready.
        /// </summary>
        private readonly KeeperLoginType loginType;
        private readonly string password;
        /// <summary>
        /// Used both as the name the protector is registered under and as the cache's
        /// SecurityAlgorithm, so the cache finds that same protector.
        /// </summary>
        private readonly string protectionName;
        private readonly string username;
        /// <summary>
        /// Copied onto Auth.AlternatePassword before login starts.
        /// </summary>
        private readonly bool useAlternatePassword;

        /// <summary>
        /// Created fresh on the worker task in LoadSettings, so it is null until that task has
        /// started.
        /// </summary>
        private KeeperAuthUI authUI;
        /// <summary>
        /// Its token is checked only after LoadVaultData returns, so cancelling does not stop a
        /// login in progress; it only stops the result from being stored and reported.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        #endregion

        #region Constructor
        /// <summary>
        /// Chains to the private constructor with a new builder because the base constructor needs
        /// the builder's dialog object before any constructor body can run.
        /// </summary>
        public KeeperResolvingWindow(KeeperLoginType loginType, string protectionName, string encryptionKey, string username, string password, bool useAlternatePassword, Connection connection) : this(loginType, protectionName, encryptionKey, username, password, useAlternatePassword, connection, BuilderHelper.CreateBuilder()) { }
        /// <summary>
        /// The base dialog wraps the object named KeeperResolvingWindow in the builder's layout.
        /// </summary>
        private KeeperResolvingWindow(KeeperLoginType loginType, string protectionName, string encryptionKey, string username, string password, bool useAlternatePassword, Connection connection, Builder builder) : base(builder.GetRawOwnedObject("KeeperResolvingWindow"))
        {
            // Connects the builder's declared handlers and widgets to this instance before
            // translation and the start of login.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.loginType = loginType;
            this.protectionName = protectionName;
            this.encryptionKey = encryptionKey;
            this.username = username;
            this.password = password;
            this.useAlternatePassword = useAlternatePassword;
            this.connection = connection;

            // Must come after the field assignments, because the background task it starts reads
            // every one of those fields.
            LoadSettings();
        }
        #endregion

        #region Events
        /// <summary>
        /// Callbacks the SDK invokes during login; each one sets the KeeperManager progress flags
        /// and shows its prompts on the UI thread.
        /// </summary>
        public class KeeperAuthUI : IAuthSsoUI, IAuthUI, IAuthCallback, ISsoLogoutCallback
        {
            #region Authentication Callbacks

            public void SsoLogoutUrl(string url)
            {
            }

            /// <summary>
            /// Marks device approval as finished and starts a loop that asks for a data-key channel
            /// and then waits for a code or push on that channel.
            /// </summary>
            public Task<bool> WaitForDataKey(IDataKeyChannelInfo[] channels, CancellationToken token)
            {
                // A data-key request comes after device approval, so that step is marked done and
                // any earlier data-key state is cleared.
                KeeperManager.DeviceApprovalDone = true;
                KeeperManager.DataKeyReceived = false;

                // The task is kept in KeeperManager.DataKeyTask so other code can observe it, and
                // the same task is handed back to the SDK.
                KeeperManager.DataKeyTask = Task.Run(async () =>
                {
                    // Null means no request has gone out yet, so each pass shows the channel
                    // picker until a request succeeds.
                    IDataKeyChannelInfo waitingChannel = null;
                    while (true)
                    {
                        // Once a request has gone out on a channel, a single wait dialog decides
                        // the result: Cancel returns false and anything else returns true.
                        if (waitingChannel != null)
                        {
                            (DialogResult result, string Code) resultWait = (DialogResult.Cancel, string.Empty);

                            // The delegate writes resultWait through the closure, and the next
                            // line reads it, so this relies on Invoke returning only after the
                            // dialog has closed.
                            ThreadManager.Invoke(() =>
                            {
                                resultWait = Kernel.UIService.ShowWaitingForKeeperCodeOrPush(true, false, waitingChannel, null, null);
                            });

                            if (resultWait.result == DialogResult.Cancel)
                                return false;

                            return true;
                        }

                        (DialogResult result, IDataKeyChannelInfo Channel) resultDataKey = (DialogResult.Cancel, null);

                        ThreadManager.Invoke(() =>
                        {
                            resultDataKey = Kernel.UIService.ShowWaitingForKeeperDataKeyChannelInfo(channels);
                        });

                        // Any result other than OK from the channel picker ends the wait with
                        // false.
                        if (resultDataKey.result != DialogResult.OK)
                        {
                            return false;
                        }

                        try
                        {
                            // If the request throws, the error is logged and waitingChannel stays
                            // null, so the loop shows the channel picker again instead of waiting.
                            await resultDataKey.Channel.InvokeGetDataKeyAction();
                            waitingChannel = resultDataKey.Channel;
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(e);
                        }
                    }
                });

                return KeeperManager.DataKeyTask;
            }
            /// <summary>
            /// Resets all three progress flags, since device approval comes before two-factor and
            /// the data key.
            /// </summary>
            public Task<bool> WaitForDeviceApproval(IDeviceApprovalChannelInfo[] channels, CancellationToken token)
            {
                KeeperManager.DeviceApprovalDone = false;
                KeeperManager.TwoFactorDone = false;
                KeeperManager.DataKeyReceived = false;

                // Stored in KeeperManager.DeviceApprovalTask and returned, like the data-key task.
                KeeperManager.DeviceApprovalTask = Task.Run(async () =>
                {
                    IDeviceApprovalChannelInfo waitingChannel = null;
                    // Set after the server rejects a one-time code and never cleared, so every
                    // later waiting dialog in this task shows the code as invalid.
                    var invalidCode = false;
                    while (true)
                    {
                        if (waitingChannel != null)
                        {
                            (DialogResult result, string code) resultWait = (DialogResult.Cancel, string.Empty);

                            ThreadManager.Invoke(() =>
                            {
                                // Same waiting dialog as the data-key path, but with the
                                // device-approval channel and the invalid-code flag filled in.
                                resultWait = Kernel.UIService.ShowWaitingForKeeperCodeOrPush(false, invalidCode, null, waitingChannel, null);
                            });


                            if (resultWait.result == DialogResult.Cancel)
                                return false;

                            // Retry means the user chose to re-check, so the task completes and
                            // the SDK continues.
                            if (resultWait.result == DialogResult.Retry)
                                return true;

                            if (resultWait.result == DialogResult.OK)
                            {
                                // Only one-time-code channels take the typed code; an OK on any
                                // other channel falls through and ends the task with true.
                                if (waitingChannel is IDeviceApprovalOtpInfo otpInfo)
                                {
                                    try
                                    {
                                        await otpInfo.InvokeDeviceApprovalOtpAction(resultWait.code);
                                    }
                                    catch (KeeperApiException)
                                    {
                                        // waitingChannel is still set, so continue reopens the
                                        // waiting dialog with the error shown, not the picker.
                                        invalidCode = true;
                                        continue;
                                    }
                                    catch (Exception e)
                                    {
                                        // Any other failure is logged and still ends the task with
                                        // true.
                                        LogManager.LogDebugErrorWithoutErrorHandling(e);
                                    }
                                }
                            }
                            return true;
                        }

                        (DialogResult result, IDeviceApprovalChannelInfo Channel) resultDataKey = (DialogResult.Cancel, null);

                        ThreadManager.Invoke(() =>
                        {
                            // The picker result starts as Cancel, so if the dialog leaves it unset
                            // the task ends with false.
                            resultDataKey = Kernel.UIService.ShowWaitingForKeeperDeviceApprovalChannelInfo(channels);
                        });

                        if (resultDataKey.result == DialogResult.Cancel)
                        {
                            return false;
                        }

                        // Only push channels send a request here; any other channel choice loops
                        // back to the picker.
                        if (resultDataKey.Channel is IDeviceApprovalPushInfo deviceApprovalPushInfo)
                        {
                            try
                            {
                                // Example: the user picks a push channel, the push succeeds, and
                                // waitingChannel is set; the next pass shows the waiting dialog,
                                // where Retry returns true.
                                await deviceApprovalPushInfo.InvokeDeviceApprovalPushAction();
                                waitingChannel = resultDataKey.Channel;
                            }
                            catch (Exception e)
                            {
                                LogManager.LogDebugErrorWithoutErrorHandling(e);
                                // A failed push stops the loop, and the task returns true through
                                // the statement after it.
                                break;
                            }
                        }
                    }

                    return true;
                });

                return KeeperManager.DeviceApprovalTask;
            }

            public Task<bool> WaitForSsoToken(ISsoTokenActionInfo actionInfo, CancellationToken token)
            {
                // SSO sign-in comes after device approval, so that flag is set.
                KeeperManager.DeviceApprovalDone = true;

                string ssoToken = null;
                // The SSO prompt runs on a separate named thread that is joined straight away, so
                // this method blocks until the dialog closes and ssoToken is set.
                var t = new Thread(() =>
                {
                    (DialogResult result, string token) resultSSOLogin = (DialogResult.Cancel, null);

                    ThreadManager.Invoke(() =>
                    {
                        resultSSOLogin = Kernel.UIService.ShowKeeperSSOLogin(actionInfo.SsoLoginUrl);
                    });

                    if (resultSSOLogin.result != DialogResult.OK)
                    {
                        return;
                    }

                    // Left null on any result other than OK, and that null is checked in the task
                    // below.
                    ssoToken = resultSSOLogin.token;
                })
                { Name = "KeeperLogin" };

                t.Start();
                // Join makes the calling thread wait for the dialog while the prompt itself runs
                // on the UI thread through Invoke.
                t.Join();

                return Task.Run(async () =>
                {
                    // A null token means the SSO dialog was cancelled.
                    if (ssoToken == null)
                        return false;

                    try
                    {
                        // If sending the token throws, the error is logged and the task still
                        // returns true.
                        await actionInfo.InvokeSsoTokenAction(ssoToken);
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(e);
                    }
                    return true;
                });
            }

            public Task<bool> WaitForTwoFactorCode(ITwoFactorChannelInfo[] channels, CancellationToken token)
            {
                // Two-factor comes after device approval, so that flag is set and the two-factor
                // flag is reset for this attempt.
                KeeperManager.DeviceApprovalDone = true;
                KeeperManager.TwoFactorDone = false;

                // Stored in KeeperManager.TwoFactorTask and returned to the SDK.
                KeeperManager.TwoFactorTask = Task.Run(async () =>
                {
                    ITwoFactorChannelInfo waitingChannel = null;
                    // Once set by a rejected code it stays set, so both the channel dialog and the
                    // waiting dialog keep showing the error.
                    var invalidCode = false;
                    while (true)
                    {
                        if (waitingChannel != null)
                        {
                            // Channels that cannot take a typed code finish at once after their
                            // push was sent.
                            if (!(waitingChannel is ITwoFactorAppCodeInfo codeInfo))
                                return true;

                            (DialogResult result, string code) resultWait = (DialogResult.Cancel, string.Empty);

                            ThreadManager.Invoke(() =>
                            {
                                resultWait = Kernel.UIService.ShowWaitingForKeeperCodeOrPush(false, invalidCode, null, null, waitingChannel);
                            });


                            if (resultWait.result == DialogResult.Cancel)
                                return false;

                            // Retry from the waiting dialog ends the task with true without
                            // sending a code.
                            if (resultWait.result == DialogResult.Retry)
                                return true;

                            try
                            {
                                await codeInfo.InvokeTwoFactorCodeAction(resultWait.code);
                            }
                            catch (KeeperApiException)
                            {
                                // Example: a rejected app code sets invalidCode and reopens this
                                // waiting dialog, because waitingChannel is still set.
                                invalidCode = true;
                                continue;
                            }
                            catch (Exception e)
                            {
                                // Other failures are logged, and the task still returns true.
                                LogManager.LogDebugErrorWithoutErrorHandling(e);
                            }

                            return true;
                        }

                        IKeeperTwoFactorResult resultTwoFactor = null;

                        ThreadManager.Invoke(() =>
                        {
                            resultTwoFactor = Kernel.UIService.ShowWaitingForKeeperTwoFactor(invalidCode, channels);
                        });

                        // resultTwoFactor is assigned inside the invoked delegate, so this line
                        // assumes the UI call has completed and returned a result.
                        if (resultTwoFactor.DialogResult == DialogResult.Cancel)
                        {
                            return false;
                        }

                        // The channel chosen in the dialog, which is read for its duration, push,
                        // and code capabilities below.
                        var channel = resultTwoFactor.ChannelInfo;

                        // The duration chosen in the dialog is copied onto the channel before any
                        // push or code is sent, so it goes with that request.
                        if (channel is ITwoFactorDurationInfo durationInfo)
                        {
                            durationInfo.Duration = resultTwoFactor.Duration;
                        }

                        // Retry here means the user picked a push option instead of typing a code.
                        if (resultTwoFactor.DialogResult == DialogResult.Retry /* Push ! */)
                        {
                            // A Retry on a channel that cannot push ends the task with true and
                            // sends nothing.
                            if(!(channel is ITwoFactorPushInfo pushInfo))
                                return true;

                            try
                            {
                                await pushInfo.InvokeTwoFactorPushAction(resultTwoFactor.PushAction);
                                // Setting waitingChannel moves the next pass into the waiting
                                // branch above, so the push result or a typed code is awaited
                                // there.
                                waitingChannel = channel;
                                continue;
                            }
                            catch (Exception e)
                            {
                                LogManager.LogDebugErrorWithoutErrorHandling(e);
                                // The push failed, so waitingChannel stays null and the channel
                                // dialog is shown again.
                                continue;
                            }
                        }

                        // An empty code, or a channel that cannot take codes, returns to the
                        // channel dialog.
                        if (!string.IsNullOrEmpty(resultTwoFactor.Code))
                        {
                            if (channel is ITwoFactorAppCodeInfo codeInfo)
                            {
                                try
                                {
                                    await codeInfo.InvokeTwoFactorCodeAction(resultTwoFactor.Code);
                                }
                                catch (KeeperApiException)
                                {
                                    // The rejected code leaves waitingChannel null, so the channel
                                    // dialog reopens with the invalid-code error.
                                    invalidCode = true;
                                    continue;
                                }
                                catch (Exception e)
                                {
                                    // Non-API failures are logged, and the break that follows
                                    // still ends the task with true.
                                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                                }

                                // break == good
                                break;
                            }
                        }
                    }

                    // Reached only through the break after a code attempt on a code-capable
                    // channel.
                    return true;
                });

                return KeeperManager.TwoFactorTask;
            }

            /// <summary>
            /// A password prompt means every earlier step is finished, so all three progress flags
            /// are set.
            /// </summary>
            public Task<bool> WaitForUserPassword(IPasswordInfo passwordInfo, CancellationToken token)
            {
                KeeperManager.DeviceApprovalDone = true;
                KeeperManager.TwoFactorDone = true;
                KeeperManager.DataKeyReceived = true;

                // Unlike the other callbacks, this task is not stored in KeeperManager; it is only
                // returned to the SDK.
                return Task.Run(async () =>
                {
                    while (true)
                    {
                        // InvokeAndReturn gives back the prompt's value directly, with no captured
                        // variable needed.
                        var result = ThreadManager.InvokeAndReturn(() =>
                        {
                            return Kernel.UIService.ShowLoginPassword(UIResources.gbKeeperPassword, ImageResources.CredentialKeeperLarge,
                                null, null, true);
                        });

                        // An empty or null entry is treated as cancellation.
                        if (string.IsNullOrEmpty(result))
                            return false;

                        try
                        {
                            await passwordInfo.InvokePasswordActionDelegate(result);
                            break;
                        }
                        catch (KeeperAuthFailed)
                        {
                            // A failed authentication means a wrong password, so the prompt is
                            // shown again with no limit on attempts.
                            continue;
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(e);
                            // Other failures are logged, and the task ends with true.
                            break;
                        }
                    }

                    return true;
                });
            }

            #endregion
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Set only in the catch of LoadSettings; on failure Vault stays null and the dialog gets
        /// None.
        /// </summary>
        public Exception Exception { get; private set; }


        /// <summary>
        /// Set only when login succeeds and no cancellation was requested, just before the dialog
        /// gets Ok.
        /// </summary>
        public VaultOnline Vault { get; private set; }


        #endregion


        #region Private methods

        private void LoadSettings()
        {
            // A new source is created for each call, and the token is captured for the worker task
            // to check.
            cancellationTokenSource = new System.Threading.CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;

            // No token is passed to Task.Run, so the work starts even if cancellation was
            // requested first.
            Task.Run(() =>
            {
                try
                {
                    // The configuration file location and format come from the loader's own
                    // defaults.
                    var storage = new KeeperJsonConfigurationLoader();
                    var protectionFactory = new ConfigurationProtectionFactory();
                    // The key string is turned into bytes as ASCII, so any non-ASCII character is
                    // replaced before it reaches the protector.
                    protectionFactory.RegisterProtection(protectionName, new KeeperEncryptionAesV2Protector(System.Text.Encoding.ASCII.GetBytes(encryptionKey)));
                    // With SkipSecurity off, the cache reads and writes its protected values
                    // through the protector registered above.
                    var jsonStorage = new JsonConfigurationStorage(new JsonConfigurationCache(storage) { SkipSecurity = false, ConfigurationProtection = protectionFactory, SecurityAlgorithm = protectionName });

                    authUI = new KeeperAuthUI();
                    // Every prompt the SDK needs during login goes to authUI.
                    var auth = new KeeperSecurity.Authentication.Async.Auth(authUI, jsonStorage)
                    {
                        AlternatePassword = useAlternatePassword
                    };

                    if (connection != null)
                    {
                        // Times the device-name lookup for debug output.
                        using (var stp = DebugStopwatchManager.Create("Keeper::Getting device info"))
                        {
                            // A descriptive device name is sent only when the connection's
                            // credentials turn it on.
                            if (connection.Credentials.KeeperEnableExtendedDeviceInformation)
                            {
                                // Produces a name such as host(address), User: name, entry label,
                                // from GetDeviceInfo below.
                                auth.Endpoint.DeviceName = GetDeviceInfo(connection);

                                using var stpRdmInfo = DebugStopwatchManager.Create("Keeper::Getting device info");
                                auth.Endpoint.DeviceName = GetDeviceInfo(connection);
                            }
                        }


                        // Regions not listed keep the endpoint's default server.
                        switch (connection.Credentials.KeeperRegion)
                        {
                            case KeeperRegion.Europe:
                                auth.Endpoint.Server = "https://keepersecurity.eu";
                                break;
                            case KeeperRegion.Australia:
                                auth.Endpoint.Server = "https://keepersecurity.com.au";
                                break;
                            case KeeperRegion.Gov:
                                auth.Endpoint.Server = "https://govcloud.keepersecurity.us";
                                break;
                        }
                    }

                    // This blocks the worker thread until login finishes; the callbacks above show
                    // their prompts on the UI thread in the meantime.
                    VaultOnline vault = KeeperManager.LoadVaultData(auth, loginType, username, password).Result;

                    // After cancellation the vault is dropped and the dialog receives no response.
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    // Stored before Respond so a caller reading Vault after the Ok response finds
                    // it set.
                    Vault = vault;

                    //Successful
                    ThreadManager.Invoke(() =>
                    {
                        // Respond runs on the UI thread because the dialog is a UI object and this
                        // code is on a worker task.
                        Respond(ResponseType.Ok);
                    });
                }
                catch (Exception ex)
                {
                    //Error
                    Exception = ex;

                    ThreadManager.Invoke(() =>
                    {
                        // None, not Cancel, reports a failure, and the details are left in
                        // Exception.
                        Respond(ResponseType.None);
                    });
                }
            });
        }
        #endregion

        #region Private static methods


        /// <summary>
        /// Builds a comma-separated device label from the host name, the first IPv4 address, the
        /// signed-in user's display name, and the connection's full name.
        /// </summary>
        private static string GetDeviceInfo(Connection connection)
        {
            var sb = new StringBuilder();

            var hostName = Dns.GetHostName(); // Retrieve the Name of HOST

            // With no host name, neither a name nor an address is added, and the label starts
            // directly with the user part.
            if (!string.IsNullOrEmpty(hostName))
            {
                sb.Append(hostName);

                // Get the IP
                var ipAddress = Dns.GetHostAddresses(hostName)?.FirstOrDefault(x => x.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.ToString();

                if (!string.IsNullOrEmpty(ipAddress))
                {
                    sb.Append($"({ipAddress})");
                }
            }

            // Yields null when no user is signed in to the data source, and the user part is then
            // skipped.
            var userName = EngineCurrencyManager.DataSourceEngine.Context.User?.UserEntity.Display;

            if (!string.IsNullOrEmpty(userName))
            {
                sb.Append($", User: {userName}");
            }

            // Both callers check for null before calling, so this test only guards other uses.
            if (connection != null)
            {
                sb.Append($", RDM entry: {connection.GetNameFull()}");
            }

            return sb.ToString();
        }
        #endregion
    }
}
