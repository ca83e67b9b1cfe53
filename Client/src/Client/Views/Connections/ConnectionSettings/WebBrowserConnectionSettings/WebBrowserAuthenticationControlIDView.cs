/*
 * Edits the HTML element identifiers that a web browser connection uses to sign in: form,
 * username, domain, password, OTP and submit control. Each identifier is kept separately for a
 * desktop and a mobile profile, copied into the widgets by the constructor and back by
 * SaveInConnection. Discover loads the URL into a hidden WebView. Each finished load restarts a
 * 500 ms timer, whose tick sets hasDiscovered and asks the page for its markup. JsReadyHandler
 * then passes that text to Discover, which fills the submit candidates and the desktop username,
 * password and form identifiers. hasDiscovered stays set until the next OnDiscover, so later loads
 * are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Gtk.Builder;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Client.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using HtmlAgilityPack;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationControlIDView : BaseConnectionSettingsView, IOptionChangeAware
    {
        #region Private Classes

        /// <summary>
        /// Picks the username and password inputs by position: the user field is the kept input
        /// just before the first password field.
        /// </summary>
        private class HtmlDiscover
        {
            #region Public Methods

            /// <summary>
            /// Keeps input elements, in document order, whose type is exactly text or password,
            /// plus email only when emailAsUserName is set. Discover calls it without the flag, so
            /// email inputs are skipped there. A missing document gives an empty array.
            /// </summary>
            public static HtmlNode[] ExtractInputs(HtmlDocument document, bool emailAsUserName = false)
            {
                if (document?.DocumentNode == null)
                {
                    return Array.Empty<HtmlNode>();
                }

                List<HtmlNode> inputs = new List<HtmlNode>();

                IEnumerable<HtmlNode> htmlList = document.DocumentNode.SelectNodes("//input");

                // SelectNodes yields null when nothing matches, so the ?? turns a page without
                // inputs into an empty loop.
                foreach (HtmlNode item in htmlList ?? Array.Empty<HtmlNode>())
                {
                    if (item.Attributes.Contains("type"))
                    {
                        // Type values are compared exactly as written, so "Text" or "PASSWORD" are
                        // not kept.
                        switch (item.Attributes["type"].Value)
                        {
                            case "text":
                                inputs.Add(item);
                                break;
                            case "password":
                                inputs.Add(item);
                                break;
                            case "email":
                                if (emailAsUserName)
                                {
                                    inputs.Add(item);
                                }
                                break;
                        }
                    }
                }

                return inputs.ToArray();
            }

            public static HtmlNode GetPasswordTextBox(HtmlNode[] inputs)
            {
                int index = GetPasswordTextBoxIndex(inputs);

                if (index >= 0)
                {
                    return inputs[index];
                }

                return null;
            }

            /// <summary>
            /// Example: inputs [text "search", text "user", password "pw"] give index 2, so
            /// inputs[1] ("user") is returned. When the password is first (index 0) or absent (-1),
            /// there is no preceding field and null is returned.
            /// </summary>
            public static HtmlNode GetUserTextBox(HtmlNode[] inputs)
            {
                int index = GetPasswordTextBoxIndex(inputs);

                if (index >= 1)
                {
                    return inputs[index - 1];
                }

                return null;
            }

            /// <summary>
            /// Returns the index of the first input whose type is password. Returns -1 when there
            /// is none, or when an input without a type attribute is reached before one.
            /// </summary>
            private static int GetPasswordTextBoxIndex(HtmlNode[] inputs)
            {
                for (int i = 0; i < inputs.Length; i++)
                {
                    HtmlNode item = inputs[i];

                    if (!item.Attributes.Contains("type"))
                    {
                        return -1;
                    }

                    if (item.Attributes["type"].Value == "password")
                    {
                        return i;
                    }
                }

                return -1;
            }
            #endregion Public Methods
        }

        #endregion Private Classes

        #region Private Fields

        /// <summary>
        /// Column of the cbProfile model that stores the WebBrowserHtmlProfile value; Profile reads
        /// the active row's value from it.
        /// </summary>
        private const int PROFILE_COLUMN_VALUE = 1;

        /// <summary>
        /// The [Object] fields are marked for Gtk.Builder to bind from the view's UI definition,
        /// which is why these readonly widgets are never assigned in this class.
        /// </summary>
        [Object]
        private readonly Button butDiscover;

        [Object]
        private readonly ComboBox cbProfile;
        [Object]
        private readonly ComboBox cbSubmitID;
        [Object]
        private readonly ComboBox cbSubmitIDMobile;

        [Object]
        private readonly Stack stkDomain;
        [Object]
        private readonly Stack stkForm;
        [Object]
        private readonly Stack stkLoginButton;
        [Object]
        private readonly Stack stkOTP;
        [Object]
        private readonly Stack stkPassword;
        [Object]
        private readonly Stack stkUsername;

        [Object]
        private readonly Entry txtDomainID;
        [Object]
        private readonly Entry txtDomainIDMobile;
        [Object]
        private readonly Entry txtFormID;
        [Object]
        private readonly Entry txtFormIDMobile;
        [Object]
        private readonly Entry txtOTPID;
        [Object]
        private readonly Entry txtOTPIDMobile;
        [Object]
        private readonly Entry txtPasswordID;
        [Object]
        private readonly Entry txtPasswordIDMobile;
        [Object]
        private readonly Entry txtUsernameID;
        [Object]
        private readonly Entry txtUsernameIDMobile;
        /// <summary>
        /// Hidden browser used only as a source of page HTML for discovery.
        /// </summary>
        private readonly WebView webView;

        /// <summary>
        /// Quiet period between the last finished load and reading the page; the tick stops the
        /// timer, so it fires once per restart.
        /// </summary>
        private readonly System.Timers.Timer webTimer = new System.Timers.Timer();

        /// <summary>
        /// Set by the timer tick and cleared by OnDiscover. While it is true, LoadChangedHandler
        /// ignores load events, so a page is analysed once per Discover click.
        /// </summary>
        private bool hasDiscovered;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Copies the twelve identifiers (six desktop, six mobile) from connection.Web. The two
        /// submit identifiers go into the editable entries of their combo boxes.
        /// </summary>
        public WebBrowserAuthenticationControlIDView(ConnectionEngine engine, Connection connection)
            : base(engine, connection, ConnectionEditMode.OBSOLETE)
        {
            this.Connection = connection;
            this.Url = connection.WebBrowserUrl;
            this.txtFormID.Text = connection.Web.FormId;
            this.txtUsernameID.Text = connection.Web.UserNameControlId;
            this.txtDomainID.Text = connection.Web.DomainControlId;
            this.txtPasswordID.Text = connection.Web.PasswordControlId;
            this.txtOTPID.Text = connection.Web.OTPControlId;
            this.cbSubmitID.Entry.Text = connection.Web.SubmitControlId;

            this.txtFormIDMobile.Text = connection.Web.MobileFormId;
            this.txtUsernameIDMobile.Text = connection.Web.MobileUserNameControlId;
            this.txtDomainIDMobile.Text = connection.Web.MobileDomainControlId;
            this.txtPasswordIDMobile.Text = connection.Web.MobilePasswordControlId;
            this.txtOTPIDMobile.Text = connection.Web.MobileOTPControlId;
            this.cbSubmitIDMobile.Entry.Text = connection.Web.MobileSubmitControlId;

            // The load and script handlers are wired before OnDiscover can open a page. The view
            // is added to this container but stays invisible.
            webView = new WebView(false);
            webView.OnLoadChanged += this.LoadChangedHandler;
            webView.OnJsReadyHandler += this.JsReadyHandler;
            webView.Visible = false;
            this.Add(webView);

            // Fills the profile list and selects the Desktop row, so the desktop fields are the
            // ones shown first.
            WidgetUtils.PopulateLocalized<WebBrowserHtmlProfile>(cbProfile, type => type == WebBrowserHtmlProfile.Desktop);

            webTimer.Interval = 500;
            webTimer.Elapsed += this.WebTimer_Tick;
        }

        #endregion Public Constructors

        #region Private Properties

        public Connection Connection { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Falls back to Desktop when no row is active.
        /// </summary>
        private WebBrowserHtmlProfile Profile
        {
            get
            {
                if (!cbProfile.GetActiveIter(out var iter))
                {
                    return WebBrowserHtmlProfile.Desktop;
                }

                return ((WebBrowserHtmlProfile) cbProfile.Model.GetValue(iter, PROFILE_COLUMN_VALUE));
            }
        }

        #endregion Private Properties

        #region Public Methods
        public bool Save()
        {
            return this.SaveInConnection(Connection);
        }

        /// <summary>
        /// Writes both profiles' values regardless of which profile is shown, and always reports
        /// success.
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
        
        #endregion Public Methods

        /// <summary>
        /// Only the WebsiteUrl option with a string value is used; it replaces the Url that
        /// OnDiscover opens. Other options and non-string values are ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName == "WebsiteUrl")
            {
                if (option is string newUrl)
                {
                    Url = newUrl;
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Prefers the element's id and falls back to its name attribute. Returns an empty string
        /// for a null node, or when both are missing or empty. Example: &lt;input name="login"
        /// id=""&gt; gives "login".
        /// </summary>
        private static string GetHtmlControlId(HtmlNode item)
        {
            if (item == null) return string.Empty;
            
            string name = string.Empty;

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

        /// <summary>
        /// Fills only the desktop fields: the submit candidate list, txtUsernameID, txtPasswordID
        /// and txtFormID. A first pass over all nodes gathers fallbacks and submit candidates, then
        /// HtmlDiscover's positional pick overrides the fallbacks. Returns true when a username or
        /// password input was found; fields with no match keep their text.
        /// </summary>
        private bool Discover(string html)
        {
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(html);

            HtmlNode firstUserNode = null;
            HtmlNode firstPasswordNode = null;

            // The typed submit identifier is remembered before the candidate list is cleared, so
            // it can be put back when the page offers none.
            var currentSubmit = cbSubmitID.Entry.Text;
            (cbSubmitID.Model as ListStore)?.Clear();

            foreach (var node in htmlDoc.DocumentNode.Descendants())
            {
                // Each node is handled in its own try, so a node that throws is skipped without
                // stopping the scan.
                try
                {
                    if (string.Compare(node.Name, "input", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!node.Attributes.Contains("type"))
                        {
                            continue;
                        }

                        // Hidden inputs are skipped with a case-insensitive test, while the type
                        // switch below matches values exactly.
                        if (string.Compare(node.Attributes["type"].Value, "hidden", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }

                        switch (node.Attributes["type"].Value)
                        {
                            case "text":
                                // The fallback username is the first text input in the document.
                                if (firstUserNode == null)
                                {
                                    firstUserNode = node;
                                }
                                break;
                            case "password":
                                // Unlike the username, a later password input overwrites an
                                // earlier one, so the fallback is the last password input.
                                firstPasswordNode = node;
                                break;
                            // Submit inputs, submit buttons and postback links all add their
                            // identifier as a candidate, in document order. Elements with neither
                            // id nor name are left out.
                            case "submit":
                                var nodeValue = GetHtmlControlId(node);
                                if (!string.IsNullOrEmpty(nodeValue))
                                {
                                    (cbSubmitID.Model as ListStore)?.AppendValues(nodeValue);
                                }
                                break;
                        }
                    }
                    else if (string.Compare(node.Name, "button", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!node.Attributes.Contains("type"))
                        {
                            continue;
                        }

                        if (node.Attributes["type"].Value == "submit")
                        {
                            var nodeValue = GetHtmlControlId(node);
                            if (!string.IsNullOrEmpty(nodeValue))
                            {
                                (cbSubmitID.Model as ListStore)?.AppendValues(nodeValue);
                            }
                        }
                    }
                    else if (string.Compare(node.Name, "a", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!node.Attributes.Contains("href"))
                        {
                            continue;
                        }

                        // Anchors count as submit controls when their href calls
                        // WebForm_DoPostBackWithOptions, matched case-insensitively.
                        if (node.Attributes["href"].Value.Contains("javascript:WebForm_DoPostBackWithOptions", StringComparison.CurrentCultureIgnoreCase))
                        {
                            var nodeValue = GetHtmlControlId(node);
                            if (!string.IsNullOrEmpty(nodeValue))
                            {
                                (cbSubmitID.Model as ListStore)?.AppendValues(nodeValue);
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            // Activating the first candidate puts it into the combo's entry.
            if (cbSubmitID.Model.IterNChildren() >= 1)
            {
                cbSubmitID.Active = 0;
            }

            // With no candidate found the entry may be empty after the clear; the identifier
            // present before discovery is then restored.
            if (!string.IsNullOrEmpty(currentSubmit) && string.IsNullOrEmpty(cbSubmitID.Entry.Text))
            {
                cbSubmitID.Entry.Text = currentSubmit;
            }

            // Example: text "search" outside the form, then text "user" and password "pw" inside
            // it. The first pass picks "search" and "pw"; ExtractInputs gives [search, user, pw],
            // and the positional pick replaces "search" with "user".
            HtmlNode[] inputs = HtmlDiscover.ExtractInputs(htmlDoc);

            HtmlNode userTextBox = HtmlDiscover.GetUserTextBox(inputs);
            HtmlNode passwordTextBox = HtmlDiscover.GetPasswordTextBox(inputs);

            if (userTextBox != null)
            {
                firstUserNode = userTextBox;
            }

            if (passwordTextBox != null)
            {
                firstPasswordNode = passwordTextBox;
            }

            if (firstUserNode != null)
            {
                txtUsernameID.Text = GetHtmlControlId(firstUserNode);
            }

            if (firstPasswordNode != null)
            {
                txtPasswordID.Text = GetHtmlControlId(firstPasswordNode);
            }

            // Walks up from the username input, or the password input when no username was found,
            // to the nearest enclosing form. txtFormID is unchanged when there is no form
            // ancestor.
            var parent = firstUserNode ?? firstPasswordNode;

            while (parent != null)
            {
                if (string.Compare(parent.Name, "form", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    txtFormID.Text = GetHtmlControlId(parent);
                    break;
                }

                parent = parent.ParentNode;
            }

            return firstUserNode != null || firstPasswordNode != null;
        }

        /// <summary>
        /// Runs when the script started by WebTimer_Tick reports back. The reply is parsed as page
        /// HTML, and Discover's result decides between a success message and a warning.
        /// </summary>
        private void JsReadyHandler()
        {
            var html = webView.GetJavaScriptRespond();
            if (this.Discover(html))
            {
                UIManager.ShowMessage(MsgResources.WebPageAnalysisCompletedSuccessfully);
            }
            else
            {
                UIManager.ShowWarningMessage(MsgResources.WebPageAnalysisCompletedUnableToFindTheHtmlControlsUsernameOrPassword);
            }
        }

        /// <summary>
        /// Each finished load restarts the timer, so a burst of finished loads leads to one tick
        /// 500 ms after the last. Other load events, and all events after the tick, are ignored;
        /// the handler always returns true.
        /// </summary>
        private bool LoadChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
        {
            if (hasDiscovered)
            {
                return true;
            }

            if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                webTimer.Stop();
                webTimer.Start();
            }

            return true;
        }

        /// <summary>
        /// Writes bracketed placeholder tokens into the username, password and submit fields of the
        /// selected profile only, leaving the other profile untouched.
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
        /// Clearing hasDiscovered lets load events start the timer again. Variables in the URL are
        /// replaced using Engine and Connection before it is opened. Only ArgumentException is
        /// caught; it is reported to the user and logged at debug level.
        /// </summary>
        private void OnDiscover(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(Url))
            {
                UIManager.ShowMessage(MsgResources.WebsiteRequired);
                return;
            }

            hasDiscovered = false;

            try
            {
                webView.Open(VariableManager.ReplaceVariables(Engine, Url, Connection));
            }
            catch (ArgumentException ex)
            {
                UIManager.ShowErrorMessage(
                MsgResources
                    .UnableToNavigateTheUrlPleaseMakeSureTheURLIsValid);
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// The Discover button is shown only for Desktop because Discover fills only the desktop
        /// entries. Each stack shows its "mobile" child for the Mobile profile and its "default"
        /// child otherwise.
        /// </summary>
        private void OnProfileChanged(object sender, EventArgs args)
        {
            var profile = Profile;
            butDiscover.Visible = profile == WebBrowserHtmlProfile.Desktop;

            var key = profile == WebBrowserHtmlProfile.Mobile ? "mobile" : "default";

            stkDomain.VisibleChildName = key;
            stkForm.VisibleChildName = key;
            stkLoginButton.VisibleChildName = key;
            stkOTP.VisibleChildName = key;
            stkPassword.VisibleChildName = key;
            stkUsername.VisibleChildName = key;
        }

        /// <summary>
        /// The timer is stopped first so it fires once. hasDiscovered is set before the script
        /// runs, so loads that follow do not restart discovery. Elapsed is raised off the GTK
        /// thread, so the WebView call, which returns the whole document's markup, goes through
        /// ThreadManager.Invoke.
        /// </summary>
        private void WebTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            webTimer.Stop();

            hasDiscovered = true;

            ThreadManager.Invoke(() =>
            {
                webView.ExecuteJavaScript("document.documentElement.outerHTML.toString()");
            });
        }
        #endregion Private Methods
    }
}
