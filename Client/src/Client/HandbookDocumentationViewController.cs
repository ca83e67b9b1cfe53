using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.Threading.Tasks;
using WebKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Resources.Html;
using Client.Controls;
using System.Linq;
using Newtonsoft.Json;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Connections;

namespace Client
{
    [Register("HandbookDocumentationViewController")]
    public partial class HandbookDocumentationViewController : BaseViewController, IWKScriptMessageHandler
    {
        private string butMaximizeToolTip;
        private NSWindow fullscreenWindow;
        private nint fullScreenWindowModalSession;
        private readonly bool isEditor;
        private readonly ConnectionHandbookViewController parent;
        private string plainTextValue;
        private readonly System.Collections.Generic.List<AttachmentItem> attachments = new System.Collections.Generic.List<AttachmentItem>();
        private DashboardWebView webView;

        public HandbookDocumentationViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HandbookDocumentationViewController (NSCoder coder) : base(coder)
        {
        }

        public HandbookDocumentationViewController(ConnectionEngine engine, ConnectionHandbookViewController parent, bool isEditor) : base(engine, "HandbookDocumentationView", NSBundle.MainBundle)
        {
            this.parent = parent;
            this.isEditor = isEditor;
        }

        [Export("butMaximizeToolTip")]
        public string ButMaximizeToolTip
        {
            get { return this.butMaximizeToolTip; }
            set
            {
                this.WillChangeValue("butMaximizeToolTip");
                this.butMaximizeToolTip = value;
                this.DidChangeValue("butMaximizeToolTip");
            }
        }

        public bool Changed { get; set; }

        public Connection Connection { get; set; }

        public ConnectionHandbookPage Page { get; private set; }

        [Export("isEditor")]
        private bool IsEditor => this.isEditor;

        [Export("plainTextValue")]
        private string PlainTextValue
        {
            get { return this.plainTextValue; }
            set
            {
                this.WillChangeValue("plainTextValue");
                this.plainTextValue = value;
                this.DidChangeValue("plainTextValue");
            }
        }

        public new HandbookDocumentationView View => (HandbookDocumentationView)base.View;

        [Outlet]
        private ActionBar acBar { get; set; }

        [Outlet]
        private NSTabView documentationTabs { get; set; }

        [Outlet]
        private NSTabViewItem plainTab { get; set; }

        [Outlet]
        private NSTabViewItem webTab { get; set; }

        public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
        {
            NSObject messageBody = message.Body;
            string action = (messageBody as NSString).ToString();

            Task.Run(() =>
            {
                ThreadManager.Invoke(async () =>
                {
                    switch (action)
                    {
                        case "Ready":
                            if (this.Page is null)
                            {
                                this.RequestHandbookRefresh();

                                if (this.parent.Page is null)
                                    return;
                            }

                            string text = this.Page.Data;
                            string script = string.Empty;
                            switch (this.Page.DocumentationType)
                            {
                                case DocumentationType.Markdown:
                                    script = $"window.loadMarkdown(\"{System.Web.HttpUtility.JavaScriptStringEncode(text)}\")";
                                    break;
                                case DocumentationType.Html:
                                    text = System.Text.RegularExpressions.Regex.Replace(text, @"(?<!\\)&lt;", "<");
                                    text = System.Text.RegularExpressions.Regex.Replace(text, @"(?<!\\)&gt;", ">");
                                    script = $"window.setContent('{System.Web.HttpUtility.JavaScriptStringEncode(text)}');";
                                    break;
                                case DocumentationType.Form:
                                    script = $"window.setFormData('{System.Web.HttpUtility.JavaScriptStringEncode(text)}')";
                                    break;
                            }

                            string setThemeScript = this.View.EffectiveAppearance.IsDarkMode()
                                ? "window.setTheme('dark');"
                                : "window.setTheme('light');";

                            webView.EvaluateJavaScript(setThemeScript, (result, error) => { });
                            webView.EvaluateJavaScript(new NSString(script), (result, error) => { });
                            break;

                        case "NativeImage":
                            this.ButImages_ItemClick();
                            break;

                        case "MaximizeMinimize":
                            this.ButMaximizeClick();
                            break;

                        case "Change":
                            this.Changed = true;
                            break;

                        case "Save":
                            parent.Save();
                            break;

                        default:
                            if (action.StartsWith("ChangePage:"))
                            {
                                string pageId = action.Substring(11);
                                parent.RefreshHandbook(pageId);
                            }
                            else if (action.StartsWith("CreateImage"))
                            {
                                string[] split = action.Split(':');
                                string imageId = split[1];
                                string mimeType = split[3].Substring(0, split[3].IndexOf(';'));
                                string imageData = split[3].Split(',')[1];

                                try
                                {
                                    AttachmentItem attachmentItem = new AttachmentItem();
                                    attachmentItem.ID = Guid.Parse(imageId);
                                    attachmentItem.ConnectionID = this.Connection.ID;
                                    attachmentItem.Filename = imageId + FileManager.GetExtensionFromMimeType(mimeType);
                                    attachmentItem.PrivateSubType = PrivateAttachmentType.Image.ToString();
                                    attachmentItem.IsPrivate = true;

                                    GroupConnectionTypeManager.EnsureNonVirtualGroup(this.Engine, this.Connection);

                                    ConnectionManager.DataSource.Attachment.SaveAttachment(attachmentItem, Convert.FromBase64String(imageData));
                                    UpdateTemporaryAttachmentFolder();

                                    attachmentItem.Filename = imageId + FileManager.GetExtensionFromMimeType(mimeType);
                                    await this.webView.EvaluateJavaScriptAsync("window.refreshImages('" + imageId + "');");
                                }
                                catch (Exception ex)
                                {
                                    LogManager.LogSilentError(ex);
                                }
                            }
                            else if (action.StartsWith("OpenURL:"))
                            {
                                string url = action.Substring(8);

                                if (!string.IsNullOrEmpty(url))
                                {
                                    WebBrowserService.OpenBrowser(url);
                                }
                            }

                            break;
                    }

                });
            });
        }

