/*
 * Runs a web-based sign-in page inside a dialog that shows a WebKit WebView plus an extra
 * Diagnostic button. Open either loads the URL right away or, when the webView outlet is not
 * loaded yet, keeps it so that AwakeFromNib loads it. The nested frame-load delegate raises
 * OnNavigating for each committed load and clears the bindable loading flag once a frame finishes.
 * Status strings collect in an in-memory diagnostics list. The dialog's Cancel button is hidden
 * and OK becomes Close; both OK and Close() end in CloseWindow, which sets Canceled, may raise
 * OnClosing, and closes the host.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppKit;
using Client.Controls;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using RestSharp;
using WebKit;
using WebView = WebKit.WebView;

namespace Client
{
    [Register("LucidAuthenticationViewController")]
    public partial class LucidAuthenticationViewController : BaseViewController, IDaldevelAuthenticationBrowser, IAuthenticationDialog
    {
        #region Variables

        private string _scriptingSource;
        /// <summary>
        /// Holds a URL passed to Open before the webView outlet exists; AwakeFromNib loads it.
        /// </summary>
        private string _scriptingUrl;
        private string _scriptingUserName;
        /// <summary>
        /// Backing delegates for the explicit events; CloseWindow and the nested frame-load
        /// delegate invoke them directly.
        /// </summary>
        private DaldevelAuthenticationBrowserClosingEventHandler _closing;
        private DaldevelAuthenticationBrowserNavigatingEventHandler _navigating;
        /// <summary>
        /// Added to the dialog through AdditionalDialogControls; its Activated handler is attached
        /// in AwakeFromNib and detached in CloseWindow.
        /// </summary>
        private readonly NSButton _diagnosticButton = new NSButton();
        private readonly List<string> _diagnostics = new List<string>();
        /// <summary>
        /// Starts true; only the frame-load delegate's FinishedLoad sets it to false, and nothing
        /// here sets it back to true.
        /// </summary>
        private bool _loading = true;

        #endregion

        #region Constructors

        public LucidAuthenticationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LucidAuthenticationViewController(NSCoder coder) : base(coder)
        {
        }

        public LucidAuthenticationViewController() : base("LucidAuthenticationView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Events

        public event DaldevelAuthenticationBrowserClosingEventHandler OnClosing
        {
            add { this._closing += value; }
            remove { this._closing -= value; }
        }

        public event DaldevelAuthenticationBrowserNavigatingEventHandler OnNavigating
        {
            add { this._navigating += value; }
            remove { this._navigating -= value; }
        }
            
        #endregion

        #region Properties

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            // Returns a new one-element array on each call, always holding the same button
            // instance.
            get { return new[] { _diagnosticButton }; }
        }

        /// <summary>
        /// Set only by CloseWindow to its ok argument, so it is true after the OK/Close button path
        /// and false after Close().
        /// </summary>
        public bool Canceled { get; private set; }

        public string Source
        {
            get => _scriptingSource; set
            {
                _scriptingSource = value;

                // Null or empty values are stored but not logged.
                if (!String.IsNullOrEmpty(_scriptingSource))
                {
                    AddDiagnostic("Status: Source " + _scriptingSource + " opened");
                }
            }
        }

        public string UserName
        {
            get => _scriptingUserName; set
            {
                _scriptingUserName = value;

                if (!String.IsNullOrEmpty(_scriptingUserName))
                {
                    // Adds to the list directly; AddDiagnostic does the same thing, so the result
                    // is the same.
                    _diagnostics.Add("Status: Current user " + _scriptingUserName + " opened");
                }
            }
        }

        public new LucidAuthenticationView View => (LucidAuthenticationView)base.View;

        [Export("loading")]
        private bool Loading
        {
            get => _loading;
            set
            {
                WillChangeValue("loading");
                _loading = value;
                DidChangeValue("loading");
            }
        }

        [Outlet]
        private NSTextView diagnosticTextView { get; set; }

        [Outlet]
        private WebView webView { get; set; }

        [Outlet]
        private NSLayoutConstraint webViewTrailingConstraint { get; set; }

        #endregion

        #region Methods

        public void AddDiagnostic(string log)
        {
            // Nothing shown here trims the list, so every entry stays for the controller's
            // lifetime.
            _diagnostics.Add(log);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // DialogHost is null when the controller is not shown inside a dialog, and then the
            // buttons are left untouched.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.butClose;
            }

            webView.FrameLoadDelegate = new WebFrameLoadDelegate(this);

            // Starts the web view flush with the trailing edge; OnAnimationDiagnostic switches
            // this constant between 0 and 382.
            webViewTrailingConstraint.Constant = 0;
            _diagnosticButton.BezelStyle = NSBezelStyle.Rounded;
            _diagnosticButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _diagnosticButton.Title = UIResources.butDiagnostic;
            _diagnosticButton.Activated += Diagnostic_Activated;

            // Loads a URL that Open received before the nib finished loading.
            if (!String.IsNullOrEmpty(_scriptingUrl))
            {
                webView.MainFrameUrl = _scriptingUrl;
            }
        }

        public void Close()
        {
            AddDiagnostic("Status: Close called");

            // Passing false skips the OnClosing event and closes the host with DialogResult.OK.
            CloseWindow(false);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;
            
            CloseWindow(true);

            // Always returns false so the base dialog does not close itself; CloseWindow has
            // already closed the host.
            return false;
        }

        public void Open(string url)
        {
            // The Uri constructor throws for a relative or malformed URL, and that happens before
            // the URL is stored or loaded.
            var uri = new Uri(url);
            AddDiagnostic("Status: Open URL called with host " + uri.AbsolutePath + " opened");

            // Before the nib loads, the URL is only stored and AwakeFromNib navigates to it later.
            if (webView == null)
            {
                _scriptingUrl = url;
            }
            else
            {
                ThreadManager.Invoke(() => { webView.MainFrameUrl = url; }, false, false);
            }
        }

        public void SetObjectForScripting(object forScripting)
        {
        }

        public DialogResult ShowDialog()
        {
            return this.ShowDialog(null);
        }

        /// <summary>
        /// For ok = true: Canceled becomes true, OnClosing fires with true, and the host closes
        /// with DialogResult.Cancel. For ok = false: there is no event and the host closes with
        /// DialogResult.OK.
        /// </summary>
        private void CloseWindow(bool ok)
        {
            Canceled = ok;

            if (ok)
            {
                _closing?.Invoke(this, ok);
            }

            _diagnosticButton.Activated -= Diagnostic_Activated;

            DialogHost?.Close(ok ? DialogResult.Cancel : DialogResult.OK);
        }

        #endregion

        private void UnhandleUIElements()
        {
            // Each outlet is disposed and then set to null, so a second call finds nothing left to
            // dispose.
            if (webView != null)
            {
                webView.Dispose();
                webView = null;
            }

            if (diagnosticTextView != null)
            {
                diagnosticTextView.Dispose();
                diagnosticTextView = null;
            }

            if (webViewTrailingConstraint != null)
            {
                webViewTrailingConstraint.Dispose();
                webViewTrailingConstraint = null;
            }
        }

        /// <summary>
        /// Animates over 0.25 s with the default timing curve; a constant of 0 or less becomes 382
        /// and any positive value goes back to 0.
        /// </summary>
        private void OnAnimationDiagnostic(NSAnimationContext ctx)
        {
            ctx.Duration = 0.25;
            ctx.TimingFunction = CoreAnimation.CAMediaTimingFunction.FromName(CoreAnimation.CAMediaTimingFunction.Default);

            ((NSLayoutConstraint) webViewTrailingConstraint.Animator).Constant = webViewTrailingConstraint.Constant <= 0 ? 382 : 0;
        }

        /// <summary>
        /// Keeps a reference to its controller so load callbacks can log, raise OnNavigating and
        /// update Loading.
        /// </summary>
        private class WebFrameLoadDelegate : BaseWebFrameLoadDelegate
        {
            private readonly LucidAuthenticationViewController _controller;

            public WebFrameLoadDelegate(LucidAuthenticationViewController controller) : base(false, false)
            {
                _controller = controller;
            }
            
            public override void CommitedLoad(WebView sender, WebFrame forFrame)
            {
                // Rebuilds a Uri from the frame's request URL, logs its path, and passes the
                // controller as the sender to OnNavigating subscribers.
                var uri = new Uri(forFrame.DataSource.Request.Url.ToString());
                _controller.AddDiagnostic("Status: Committed load to host " + uri.AbsolutePath + " opened");
                _controller._navigating?.Invoke(_controller, uri);
            }

            public override void FinishedLoad(WebView sender, WebFrame forFrame)
            {
                _controller.Loading = false;
            }
        }
    }
}
