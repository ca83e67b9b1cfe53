/*
 * Shows a small macOS progress dialog while a background task signs in to a Keeper vault from an
 * encrypted JSON configuration. The task closes the dialog host with OK and sets Vault on success,
 * or closes it with None and sets Exception on failure. The nested KeeperAuthUI answers the login
 * callbacks for data key, device approval, SSO token, two-factor code and master password. It
 * opens each prompt on the UI thread through ThreadManager and records its progress flags and
 * tasks on KeeperManager. Confirmation dialogs are kept on a locked stack, so any still open can
 * be confirmed and closed once login ends. Pressing the single button cancels a token, after which
 * the background task discards its result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using KeeperSecurity.Authentication;
using KeeperSecurity.Authentication.Async;
using KeeperSecurity.Configuration;
using KeeperSecurity.Vault;
using ObjCRuntime;
using System.Windows.Forms;

namespace Client
{
    public class KeeperResolvingViewController : BaseViewController
    {
        /// <summary>
        /// Used both as the name the AES protector is registered under and as the cache's
        /// SecurityAlgorithm.
        /// </summary>
        private readonly string _configurationName;
        private readonly KeeperLoginType _loginType;
        private readonly string _password;
        /// <summary>
        /// Turned into bytes with Encoding.ASCII, which replaces any non-ASCII character with '?'
        /// before the bytes reach the protector.
        /// </summary>
        private readonly string _encryptionKey;
        private readonly string _username;
        /// <summary>
        /// Created inside the background task before Auth, so confirmation dialogs pushed during
        /// login can be closed through it afterwards.
        /// </summary>
        private KeeperAuthUI _auth;
        /// <summary>
        /// Created in LoadView; OnBeforeOKClick cancels it, so LoadView must have run first.
        /// </summary>
        private CancellationTokenSource _cancelSource;
        private Exception _exception;
        private VaultOnline _vault;

        /// <summary>
        /// Runtime constructor for the native handle; it leaves every login field unset, so
        /// LoadView would start a login with null values.
        /// </summary>
        public KeeperResolvingViewController(IntPtr handle) : base(handle)
        {
        }

        public KeeperResolvingViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// An empty nib name is passed because LoadView builds the whole view in code.
        /// </summary>
        public KeeperResolvingViewController(KeeperLoginType loginType, string protectionName, string encryptionKey, string username, string password) : base(string.Empty, NSBundle.MainBundle)
        {
            _loginType = loginType;
            _configurationName = protectionName;
            _encryptionKey = encryptionKey;
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Set only when loading fails and the dialog was not cancelled; read it after the host
        /// closes with DialogResult.None.
        /// </summary>
        public Exception Exception
        {
            get => _exception;
            private set { _exception = value; }
        }

        /// <summary>
        /// Set only when loading succeeds before cancellation; it stays null after a failure or a
        /// cancel.
        /// </summary>
        public VaultOnline Vault
        {
            get => _vault;
            private set { _vault = value; }
        }

        /// <summary>
        /// Building the view also starts the login, so the sign-in begins the first time the view
        /// loads.
        /// </summary>
        public override void LoadView()
        {            
            // The only visible button is relabelled Cancel, so every press goes through
            // OnBeforeOKClick.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butCancel;
                DialogHost.CancelButton.Hidden = true;
            }

            PreferredContentSize = new CoreGraphics.CGSize(400, 72);

            View = new BaseView(new CoreGraphics.CGRect(new CoreGraphics.CGPoint(0, 0), PreferredContentSize));

            // Horizontal layout inside the 400-point width: spinner at x 20, icon at x 60, label
            // from x 100 to 380, which leaves a 20-point right margin.
            NSProgressIndicator progressIndicator = new NSProgressIndicator(new CoreGraphics.CGRect(20, 20, 32, 32));
            progressIndicator.ControlSize = NSControlSize.Regular;
            progressIndicator.Style = NSProgressIndicatorStyle.Spinning;
            View.AddSubview(progressIndicator);
            progressIndicator.StartAnimation(null);

            NSImageView iconImageView = new NSImageView(new CoreGraphics.CGRect(60, 20, 32, 32));
            iconImageView.Image = ImageResources.CredentialKeeperLarge;
            View.AddSubview(iconImageView);

            NSTextField label = new NSTextField(new CoreGraphics.CGRect(100, 28, 280, 16))
            {
                StringValue = UIResources.lblResolvingKeeperCredentialEntry,
                Editable = false,
                Selectable = false,
                Bordered = false,
                DrawsBackground = false,
            };
            View.AddSubview(label);

            // Only the token is captured by the task; the source stays on the controller so
            // OnBeforeOKClick can cancel it.
            _cancelSource = new CancellationTokenSource();
            var token = _cancelSource.Token;
            Task.Run(() =>
            {
                try
                {
                    var cfg = new KeeperJsonConfigurationLoader();
                    var cfgFactory = new ConfigurationProtectionFactory();
                    // The same name is also passed as SecurityAlgorithm below.
                    cfgFactory.RegisterProtection(_configurationName, new KeeperEncryptionAesV2Protector(System.Text.Encoding.ASCII.GetBytes(_encryptionKey)));
                    var cfgStorage = new JsonConfigurationStorage(new JsonConfigurationCache(cfg)
                    {
                        SkipSecurity = false,
                        ConfigurationProtection = cfgFactory,
                        SecurityAlgorithm = _configurationName,
                    });

                    _auth = new KeeperAuthUI();
                    // Result blocks this pool thread until loading ends; a faulted load throws an
                    // AggregateException, which is what Exception then holds.
                    var vault = KeeperManager.LoadVaultData(new Auth(_auth, cfgStorage, null), _loginType, _username, _password).Result;
                    // After a cancel, the host has already been closed with Cancel, so returning
                    // here avoids a second Close and leaves Vault null.
                    if (token.IsCancellationRequested) return;
                    Vault = vault;

                    // Confirms and closes any confirmation dialog still open, for example one
                    // waiting on a push that the server has already accepted.
                    _auth?.ConfirmAndCloseAllConfirmationViews();
                    ThreadManager.Invoke(() => { DialogHost?.Close(DialogResult.OK); });
                }
                catch (Exception e)
                {
                    // The same cancel check applies to failures, so a cancelled run never sets
                    // Exception.
                    if (token.IsCancellationRequested) return;
                    Exception = e;
                    _auth?.ConfirmAndCloseAllConfirmationViews();
                    // None tells a failure apart from a success (OK) and from a user cancel
                    // (Cancel).
                    ThreadManager.Invoke(() => { DialogHost?.Close(DialogResult.None); });
                }               
            });
        }

        /// <summary>
        /// The button is labelled Cancel, so OK here means cancel. The base veto is respected
        /// first, and false is returned so the host does not go on as if OK were chosen.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Cancelling does not stop LoadVaultData; it only makes the background task drop its
            // result and skip closing.
            _cancelSource.Cancel();
            this.DialogHost?.Close(DialogResult.Cancel);

            return false;
        }

        /// <summary>
        /// Each Wait method returns a Task&lt;bool&gt;, which yields false when the user cancels
        /// the prompt. Several also store their task and progress flags on KeeperManager for other
        /// code to observe.
        /// </summary>
        public class KeeperAuthUI : IAuthUI, IAuthSsoUI, ISsoLogoutCallback
        {
            /// <summary>
            /// Guarded by locking on the stack itself. Wait loops push onto it; their finally
            /// blocks or ConfirmAndCloseAllConfirmationViews pop from it.
            /// </summary>
            private readonly System.Collections.Generic.Stack<KeeperConfirmationViewController> _confirmationViewControllers =
                new System.Collections.Generic.Stack<KeeperConfirmationViewController>();

            public KeeperAuthUI()
            {
            }

            /// <summary>
            /// Pops one dialog at a time under the lock but confirms it outside the lock, so a wait
            /// loop's finally block is not held up while the dialog closes. The loop ends when the
            /// stack is empty.
            /// </summary>
            public void ConfirmAndCloseAllConfirmationViews()
            {
                while (true)
                {
                    KeeperConfirmationViewController cvc;
                    lock (_confirmationViewControllers)
                    {
                        if (_confirmationViewControllers.Count == 0) break;
                        cvc = _confirmationViewControllers.Pop();
                    }

                    cvc.ConfirmAndClose();
                }
            }

            /// <summary>
            /// Marks device approval done and the data key as not yet received. The first pass
            /// shows the channel picker, and any result but OK yields false. If the channel action
            /// succeeds, the next pass shows a confirmation dialog, whose Cancel yields false and
            /// any other result true. If it throws, the picker is shown again.
            /// </summary>
            public Task<bool> WaitForDataKey(IDataKeyChannelInfo[] channels, CancellationToken token)
            {
                KeeperManager.DeviceApprovalDone = true;
                KeeperManager.DataKeyReceived = false;
                KeeperManager.DataKeyTask = Task.Run(async () =>
                {
                    IDataKeyChannelInfo channelInfo = null;
                    while (true)
                    {
                        if (channelInfo != null)
                        {
                            // Dialogs are created and shown on the UI thread through
                            // InvokeAndReturn, while this loop runs on a pool thread.
                            var confirmationViewController = ThreadManager.InvokeAndReturn(() => new KeeperConfirmationViewController(channelInfo));
                            // Pushed so it can be closed from ConfirmAndCloseAllConfirmationViews
                            // if login finishes while the dialog is still open.
                            lock (_confirmationViewControllers) _confirmationViewControllers.Push(confirmationViewController);

                            try
                            {
                                if (ThreadManager.InvokeAndReturn(() => confirmationViewController.ShowDialog()) == DialogResult.Cancel)
                                {
                                    return false;
                                }

                                return true;
                            }
                            finally
                            {
                                // The dialog is popped only if it is still on top, since
                                // ConfirmAndCloseAllConfirmationViews may already have removed it.
                                lock (_confirmationViewControllers)
                                if (_confirmationViewControllers.Count > 0 && _confirmationViewControllers.Peek() == confirmationViewController)
                                {
                                    var cvc = _confirmationViewControllers.Pop();
                                }

                                ThreadManager.Invoke(() => confirmationViewController.Release());
                            }
                        }

                        var bigBox = ThreadManager.InvokeAndReturn(() => new KeeperDataKeyViewController(channels));
                        try
                        {
                            if (ThreadManager.InvokeAndReturn(() => bigBox.ShowDialog()) != DialogResult.OK)
                            {
                                return false;
                            }

                            try
                            {
                                // If this throws, channelInfo stays null, so the next pass shows
                                // the picker again instead of a confirmation.
                                await bigBox.ChannelInfo.InvokeGetDataKeyAction();
                                channelInfo = bigBox.ChannelInfo;
                            }
                            catch (Exception e)
                            {
                                LogManager.LogDebugErrorWithoutErrorHandling(e);
                            }
                        }
                        finally
                        {
                            ThreadManager.Invoke(() => bigBox.Release());
                        }
                    }
                });

                return KeeperManager.DataKeyTask;
            }

            /// <summary>
            /// Resets all three progress flags. Only a push channel picked on the approval page
            /// moves on to the confirmation dialog; any other pick shows the page again. On the
            /// confirmation, Cancel yields false and Retry yields true. OK on an OTP channel
            /// submits the entered code.
            /// </summary>
            public Task<bool> WaitForDeviceApproval(IDeviceApprovalChannelInfo[] channels, CancellationToken token)
            {
                KeeperManager.DeviceApprovalDone = false;
                KeeperManager.TwoFactorDone = false;
                KeeperManager.DataKeyReceived = false;

                KeeperManager.DeviceApprovalTask = Task.Run(async () =>
                {
                    IDeviceApprovalChannelInfo channelInfo = null;
                    // Passed to the next confirmation dialog after the server rejects a submitted
                    // code.
                    var wasRetryClicked = false;
                    while (true)
                    {
                        if (channelInfo != null)
                        {
                            //Confirmation view
                            var confirmationViewController = ThreadManager.InvokeAndReturn(() => new KeeperConfirmationViewController(channelInfo, wasRetryClicked));
                            lock (_confirmationViewControllers) _confirmationViewControllers.Push(confirmationViewController);
                            try
                            {
                                var dialogResult = ThreadManager.InvokeAndReturn(() => confirmationViewController.ShowDialog());
                                if (dialogResult == DialogResult.Cancel)
                                {
                                    return false;
                                }
                                else if (dialogResult == DialogResult.Retry)
                                {
                                    return true;
                                }

                                if (dialogResult == DialogResult.OK
                                    && channelInfo is IDeviceApprovalOtpInfo otpChannel)
                                {
                                    try
                                    {
                                        await otpChannel.InvokeDeviceApprovalOtpAction(confirmationViewController.PushCode);
                                    }
                                    catch (KeeperApiException)
                                    {
                                        wasRetryClicked = true;
                                        // channelInfo is still set, so the loop rebuilds the
                                        // confirmation dialog rather than the approval page.
                                        continue;
                                    }
                                    catch (Exception e)
                                    {
                                        LogManager.LogDebugErrorWithoutErrorHandling(e);
                                    }
                                }

                                return true;
                            }
                            finally
                            {
                                lock (_confirmationViewControllers)
                                if (_confirmationViewControllers.Count > 0 && _confirmationViewControllers.Peek() == confirmationViewController)
                                {
                                    var cvc = _confirmationViewControllers.Pop();
                                }

                                ThreadManager.Invoke(() => confirmationViewController.Release());
                            }
                        }

                        //Keeper Approval page
                        var keeperApprovalViewController = ThreadManager.InvokeAndReturn(() => new KeeperDeviceApprovalViewController(channels));
                        try
                        {
                            var dialogResult = ThreadManager.InvokeAndReturn(() => keeperApprovalViewController.ShowDialog());
                            if (dialogResult == DialogResult.Cancel)
                            {
                                return false;
                            }

                            if (keeperApprovalViewController.ChannelInfo is IDeviceApprovalPushInfo pushChannel)
                            {
                                try
                                {
                                    // If sending the push fails, the error is logged and true is
                                    // returned without showing a confirmation.
                                    await pushChannel.InvokeDeviceApprovalPushAction();
                                    channelInfo = keeperApprovalViewController.ChannelInfo;
                                }
                                catch (Exception e)
                                {
                                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                                    return true;
                                }
                            }
                        }
                        finally
                        {
                            ThreadManager.Invoke(() => keeperApprovalViewController.Release());
                        }
                    }
                });

                return KeeperManager.DeviceApprovalTask;
            }

            /// <summary>
            /// Marks device approval done, then shows the SSO login dialog from a dedicated STA
            /// thread. A dialog closed without OK leaves ssoToken null and yields false. Otherwise
            /// the token is submitted; a failure is only logged, and the result is true.
            /// </summary>
            public Task<bool> WaitForSsoToken(ISsoTokenActionInfo actionInfo, CancellationToken token)
            {
                KeeperManager.DeviceApprovalDone = true;

                String ssoToken = null;
                var thread = new Thread(() =>
                {
                    var ssoLoginViewController = ThreadManager.InvokeAndReturn(() => new KeeperSSOLoginViewController(actionInfo.SsoLoginUrl));
                    try
                    {
                        if (ThreadManager.InvokeAndReturn(() => ssoLoginViewController.ShowDialog()) != DialogResult.OK)
                        {
                            return;
                        }

                        ssoToken = ssoLoginViewController.Token;
                    }
                    finally
                    {
                        ThreadManager.Invoke(() => ssoLoginViewController.Release());
                    }
                });

                // The apartment state has to be set before Start.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Join blocks the calling thread until the dialog closes, which makes ssoToken
                // safe to read in the task below.
                thread.Join();

                return Task.Run(async () =>
                {
                    if (ssoToken == null)
                    {
                        return false;
                    }

                    try
                    {
                        await actionInfo.InvokeSsoTokenAction(ssoToken);
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(e);
                    }

                    return true;
                });
            }

            /// <summary>
            /// The picker is shown with the retry flag. Retry on a push channel sends a push and
            /// then shows a confirmation; Retry on any other channel yields true. Otherwise a
            /// non-empty code on an app-code channel is submitted. Any other close besides Cancel
            /// shows the picker again.
            /// </summary>
            public Task<bool> WaitForTwoFactorCode(ITwoFactorChannelInfo[] channels, CancellationToken token)
            {
                KeeperManager.DeviceApprovalDone = true;
                KeeperManager.TwoFactorDone = false;

                KeeperManager.TwoFactorTask = Task.Run(async () =>
                {
                    ITwoFactorChannelInfo channelInfo = null;
                    var wasRetryClicked = false;
                    while (true)
                    {
                        if (channelInfo != null)
                        {
                            var confirmationViewController =
                                ThreadManager.InvokeAndReturn(() => new KeeperConfirmationViewController(channelInfo, wasRetryClicked));
                            lock (_confirmationViewControllers) _confirmationViewControllers.Push(confirmationViewController);
                            try
                            {
                                var dialogResult = ThreadManager.InvokeAndReturn(() => confirmationViewController.ShowDialog());
                                if (dialogResult == DialogResult.Cancel)
                                {
                                    return false;
                                }
                                else if (dialogResult == DialogResult.Retry)
                                {
                                    return true;
                                }

                                if (dialogResult == DialogResult.OK
                                    && channelInfo is ITwoFactorAppCodeInfo oneTimePassChannel)
                                {
                                    try
                                    {
                                        await oneTimePassChannel.InvokeTwoFactorCodeAction(confirmationViewController.PushCode);
                                    }
                                    catch (KeeperApiException)
                                    {
                                        wasRetryClicked = true;
                                        continue;
                                    }
                                    catch (Exception e)
                                    {
                                        LogManager.LogDebugErrorWithoutErrorHandling(e);
                                    }
                                }

                                return true;
                            }
                            finally
                            {
                                lock (_confirmationViewControllers)
                                if (_confirmationViewControllers.Count > 0)
                                {
                                    // The dialog is popped only if it is still on top, since
                                    // ConfirmAndCloseAllConfirmationViews may already have removed
                                    // it.
                                    if (_confirmationViewControllers.Peek() == confirmationViewController)
                                    {
                                        var cvc = _confirmationViewControllers.Pop();
                                    }
                                }

                                ThreadManager.Invoke(() => confirmationViewController.Release());
                            }
                        }

                        var twoKeeperApprovalViewController =
                            ThreadManager.InvokeAndReturn(() => new KeeperTwoFactorViewController(channels, wasRetryClicked));
                        try
                        {
                            var dialogResult = ThreadManager.InvokeAndReturn(() => twoKeeperApprovalViewController.ShowDialog());
                            if (dialogResult == DialogResult.Cancel)
                            {
                                return false;
                            }

                            if (twoKeeperApprovalViewController.ChannelInfo is ITwoFactorDurationInfo dcr)
                            {
                                // The chosen duration is copied before any push or code is sent,
                                // so that action carries it.
                                dcr.Duration = twoKeeperApprovalViewController.Duration;
                            }

                            if (dialogResult == DialogResult.Retry)
                            {
                                if (!(twoKeeperApprovalViewController.ChannelInfo is ITwoFactorPushInfo pushChannel))
                                {
                                    return true;
                                }

                                try
                                {
                                    await pushChannel.InvokeTwoFactorPushAction(twoKeeperApprovalViewController.PushAction);
                                    channelInfo = twoKeeperApprovalViewController.ChannelInfo;
                                }
                                catch (Exception e)
                                {
                                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                                }

                                // Continues whether or not the push worked. Success sets
                                // channelInfo, so a confirmation follows; failure leaves it null,
                                // so the picker returns.
                                continue;
                            }

                            if (!string.IsNullOrEmpty(twoKeeperApprovalViewController.Code) &&
                                twoKeeperApprovalViewController.ChannelInfo is ITwoFactorAppCodeInfo oneTimePassChannel)
                            {
                                try
                                {
                                    await oneTimePassChannel.InvokeTwoFactorCodeAction(twoKeeperApprovalViewController.Code);
                                }
                                catch (KeeperApiException)
                                {
                                    wasRetryClicked = true;
                                    // channelInfo is still null here, so continuing shows the
                                    // picker again with the retry flag set.
                                    continue;
                                }
                                catch (Exception e)
                                {
                                    LogManager.LogDebugErrorWithoutErrorHandling(e);
                                }

                                return true;
                            }
                        }
                        finally
                        {
                            ThreadManager.Invoke(() => twoKeeperApprovalViewController.Release());
                        }
                    }
                });

                return KeeperManager.TwoFactorTask;
            }

            /// <summary>
            /// Marks every earlier login step done and asks for the master password until it is
            /// accepted. An empty entry yields false.
            /// </summary>
            public Task<bool> WaitForUserPassword(IPasswordInfo passwordInfo, CancellationToken token)
            {
                KeeperManager.DeviceApprovalDone = true;
                KeeperManager.TwoFactorDone = true;
                KeeperManager.DataKeyReceived = true;

                return Task.Run(async () =>
                {
                    while (true)
                    {
                        var password = ThreadManager.InvokeAndReturn(() =>
                        {
                            return Kernel.UIService.ShowLoginPassword(UIResources.gbKeeperPassword, ImageResources.CredentialKeeperLarge);
                        });

                        if (string.IsNullOrEmpty(password))
                        {
                            return false;
                        }

                        // KeeperAuthFailed is swallowed so the prompt reappears. Any other error
                        // is logged and ends the loop, which still yields true.
                        try
                        {
                            await passwordInfo.InvokePasswordActionDelegate(password);
                            break;
                        }
                        catch (KeeperAuthFailed)
                        {
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(e);
                            break;
                        }
                    }

                    return true;
                });
            }

            /// <summary>
            /// Does nothing with the logout URL it is given.
            /// </summary>
            public void SsoLogoutUrl(string url)
            {
            }
        }
    }
}