        public void ExecuteCommand(string command)
        {
            this.webView.EvaluateJavaScript(command, null);
        }

        public async Task<bool> FormDataContainsUserData()
        {
            if (this.Page.DocumentationType == DocumentationType.Form)
            {
                var result = await this.webView.EvaluateJavaScriptAsync("window.formDataContainsUserData()") as NSNumber;

                if (result is null)
                    return false;

                return result.BoolValue;
            }

            return false;
        }

        public void InitializeView(DocumentationType type)
        {
            this.View.TranslatesAutoresizingMaskIntoConstraints = false;
            this.documentationTabs.TranslatesAutoresizingMaskIntoConstraints = false;
            this.acBar.TranslatesAutoresizingMaskIntoConstraints = false;

            if (!this.isEditor)
            {
                this.acBar.Hidden = true;
                this.acBar.RemoveConstraints(this.acBar.Constraints);
            }

            this.acBar.AddActionButton(this.butSave_click, Resources.SaveTemplate, UIResources.lblSave);

            this.InitializeWebView();
        }

        public void Save(ConnectionEngine engine, ConnectionHandbookPage[] currentHandbookPages, Connection connection)
        {
            ThreadManager.Invoke(async () =>
            {
                switch (this.Page.DocumentationType)
                {
                    case DocumentationType.Markdown:
                        this.Page.Data = await this.GetMarkdown();
                        break;

                    case DocumentationType.Html:
                        this.Page.Data = await this.GetHtml();
                        break;

                    case DocumentationType.PlainText:
                        this.Page.Data = this.PlainTextValue;
                        break;

                    case DocumentationType.Form:
                        this.Page.Data = await this.GetFormData();
                        break;
                }

                UpdatePages(engine, currentHandbookPages, connection);

                if (this.Page.DocumentationType == DocumentationType.Html && this.IsEditor)
                {
                    this.webView.EvaluateJavaScript("window.resetDirtyFlag();", null);
                }

                if (this.Page.DocumentationType == DocumentationType.Form)
                {
                    this.webView.EvaluateJavaScript("window.clearChange();", null);
                }
            });
        }

