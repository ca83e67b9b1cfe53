/*
 * Finds and edits the HTML element IDs a web connection uses to fill in its login form, with one
 * set of entries for desktop pages and one for mobile pages. The constructor copies the IDs from
 * the connection into the entries, and SaveInConnection copies them back. Discovery runs as a
 * chain: OnDiscover opens the URL in a hidden WebView, LoadChangedHandler restarts a 500 ms timer
 * on each finished load, WebTimer_Tick asks the page for its full HTML, and JsReadyHandler passes
 * that HTML to Discover, which fills the desktop entries. The hasDiscovered flag links these steps
 * so that each Discover click captures the HTML only once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using Client.Controls;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls.WebBrowser;
using Gtk;
using HtmlAgilityPack;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationControlIDView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Debounce timer for discovery. It starts only after a finished page load and fires once,
        /// because the tick handler stops it.
        /// </summary>
        private readonly Timer webTimer = new();
        private WebView webView;

        /// <summary>
        /// Set when the timer fires, so later load events of the same page no longer restart the
        /// timer; OnDiscover clears it before each new navigation.
        /// </summary>
        private bool hasDiscovered;
        
        public Connection Connection { get; set; }

        [Builder.Object] private Button butDiscover;
        [Builder.Object] private ComboBox cbProfile;
        [Builder.Object] private ComboBox cbSubmitID;
        [Builder.Object] private ComboBox cbSubmitIDMobile;
        [Builder.Object] private Stack stkDomain;
        [Builder.Object] private Stack stkForm;
        [Builder.Object] private Stack stkLoginButton;
        [Builder.Object] private Stack stkOTP;
        [Builder.Object] private Stack stkPassword;
        [Builder.Object] private Stack stkUsername;
        [Builder.Object] private Entry txtDomainID;
        [Builder.Object] private Entry txtDomainIDMobile;
        [Builder.Object] private Entry txtFormID;
        [Builder.Object] private Entry txtFormIDMobile;
        [Builder.Object] private Entry txtOTPID;
        [Builder.Object] private Entry txtOTPIDMobile;
        [Builder.Object] private Entry txtPasswordID;
        [Builder.Object] private Entry txtPasswordIDMobile;
        [Builder.Object] private Entry txtUsernameID;
        [Builder.Object] private Entry txtUsernameIDMobile;

        /// <summary>
        /// Column of the cbProfile model that holds the WebBrowserHtmlProfile value read by
        /// Profile.
        /// </summary>
        private const int PROFILE_COLUMN_VALUE = 1;

        public WebBrowserAuthenticationControlIDView(Connection connection) : base(connection)
        {
            Connection = connection;
            // Starting URL for discovery; OptionChanged replaces it when the website option
            // changes elsewhere in the settings.
            Url = connection.WebBrowserUrl;

            txtFormID.Text = connection.Web.FormId;
            txtUsernameID.Text = connection.Web.UserNameControlId;
            txtDomainID.Text = connection.Web.DomainControlId;
            txtPasswordID.Text = connection.Web.PasswordControlId;
            txtOTPID.Text = connection.Web.OTPControlId;
            cbSubmitID.Entry.Text = connection.Web.SubmitControlId;

            txtFormIDMobile.Text = connection.Web.MobileFormId;
            txtUsernameIDMobile.Text = connection.Web.MobileUserNameControlId;
            txtDomainIDMobile.Text = connection.Web.MobileDomainControlId;
            txtPasswordIDMobile.Text = connection.Web.MobilePasswordControlId;
            txtOTPIDMobile.Text = connection.Web.MobileOTPControlId;
            cbSubmitIDMobile.Entry.Text = connection.Web.MobileSubmitControlId;

            // The WebView stays hidden and is never shown to the user; it only loads the page so
            // its HTML can be read.
            webView = new WebView(false);
            webView.OnLoadChanged += LoadChangedHandler;
            webView.OnJsReadyHandler += JsReadyHandler;
            webView.Visible = false;
            Add(webView);


            // Fills the profile combo with the localized enum values and preselects Desktop.
            WidgetUtils.PopulateLocalized<WebBrowserHtmlProfile>(cbProfile,
                value => value == WebBrowserHtmlProfile.Desktop);

            // Delay in milliseconds between the last finished load and the HTML capture.
            webTimer.Interval = 500;
            webTimer.Elapsed += WebTimer_Tick;
        }

        public string Url { get; set; }

        private WebBrowserHtmlProfile Profile
        {
            get
            {
                // Reads the enum from column 1 of the active row; with no active row it falls back
                // to default(WebBrowserHtmlProfile).
                return cbProfile.GetActiveIter(out TreeIter iter)
                    ? (WebBrowserHtmlProfile)cbProfile.Model.GetValue(iter, PROFILE_COLUMN_VALUE)
                    : default;
            }
        }

        public bool Save()
        {
            return SaveInConnection(Connection);
        }

        /// <summary>
        /// Writes all six desktop IDs and all six mobile IDs to the given connection, empty strings
        /// included, and always reports success.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Web.FormId = txtFormID.Text;
            connectionToSave.Web.UserNameControlId = txtUsernameID.Text;
            connectionToSave.Web.DomainControlId = txtDomainID.Text;
            connectionToSave.Web.PasswordControlId = txtPasswordID.Text;
            connectionToSave.Web.OTPControlId = txtOTPID.Text;
            connectionToSave.Web.SubmitControlId = cbSubmitID.Entry.Text;

            connectionToSave.Web.MobileFormId = txtFormIDMobile.Text;
            connectionToSave.Web.MobileUserNameControlId = txtUsernameIDMobile.Text;
            connectionToSave.Web.MobileDomainControlId = txtDomainIDMobile.Text;
            connectionToSave.Web.MobilePasswordControlId = txtPasswordIDMobile.Text;
            connectionToSave.Web.MobileOTPControlId = txtOTPIDMobile.Text;
            connectionToSave.Web.MobileSubmitControlId = cbSubmitIDMobile.Entry.Text;

            return true;
        }

        /// <summary>
        /// Only the "WebsiteUrl" option with a string value changes anything; other option names
        /// and non-string values are ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "WebsiteUrl":
                {
                    if (option is string url)
                    {
                        Url = url;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Returns the element's id when it has one, else its name attribute, else an empty string,
        /// and a null node also gives an empty string. For &lt;input id="u" name="user"&gt; it
        /// returns "u"; for &lt;input name="user"&gt; it returns "user".
        /// </summary>
        private static string GetHtmlControlId(HtmlNode? item)
        {
            if (item == null)
                return string.Empty;

            var name = string.Empty;

            if (item.Attributes.Contains("name"))
                name = item.Attributes["name"].Value;
            
            if (!string.IsNullOrEmpty(item.Id))
                return item.Id;

            return name;
        }

        /// <summary>
        /// Parses the captured HTML, refills the submit combo and sets the desktop username,
        /// password and form IDs. It returns true when a username field or a password field was
        /// found; fields it does not find keep their previous text.
        /// </summary>
        private bool Discover(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Kept so that a submit ID entered earlier can be put back at the end if discovery
            // leaves the entry empty.
            string oldsubmit = this.cbSubmitID.Entry.Text;

            (cbSubmitID.Model as ListStore)?.Clear();

            HtmlNode username = null;
            HtmlNode password = null;

            // First pass over every element: the first non-hidden text input becomes the username,
            // the last password input wins, and submit inputs, submit buttons and ASP.NET postback
            // links add their IDs to the submit list.
            foreach (var item in doc.DocumentNode.Descendants())
            {
                // Any exception on one element is swallowed, so one malformed node does not stop
                // the scan.
                try 
                {
                    if (string.Compare(item.Name, "input", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!item.Attributes.Contains("type"))
                            continue;
                        // Hidden inputs are skipped, so a hidden field is never chosen as the
                        // username or password.
                        if (string.Compare(item.Attributes["type"].Value, "hidden", StringComparison.OrdinalIgnoreCase) == 0)
                            continue;
                        var type = item.Attributes["type"].Value;
                        if (type == "text" && username == null)
                            username = item;
                        else if (type == "password")
                            password = item;
                        else if (type == "submit")
                        {
                            var id = GetHtmlControlId(item);
                            if (!string.IsNullOrEmpty(id))
                                (cbSubmitID.Model as ListStore)?.AppendValues(id);
                        }
                    }
                    else if (string.Compare(item.Name, "button", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!item.Attributes.Contains("type"))
                            continue;
                        if (item.Attributes["type"].Value == "submit")
                        {
                            var id = GetHtmlControlId(item);
                            if (!string.IsNullOrEmpty(id))
                                (cbSubmitID.Model as ListStore)?.AppendValues(id);
                        }
                    }
                    else if (string.Compare(item.Name, "a", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!item.Attributes.Contains("href"))
                            continue;
                        if (item.Attributes["href"].Value.Contains("javascript:WebForm_DoPostBackWithOptions", StringComparison.CurrentCultureIgnoreCase))
                        {
                            var id = GetHtmlControlId(item);
                            if (!string.IsNullOrEmpty(id))
                                (cbSubmitID.Model as ListStore)?.AppendValues(id);
                        }
                    }
                }
                catch { }

            }

            // Selecting the first discovered submit ID also puts it into the combo's entry text.
            if (cbSubmitID.Model.IterNChildren() >= 1)
                cbSubmitID.Active = 0;

            // When nothing was discovered and the entry is empty, the earlier submit ID is put
            // back.
            if (!string.IsNullOrEmpty(oldsubmit) && string.IsNullOrEmpty(cbSubmitID.Entry.Text))
                cbSubmitID.Entry.Text = oldsubmit;

            // A second heuristic overrides the first pass whenever it finds something: the user
            // box is the text input directly before the first password input. For text inputs
            // "search" and "login" followed by a password, the first pass picks "search", but this
            // step picks "login".
            var inputs = HtmlDiscover.ExtractInputs(doc);
            var firstQuerry = HtmlDiscover.GetUserTextBox(inputs);
            var passwordTemp = HtmlDiscover.GetPasswordTextBox(inputs);


            if (firstQuerry != null)
                username = firstQuerry;
            if (passwordTemp != null)
                password = passwordTemp;

            if (username != null)
                txtUsernameID.Text = GetHtmlControlId(username);

            if (password != null)
                txtPasswordID.Text = GetHtmlControlId(password);

            // The form ID comes from the nearest form ancestor of the username field, or of the
            // password field when no username was found. With no form ancestor, txtFormID keeps
            // its text.
            var parent = username ?? password;

            for (; parent != null; parent = parent.ParentNode)
            {
                if (string.Compare(parent.Name, "form", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    txtFormID.Text = GetHtmlControlId(parent);
                    break;
                }
            }

            
            if (username != null || password != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when the WebView returns the result of the script run in WebTimer_Tick, which is
        /// the page's outer HTML.
        /// </summary>
        private void JsReadyHandler()
        {
            string js = webView.GetJavaScriptRespond();

            if (Discover(js))
            {
                UIManager.ShowMessage(Properties.MsgResources.WebPageAnalysisCompletedSuccessfully);
            }
            else
            {
                UIManager.ShowWarningMessage(Properties.MsgResources.WebPageAnalysisCompletedUnableToFindTheHtmlControlsUsernameOrPassword);
            }
        }

        /// <summary>
        /// Each finished load restarts the timer, so a chain of redirects delays the capture until
        /// 500 ms after the last load. Once hasDiscovered is set, further loads are ignored.
        /// </summary>
        private bool LoadChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
        {
            if (hasDiscovered)
                return true;

            if(loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                webTimer.Stop();
                webTimer.Start();
            }

            return true;
        }

        /// <summary>
        /// Puts placeholder tokens in place of real IDs into the entries of the selected profile;
        /// any profile other than Desktop writes the mobile entries.
        /// </summary>
        private void OnAutomatic(object sender, EventArgs args)
        {
            if (Profile == WebBrowserHtmlProfile.Desktop)
            {
                txtUsernameID.Text = "[UserName]";
                txtPasswordID.Text = "[Password]";
                cbSubmitID.Entry.Text = "[Enter]";
            }
            else
            {
                txtUsernameIDMobile.Text = "[UserName]";
                txtPasswordIDMobile.Text = "[Password]";
                cbSubmitIDMobile.Entry.Text = "[Enter]";
            }
        }

        /// <summary>
        /// Checks Url, clears hasDiscovered and navigates; the rest of discovery continues in the
        /// load and timer handlers.
        /// </summary>
        private void OnDiscover(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(Url))
            {
                UIManager.ShowMessage(Properties.MsgResources.WebsiteRequired);
                return;
            }

            hasDiscovered = false;

            try
            {
                // Variables in the URL are replaced using this connection before navigating; an
                // ArgumentException here is reported as an invalid URL and logged.
                webView.Open(VariableManager.ReplaceVariables(Url, Connection));
            }
            catch (ArgumentException e)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToNavigateTheUrlPleaseMakeSureTheURLIsValid);

                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// Discovery fills only the desktop entries, so the Discover button is shown only for
        /// Desktop. Mobile shows the "mobile" page of every ID stack, and every other profile shows
        /// "default".
        /// </summary>
        private void OnProfileChanged(object sender, EventArgs args)
        {
            WebBrowserHtmlProfile profile = Profile;
            butDiscover.Visible = profile == WebBrowserHtmlProfile.Desktop;

            var page =  profile == WebBrowserHtmlProfile.Mobile ? "mobile" : "default";

            stkForm.VisibleChildName = page;
            stkDomain.VisibleChildName = page;
            stkLoginButton.VisibleChildName = page;
            stkOTP.VisibleChildName = page;
            stkPassword.VisibleChildName = page;
            stkUsername.VisibleChildName = page;
        }

        /// <summary>
        /// Runs on a thread-pool thread, because a System.Timers.Timer without a synchronizing
        /// object raises Elapsed there, so the WebView call goes through ThreadManager.Invoke.
        /// Setting hasDiscovered first stops later loads from restarting the timer.
        /// </summary>
        private void WebTimer_Tick(object? sender, ElapsedEventArgs e)
        {
            webTimer.Stop();
            hasDiscovered = true;

            ThreadManager.Invoke(() =>
            {
                // force decode all html since first connexion can be delayed.
                webView.ExecuteJavaScript("document.documentElement.outerHTML.toString()");
            });
            
        }

        /// <summary>
        /// Position-based helpers that find the password field and the user field placed just
        /// before it.
        /// </summary>
        private class HtmlDiscover
        {
            /// <summary>
            /// Collects input elements of type text or password, plus email when emailAsUserName is
            /// true, in document order. A null document gives an empty array; with the default
            /// false, email inputs are left out.
            /// </summary>
            public static HtmlNode[] ExtractInputs(HtmlDocument document, bool emailAsUserName = false)
            {
                if (document?.DocumentNode == null)
                    return Array.Empty<HtmlNode>();

                var inputs = new List<(HtmlNode, int)>();
                var index = 0;
                var inputSameNode = document.DocumentNode.SelectNodes("//input");
                if (inputSameNode != null)
                {
                    foreach (var node in inputSameNode)
                    {
                        if (node.Attributes.Contains("type"))
                        {
                            var attrValue = node.Attributes["type"].Value;
                            if (attrValue == "text" || attrValue == "password" || (attrValue == "email" && emailAsUserName))
                            {
                                inputs.Add((node, index));
                                index++;
                            }
                        }
                    }
                }

                return inputs.Select(x => x.Item1).ToArray();
            }

            /// <summary>
            /// Returns the first password input in the list, or null when there is none.
            /// </summary>
            [return: MaybeNull]
            public static HtmlNode GetPasswordTextBox(HtmlNode[] inputs)
            {
                var passwordTextBoxIndex = GetPasswordTextBoxIndex(inputs);
                if (passwordTextBoxIndex >= 0)
                    return inputs[passwordTextBoxIndex];

                return null;
            }

            /// <summary>
            /// Returns the input just before the first password input, or null when there is no
            /// password input or it comes first. For [text, password] it returns the text input.
            /// </summary>
            [return: MaybeNull]
            public static HtmlNode GetUserTextBox(HtmlNode[] inputs)
            {
                var passwordTextBoxIndex = GetPasswordTextBoxIndex(inputs);
                if (passwordTextBoxIndex >= 1)
                    return inputs[passwordTextBoxIndex - 1];

                return null;
            }

            /// <summary>
            /// Index of the first input of type password, or -1 when none is found or an input
            /// without a type comes first.
            /// </summary>
            private static int GetPasswordTextBoxIndex(HtmlNode[] inputs)
            {
                for (var i = 0; i < inputs.Length; i++)
                {
                    var node = inputs[i];
                    if (!node.Attributes.Contains("type"))
                        return -1;

                    if (node.Attributes["type"].Value == "password")
                        return i;
                }

                return -1;
            }
        }
    }
}
