/*
 * Edits how a web page is filled in automatically: the browser, the private-session mode, the ids
 * of the form, user name, domain, password, one-time password and submit controls, and custom
 * items, all read and written through properties over the widgets. Discovery fills these ids from
 * a live page. OnDiscover loads the address in a hidden WebView, each finished load restarts a 500
 * ms timer, and the timer's tick asks the view for the page's outer HTML. JsReadyHandler passes
 * that HTML to Discover, which parses it with HtmlAgilityPack, and then re-enables the Discover
 * button that OnDiscover disabled. In view mode the constructor makes the editors read-only and
 * disables OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using HtmlAgilityPack;
using Timer = System.Timers.Timer;

namespace Client.Windows
{
    public class WebAdvancedSettingsWindow : BaseModalDialog
    {
        [UI] private readonly Box boxHtmlElements;
        [UI] private readonly Button butAdd, butDiscover, butOk;

        [UI] private readonly ComboBox cbBrowser, cbSubmit, cbPrivateSession;

        [UI] private readonly Label lblNotSupported;
        [UI] private readonly Entry txtFormID, txtUsername, txtDomain, txtPassword, txtOTP, txtSubmit;
        [UI] private readonly FlowBox fbCustom;
        [UI] private readonly FlowBox imgPrivateSessionWarning;
        /// <summary>
        /// Passed to each restored custom item and used when resolving variables in the address; it
        /// may be null.
        /// </summary>
        private readonly Connection connection;
        /// <summary>
        /// Set by the timer tick and cleared by OnDiscover; while it is true, load events no longer
        /// restart the timer, so redirects or scripted loads after the HTML request do not cause a
        /// second read.
        /// </summary>
        private bool hasDiscovered;
        private readonly string webAddress;
        /// <summary>
        /// Used as a one-shot debounce: each finished load restarts it, so the HTML is read only
        /// after 500 ms pass without another finished load.
        /// </summary>
        private readonly Timer webTimer = new Timer();
        private readonly WebView webView;

        public WebAdvancedSettingsWindow(string webAddress, Connection connection = null, bool isViewMode = false)
            : this(webAddress, connection, isViewMode, BuilderHelper.CreateBuilder())
        {
        }

        private WebAdvancedSettingsWindow(string webAddress, Connection connection, bool isViewMode, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(WebAdvancedSettingsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.webAddress = webAddress;

            cbBrowser.PopulateLocalized<WebBrowserApplication>();

            // NotSet is left out of the initial list, and the Default entry also shows, in
            // parentheses, the global option it falls back to.
            cbPrivateSession.PopulateLocalized(excluded: new []{WebPrivateSessionMode.NotSet}, specialItemTexts: new Dictionary<WebPrivateSessionMode, string>()
            {
                {WebPrivateSessionMode.Default, $"{Daldevel.RemoteDesktopManager.Properties.BusinessResources.WebPrivateSessionMode_Default} ({OptionManager.Options.WebPrivateSessionMode.GetEnumText()})"}
            });

            // Stays hidden; it only loads the page so its HTML can be read for discovery.
            webView = new WebView(false)
            {
                Visible = false
            };

            webView.OnLoadChanged += LoadChangedHandler;
            webView.OnJsReadyHandler += JsReadyHandler;
            
            boxHtmlElements.Add(webView);

            webTimer.Interval = 500;
            webTimer.Elapsed += WebTimer_Tick;

            if (isViewMode)
            {
                cbBrowser.Sensitive = false;
                cbPrivateSession.Sensitive = false;
                txtFormID.IsEditable = false;
                txtUsername.IsEditable = false;
                txtDomain.IsEditable = false;
                txtPassword.IsEditable = false;
                txtOTP.IsEditable = false;
                cbSubmit.Sensitive = false;
                fbCustom.Sensitive = false;
                butAdd.Sensitive = false;
                butOk.Sensitive = false;
            }
        }

        public WebBrowserApplication WebBrowser
        {
            get => cbBrowser.GetSelectedValue<WebBrowserApplication>();
            set => cbBrowser.SetValue(value);
        }

        public string FormID
        {
            get => txtFormID.Text;
            set => txtFormID.Text = value;
        }

        public string Username
        {
            get => txtUsername.Text;
            set => txtUsername.Text = value;
        }

        public string Domain
        {
            get => txtDomain.Text;
            set => txtDomain.Text = value;
        }

        public string Password
        {
            get => txtPassword.Text;
            set => txtPassword.Text = value;
        }

        public string OneTimePassword
        {
            get => txtOTP.Text;
            set => txtOTP.Text = value;
        }

        public string Submit
        {
            get => txtSubmit.Text;
            set => txtSubmit.Text = value;
        }

        public WebPrivateSessionMode PrivateSessionMode
        {
            get => cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>();
            set
            {
                cbPrivateSession.ClearStore();
                // The list is rebuilt so that NotSet is offered only when it is the value being
                // set; for any other value NotSet is excluded, as in the constructor's list.
                cbPrivateSession.PopulateLocalized(value, value == WebPrivateSessionMode.NotSet ? new WebPrivateSessionMode[0] : new[] {WebPrivateSessionMode.NotSet}, new Dictionary<WebPrivateSessionMode, string>()
                {
                    {WebPrivateSessionMode.Default, $"{Daldevel.RemoteDesktopManager.Properties.BusinessResources.WebPrivateSessionMode_Default} ({OptionManager.Options.WebPrivateSessionMode.GetEnumText()})"}
                });
            }
        }

        /// <summary>
        /// Save is called on every custom item each time this property is read, and only the items
        /// for which it returns true are included.
        /// </summary>
        public WebCustomAutoFillHtmlItem[] CustomControlItems =>
            fbCustom.Children.Where(c => c is WebCustomHtmlItem a && a.Save())
                .Select(w => ((WebCustomHtmlItem)w).CustomControlItem)
                .ToArray();

        /// <summary>
        /// Returns true when a user name or password control was found. A first pass over all
        /// elements takes the first text input as the user name and the last password input as the
        /// password, and collects submit candidates. The HtmlDiscover pass then overrides both when
        /// it finds an input directly followed by a password field.
        /// </summary>
        private bool Discover(string html)
        {
            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);

            // The current value is kept before the submit list is cleared, so that it can be put
            // back if clearing and reselecting leaves the field empty.
            var submit = Submit;
            (cbSubmit.Model as ListStore)?.Clear();
            HtmlNode username = null;
            HtmlNode password = null;

            foreach (var element in htmlDocument.DocumentNode.Descendants())
            {
                // Each element is checked inside its own try, so an element that throws is skipped
                // and the scan goes on.
                try
                {
                    if (string.Compare(element.Name, "input", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!element.Attributes.Contains("type"))
                        {
                            continue;
                        }

                        // Hidden inputs are matched ignoring case, while the switch below compares
                        // the type value exactly.
                        if (string.Compare(element.Attributes["type"].Value, "hidden", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }

                        switch (element.Attributes["type"].Value)
                        {
                            // Only the first text input is kept, whereas a later password input
                            // replaces an earlier one.
                            case "text":
                                if (username == null)
                                {
                                    username = element;
                                }

                                break;
                            case "password":
                                password = element;
                                break;
                            case "submit":
                            {
                                var id = GetHtmlControlId(element);
                                if (!string.IsNullOrEmpty(id))
                                {
                                    (cbSubmit.Model as ListStore)?.AppendValues(id);
                                }

                                break;
                            }
                        }
                    } 
                    else if (string.Compare(element.Name, "button", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!element.Attributes.Contains("type"))
                        {
                            continue;
                        }

                        if (element.Attributes["type"].Value == "submit")
                        {
                            var id = GetHtmlControlId(element);
                            if (!string.IsNullOrEmpty(id))
                            {
                                (cbSubmit.Model as ListStore)?.AppendValues(id);
                            }
                        }
                    }
                    else if (string.Compare(element.Name, "a", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!element.Attributes.Contains("href"))
                        {
                            continue;
                        }

                        // Links that post back an ASP.NET form through this script call work as
                        // submit controls, so their ids are offered as candidates too.
                        if (element.Attributes["href"].Value.Contains("javascript:WebForm_DoPostBackWithOptions", StringComparison.OrdinalIgnoreCase))
                        {
                            var id = GetHtmlControlId(element);
                            if (!string.IsNullOrEmpty(id))
                            {
                                (cbSubmit.Model as ListStore)?.AppendValues(id);
                            }
                        }

                    }
                }
                catch
                {
                    // ignore
                }
            }

            // Selects the first collected candidate, which then becomes the submit value.
            if (cbSubmit.Model.IterNChildren() >= 1)
            {
                cbSubmit.Active = 0;
            }

            // Example: the field held "btnLogin" and no candidate was found, so clearing left it
            // empty; it gets "btnLogin" back. If a candidate was selected, that candidate stays.
            if (!string.IsNullOrEmpty(submit) && string.IsNullOrEmpty(Submit))
            {
                Submit = submit;
            }

            var controlItems = HtmlDiscover.ExtractInputs(htmlDocument);
            var foundUsername = HtmlDiscover.GetUserTextBox(controlItems);
            var foundPassword = HtmlDiscover.GetPasswordTextBox(controlItems);

            if (foundUsername != null)
            {
                username = foundUsername;
            }

            if (foundPassword != null)
            {
                password = foundPassword;
            }

            if (username != null)
            {
                txtUsername.Text = GetHtmlControlId(username);
            }

            if (password != null)
            {
                txtPassword.Text = GetHtmlControlId(password);
            }

            // Walks up from the user name control, or from the password control when there is no
            // user name, to the nearest enclosing form and takes that form's id. Without a form
            // ancestor the form id keeps its old value.
            for (var element = (HtmlNode)username ?? password; element != null; element = element.ParentNode)
            {
                if (string.Compare(element.Name, "form", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    continue;
                }

                txtFormID.Text = GetHtmlControlId(element);
                break;
            }

            return username != null || password != null;
        }

        /// <summary>
        /// Prefers the id, then the name attribute, and otherwise gives an empty string. Example:
        /// an input with id "u" and name "user" gives "u", one with only name "user" gives "user",
        /// and null gives "".
        /// </summary>
        private static string GetHtmlControlId(HtmlNode item)
        {
            if (item == null)
            {
                return string.Empty;
            }

            var name = string.Empty;
            if (item.Attributes.Contains("name"))
            {
                name = item.Attributes["name"].Value;
            }

            if (!string.IsNullOrEmpty(item.Id))
            {
                return item.Id;
            }

            return name;
        }

        private void AddCustomHtmlItem(WebCustomAutoFillHtmlItem item)
        {
            fbCustom.Add(new WebCustomHtmlItem(item, connection));
        }

        #region event handlers

        /// <summary>
        /// Fills the fields with placeholder tokens in place of control ids; the submit entry gets
        /// "[Enter]".
        /// </summary>
        private void OnAutomatic(object sender, EventArgs args)
        {
            txtUsername.Text = "[UserName]";
            txtPassword.Text = "[Password]";
            cbSubmit.Entry.Text = "[Enter]";
        }


        private void OnDiscover(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(webAddress))
            {
                UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.WebsiteRequired);
                return;
            }

            // Cleared so that the load events of this new navigation restart the timer again.
            hasDiscovered = false;

            try
            {
                // The button stays disabled until JsReadyHandler has analysed the page, so a
                // second discovery cannot start in the meantime; it is re-enabled at once if the
                // address is rejected.
                butDiscover.Sensitive = false;
                // Variables in the address are resolved against the connection before the page is
                // opened.
                webView.Open(VariableManager.ReplaceVariables(webAddress, connection, 0, true, null));
            }
            catch (ArgumentException ex)
            {
                butDiscover.Sensitive = true;
                UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToNavigateTheUrlPleaseMakeSureTheURLIsValid, false);

                LogManager.LogDebug(ex, false, true);
            }
        }

        private void OnAddCustomElement(object sender, EventArgs args)
        {
            fbCustom.Add(new WebCustomHtmlItem());
        }

        private void OnPrivateSessionModeChange(object sender, EventArgs args)
        {
            // The warning shows only while NotSet is selected.
            imgPrivateSessionWarning.Visible = cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>() == WebPrivateSessionMode.NotSet;
        }

        #endregion

        #region webview

        /// <summary>
        /// Runs when the script requested by WebTimer_Tick has a result, which is the page's HTML.
        /// Discover analyses it, and then the user is told whether a user name or password control
        /// was found.
        /// </summary>
        private void JsReadyHandler()
        {
            var html = webView.GetJavaScriptRespond();

            if (Discover(html))
            {
                UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.WebPageAnalysisCompletedSuccessfully);
            }
            else
            {
                UIService.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.WebPageAnalysisCompletedUnableToFindTheHtmlControlsUsernameOrPassword, false);
            }

            butDiscover.Sensitive = true;
        }

        /// <summary>
        /// Always returns true; it only watches for finished loads until the HTML has been
        /// requested.
        /// </summary>
        private bool LoadChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
        {
            if (hasDiscovered)
            {
                return true;
            }
            if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                // Stopping before starting resets the countdown, so several finished loads within
                // 500 ms lead to a single read.
                webTimer.Stop();
                webTimer.Start();
            }
            
            return true;
        }

        /// <summary>
        /// Runs on a pool thread. The timer is stopped so it fires only once, and hasDiscovered is
        /// set before the UI-thread call so that no later load can restart it.
        /// </summary>
        private void WebTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            webTimer.Stop();
            hasDiscovered = true;
            ThreadManager.Invoke(() =>
            {
                webView.ExecuteJavaScript("document.documentElement.outerHTML.toString()");
            }, false);
        }

        #endregion

        /// <summary>
        /// Finds the login pair by position: the first password input and the input just before it
        /// in document order.
        /// </summary>
        private class HtmlDiscover
        {
            /// <summary>
            /// emailAsUserName defaults to false and Discover does not pass it, so email inputs are
            /// not collected there.
            /// </summary>
            public static HtmlNode[] ExtractInputs(HtmlDocument document, bool emailAsUserName = false)
            {
                if (document?.DocumentNode == null)
                {
                    return new HtmlNode[0];
                }

                var inputs = new List<HtmlNode>();
                // SelectNodes returns null instead of an empty collection when nothing matches,
                // hence the fallback to an empty array.
                var query = (IEnumerable<HtmlNode>)document.DocumentNode.SelectNodes("//input") ?? new HtmlNode[0];
                foreach (var input in query)
                {
                    if (input.Attributes.Contains("type"))
                    {
                        var type = input.Attributes["type"].Value;

                        if (type == "text" || type == "password" || (type == "email" && emailAsUserName))
                        {
                            inputs.Add(input);
                        }
                    }
                }

                return inputs.ToArray();
            }

            public static HtmlNode GetPasswordTextBox(HtmlNode[] inputs)
            {
                var i = GetPasswordTextBoxIndex(inputs);
                return i >= 0 ? inputs[i] : null;
            }

            /// <summary>
            /// Example: the inputs [text "search", text "user", password] give a password index of
            /// 2, so the user name is inputs[1]. When the password input comes first (index 0) or
            /// is absent, there is no user name.
            /// </summary>
            public static HtmlNode GetUserTextBox(HtmlNode[] inputs)
            {
                var i = GetPasswordTextBoxIndex(inputs);
                return i >= 1 ? inputs[i - 1] : null;
            }

            /// <summary>
            /// Returns the index of the first password input, or -1 when there is none or when an
            /// input without a type attribute comes before it.
            /// </summary>
            private static int GetPasswordTextBoxIndex(HtmlNode[] inputs)
            {
                for (var i = 0; i < inputs.Length; i++)
                {
                    var node = inputs[i];
                    if (!node.Attributes.Contains("type"))
                    {
                        return -1;
                    }

                    if (node.Attributes["type"].Value == "password")
                    {
                        return i;
                    }
                }

                return -1;
            }
        }
    }
}