        public void UpdateShownHandbook(ConnectionHandbookPage newPage)
        {
            this.Page = newPage;

            if (this.Page.DocumentationType == DocumentationType.PlainText)
            {
                this.documentationTabs.Select(this.plainTab);
                this.PlainTextValue = this.Page.Data;
            }
            else
            {
                this.documentationTabs.Select(this.webTab);

                string htmlResource = string.Empty;

                switch (this.Page.DocumentationType)
                {
                    case DocumentationType.Markdown:
                        htmlResource = this.isEditor
                            ? "Daldevel.RemoteDesktopManager.Resources.Html.MarkdownToastUIEditor.htm"
                            : "Daldevel.RemoteDesktopManager.Resources.Html.MarkdownToastUIViewer.htm";
                        break;

                    case DocumentationType.Form:
                        htmlResource = this.isEditor
                            ? "Daldevel.RemoteDesktopManager.Resources.Html.FormBuilderEditor.htm"
                            : "Daldevel.RemoteDesktopManager.Resources.Html.FormBuilderViewer.htm";
                        break;

                    default:
                        htmlResource = this.isEditor
                            ? "Daldevel.RemoteDesktopManager.Resources.Html.HtmlTinyMCEEditor.htm"
                            : "Daldevel.RemoteDesktopManager.Resources.Html.HtmlTinyMCEViewer.htm";
                        break;
                }

                string agentPath = HtmlAssetManager.CacheAsset(htmlResource);
                NSUrl url = NSUrl.CreateFileUrl(new[] { agentPath });
                NSUrl rootUrl = NSUrl.CreateFileUrl(new[] { System.IO.Path.GetDirectoryName(agentPath) });

                this.webView.LoadFileUrl(url, rootUrl);
            }
        }

        private void ButImages_ItemClick()
        {
            ConnectionHandbookImagesViewController controller = new ConnectionHandbookImagesViewController(this.Engine, this.Connection);

            try
            {
                System.Windows.Forms.DialogResult result = DialogHelper.RunSheetForController(controller, true);

                if (result is System.Windows.Forms.DialogResult.Abort or System.Windows.Forms.DialogResult.OK)
                {
                    this.UpdateTemporaryAttachmentFolder();

                    if (result == System.Windows.Forms.DialogResult.Abort)
                    {
                        string script = string.Empty;

                        switch (this.Page.DocumentationType)
                        {
                            case DocumentationType.Html:
                                script = $"tinymce.get('editor').insertContent('<img src=\"images/{controller.SelectedItem.Item.ID}\" alt=\"{System.Web.HttpUtility.HtmlEncode(controller.SelectedItem.Item.Filename)}\" />');";
                                break;

                            case DocumentationType.Markdown:
                                script = $"window.ToastUI.commandManager.exec(\"addImageStandard\", {{alt: \"{System.Web.HttpUtility.JavaScriptStringEncode(controller.SelectedItem.Item.Filename)}\", destination: \"{controller.SelectedItem.Item.ID}\"}})";
                                break;
                        }

                        _ = this.webView.EvaluateJavaScriptAsync(script);
                    }
                }
            }
            finally
            {
                controller.Release();
            }
        }

        private void ButMaximizeClick()
        {
            if (this.fullscreenWindow != null)
            {
                this.fullscreenWindow.Close();
                this.ButMaximizeToolTip = UIResources.mnuMaximize;
            }
            else
            {
                this.fullscreenWindow = new NSWindow();
                this.fullscreenWindow.Delegate = new CustomWindowDelegate(this);
                this.View.RemoveFromSuperview();
                this.fullscreenWindow.ContentView = this.View;
                this.fullscreenWindow.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Resizable;
                this.fullscreenWindow.SetFrame(NSScreen.MainScreen.VisibleFrame, true, true);
                this.ButMaximizeToolTip = UIResources.mnuMinimize;

                this.fullScreenWindowModalSession = NSApplication.SharedApplication.RunModalForWindow(fullscreenWindow);
                this.ButMaximizeToolTip = UIResources.mnuMaximize;
            }
        }

        private void butSave_click(object sender, EventArgs args)
        {
            this.parent.Save();
        }

        private void EnsureTempFolderExist()
        {
            string folder = System.IO.Path.Combine(FileManager.TempDirectory, "Handbook", this.Connection.ID.ToString());

            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }
        }

        private async Task<string> GetFormData()
        {
            var data = await this.webView.EvaluateJavaScriptAsync("window.getFormData();");
            var dataString = data as NSString;
            return dataString.ToString();
        }

        private async Task<string> GetHtml()
        {
            var data = await this.webView.EvaluateJavaScriptAsync("window.getContent();");
            var dataString = data as NSString;
            return dataString.ToString();
        }

        private async Task<string> GetMarkdown()
        {
            var data = await this.webView.EvaluateJavaScriptAsync("window.getMarkdown();");
            var dataString = data as NSString;

            return dataString.ToString();
        }

        private void InitializeWebView()
        {
            WKUserContentController wKUserContentController = new WKUserContentController();
            wKUserContentController.AddScriptMessageHandler(this, "nativeListener");

            WKWebViewConfiguration wkwebViewConfiguration = new WKWebViewConfiguration();
            WKPreferences wKPreferences = new WKPreferences();
            wKPreferences.JavaScriptCanOpenWindowsAutomatically = true;
            wkwebViewConfiguration.Preferences = wKPreferences;
            wkwebViewConfiguration.UserContentController = wKUserContentController;

            this.webView = new DashboardWebView(CGRect.Empty, wkwebViewConfiguration);

            if (this.isEditor)
            {
                this.webView.UIDelegate = new UIDelegate();
            }

            this.webTab.View.AddSubview(this.webView);

            this.webView.TranslatesAutoresizingMaskIntoConstraints = false;

            this.webTab.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.webView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.webTab.View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.webView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.webTab.View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.webView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.webTab.View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(this.webView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.webTab.View, NSLayoutAttribute.Left, 1, 0)
            });

            this.webView.LoadHtmlString(string.Empty, null);
        }

        private void RequestHandbookRefresh()
        {
            this.parent.RefreshHandbook();
            this.Page = this.parent.Page;
        }

        private void UpdatePages(ConnectionEngine engine, ConnectionHandbookPage[] currentHandbookPages, Connection connection)
        {
            DateTime now = DateTime.UtcNow;

            foreach (var cnp in currentHandbookPages)
            {
                cnp.ModifiedUsername = engine.DataSource.Context.User.CurrentLoggedUserName;
                cnp.ModifiedLoggedUsername = SecurityManager.CurrentWindowsUserName;
                cnp.ModifiedDate = now;
            }

            HandbookManager.SaveHandbookPagesToConnection(engine, currentHandbookPages, connection);
        }

        private void ReleaseDesignerOutlets()
        {
            if (this.acBar != null)
            {
                this.acBar.Dispose();
                this.acBar = null;
            }

            if (this.documentationTabs != null)
            {
                this.documentationTabs.Dispose();
                this.documentationTabs = null;
            }

            if (this.plainTab != null)
            {
                this.plainTab.Dispose();
                this.plainTab = null;
            }

            if (this.webTab != null)
            {
                this.webTab.Dispose();
                this.webTab = null;
            }
        }

        private class CustomWindowDelegate : NSWindowDelegate
        {
            private readonly HandbookDocumentationViewController host;
            private readonly NSView parentView;

            public CustomWindowDelegate(HandbookDocumentationViewController host)
            {
                this.host = host;
                this.parentView = this.host.View.Superview;
            }

            public override void WillClose(NSNotification notification)
            {
                NSView contentView = this.host.fullscreenWindow.ContentView;
                NSApplication.SharedApplication.StopModalWithCode(this.host.fullScreenWindowModalSession);
                this.host.fullscreenWindow = null;

                contentView.TranslatesAutoresizingMaskIntoConstraints = false;
                contentView.RemoveFromSuperview();
                this.parentView.AddSubview(contentView);

                this.parentView.AddConstraint(NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this.parentView, NSLayoutAttribute.Leading, 1, 0));
                this.parentView.AddConstraint(NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this.parentView, NSLayoutAttribute.Trailing, 1, 0));
                this.parentView.AddConstraint(NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.parentView, NSLayoutAttribute.Bottom, 1, 0));
                this.parentView.AddConstraint(NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.parentView, NSLayoutAttribute.Top, 1, 0));
            }
        }

        private class UIDelegate : WKUIDelegate
        {
            public override void RunOpenPanel(WKWebView webView, WKOpenPanelParameters parameters, WKFrameInfo frame, Action<NSUrl[]> completionHandler)
            {
                string[] urlString = new string[0];
                UIService.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, filenames => { urlString = filenames; }, false, true);

                if (ArrayUtils.IsNullOrEmpty(urlString))
                {
                    completionHandler(null);
                    return;
                }

                var urls = new System.Collections.Generic.List<NSUrl>();

                foreach (string filename in urlString)
                {
                    NSString path = new NSString(filename);
                    NSUrl url = NSUrl.FromFilename(path.ToString());
                    urls.Add(url);
                }

                completionHandler(urls.ToArray());
            }
        }
    }
}
