/*
 * Dialog for a web connection's auto-fill settings: browser, private-session mode, form, username,
 * domain, password, one-time password and submit names, plus a list of custom HTML items. All of
 * these are exposed as properties that the caller sets before running the dialog and reads
 * afterwards. Discovery loads the address into a hidden WebView, and each finished load restarts a
 * 500 ms timer. When the timer fires, the page's HTML is fetched through JavaScript on the UI
 * thread and handed to Discover. Discover parses it with HtmlAgilityPack and fills the submit
 * list, username, password and form fields from the controls it finds.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Client.Utils;
using Client.Helpers;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using HtmlAgilityPack;
using Client.Controls;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager;
using System.Timers;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Windows
{
	public class WebAdvancedSettingsWindow : BaseModalDialog
	{
        [UI] private readonly Gtk.Box boxHtmlElements = null;
        [UI] private readonly Button butAdd = null;
        [UI] private readonly Button butDiscover = null;
        [UI] private readonly Button butOk = null;
        [UI] private readonly ComboBox cbBrowser = null;
        [UI] private readonly ComboBox cbSubmit = null;
        [UI] private readonly ComboBox cbPrivateSession = null;
        [UI] private readonly Gtk.Label lblNotSupported = null;
        [UI] private readonly Entry txtFormID = null;
        [UI] private readonly Entry txtUsername = null;
        [UI] private readonly Entry txtDomain = null;
        [UI] private readonly Entry txtPassword = null;
        [UI] private readonly Entry txtOTP = null;
        [UI] private readonly Entry txtSubmit = null;
        [UI] private readonly FlowBox fbCustom = null;
        [UI] private readonly FlowBox imgPrivateSessionWarning = null;
        /// <summary>
        /// Used for variable replacement in the discovery address and given to each custom item
        /// row; it may be null.
        /// </summary>
        private readonly Connection connection;
        private readonly string webAddress;
        

        /// <summary>
        /// Hidden view used only to load the page for discovery; it is created in code and added to
        /// boxHtmlElements instead of coming from the builder.
        /// </summary>
        private readonly WebView webView;
        private readonly System.Timers.Timer webTimer = new System.Timers.Timer();
        /// <summary>
        /// Cleared by each OnDiscover and set when the timer fires, so load events after the HTML
        /// request can no longer restart the timer.
        /// </summary>
        private bool hasDiscovered;

        public WebAdvancedSettingsWindow(string webAddress, Connection connection = null, bool isViewMode = false) : this(webAddress, connection, isViewMode, BuilderHelper.CreateBuilder()) { }

        private WebAdvancedSettingsWindow(string webAddress, Connection connection, bool isViewMode, Builder builder) : base(builder.GetRawOwnedObject("WebAdvancedSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            this.webAddress = webAddress;

            // InsecureSingleInstance is left out of the private-session choices here. The
            // PrivateSessionMode setter adds it back only when it is the stored value. The
            // Default entry shows which global mode it currently resolves to.
            cbBrowser.PopulateLocalized<WebBrowserApplication>();
            cbPrivateSession.PopulateLocalized<WebPrivateSessionMode>(null, new[] { WebPrivateSessionMode.InsecureSingleInstance }, new System.Collections.Generic.Dictionary<WebPrivateSessionMode, string>()
            {
                { WebPrivateSessionMode.Default, BusinessResources.WebPrivateSessionMode_Default + " (" + LocalizationManager.GetEnumText(OptionManager.Options.WebPrivateSessionMode) + ")"}
            });

            webView = new WebView(false);
            webView.OnLoadChanged += LoadChangedHandler;
            webView.OnJsReadyHandler += JsReadyHandler;
            webView.Visible = false;
            boxHtmlElements.Add(webView);

            // Half-second quiet period: the timer restarts on every finished load, so the HTML is
            // read only after loads have stopped for 500 ms, for example at the end of a redirect
            // chain.
            webTimer.Interval = 500;
            webTimer.Elapsed += WebTimer_Tick;

            // View mode makes the inputs read-only or insensitive and disables Add and OK.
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
            set => cbBrowser.SelectValue(value);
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
                // The list is rebuilt so that InsecureSingleInstance appears only when the value being
                // set is InsecureSingleInstance. An existing setting stays selectable, but it is not
                // offered as a new choice.
                cbPrivateSession.PopulateLocalized(value, value == WebPrivateSessionMode.InsecureSingleInstance ? Array.Empty<WebPrivateSessionMode>() : new[] { WebPrivateSessionMode.InsecureSingleInstance }, new System.Collections.Generic.Dictionary<WebPrivateSessionMode, string>()
                {
                    { WebPrivateSessionMode.Default, BusinessResources.WebPrivateSessionMode_Default + " (" + LocalizationManager.GetEnumText(OptionManager.Options.WebPrivateSessionMode) + ")"}
                });
            }
        }

        public WebCustomAutoFillHtmlItem[] CustomControlItems
        {
            // Save() is called on each WebCustomHtmlItem child as part of the filter. Only
            // children whose Save returns true contribute their CustomControlItem; all other
            // children are skipped.
            get => fbCustom.Children.Where(c => c is WebCustomHtmlItem && ((WebCustomHtmlItem) c).Save()).Select(w => ((WebCustomHtmlItem) w).CustomControlItem).ToArray();
            // Each item given is added as a row of its own; null adds none.
            set => Array.ForEach(value ?? Array.Empty<WebCustomAutoFillHtmlItem>(), AddCustomControlItem);
        }

        /// <summary>
        /// Returns true when a username or password field was identified. The first pass walks
        /// every node and remembers the first text input and the last password input. It also
        /// appends submit inputs, submit buttons and links whose href holds a
        /// WebForm_DoPostBackWithOptions call to the submit list, by id or name. A node that throws
        /// is skipped.
        /// </summary>
        bool Discover(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            // The current submit text is kept before the list is cleared and is put back below if
            // the scan leaves it empty.
            var temp = Submit;
            ((Gtk.ListStore)cbSubmit.Model)?.Clear();
            
            HtmlNode txt = null;
            HtmlNode pass = null;
            
            foreach (var item in doc.DocumentNode.Descendants())
            {
                try
                {
                    if (string.Compare(item.Name, "input", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!item.Attributes.Contains("type"))
                        {
                            continue;
                        }

                        if (string.Compare(item.Attributes["type"].Value, "hidden", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }

                        switch (item.Attributes["type"].Value)
                        {
                            case "text":
                                if (txt == null)
                                {
                                    txt = item;
                                }
                                break;
                            case "password":
                                pass = item;
                                break;
                            case "submit":
                                {
                                    var id = GetHtmlControlId(item);

                                    if (!string.IsNullOrEmpty(id))
                                    {
                                        ((Gtk.ListStore)cbSubmit.Model)?.AppendValues(id);
                                    }
                                    break;
                                }
                        }
                    }
                    else if (string.Compare(item.Name, "button", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!item.Attributes.Contains("type"))
                        {
                            continue;
                        }

                        if (item.Attributes["type"].Value == "submit")
                        {
                            var id = GetHtmlControlId(item);
                            if (!string.IsNullOrEmpty(id))
                            {
                                ((Gtk.ListStore)cbSubmit.Model)?.AppendValues(id);
                            }
                        }
                    }
                    else if (string.Compare(item.Name, "a", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!item.Attributes.Contains("href"))
                        {
                            continue;
                        }
                        
                        if (item.Attributes["href"].Value.Contains("javascript:WebForm_DoPostBackWithOptions", StringComparison.OrdinalIgnoreCase))
                        {
                            var id = GetHtmlControlId(item);
                            
                            if (!string.IsNullOrEmpty(id))
                            {
                                ((Gtk.ListStore)cbSubmit.Model)?.AppendValues(id);
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }
            
            // When any candidate was found, the first one is selected.
            if (cbSubmit.Model.IterNChildren() >= 1)
            {
                cbSubmit.Active = 0;
            }

            if (!string.IsNullOrEmpty(temp) && string.IsNullOrEmpty(Submit))
            {
                Submit = temp;
            }

            // The second pass overrides the first. With inputs named q (text), user (text) and pw
            // (password), the first pass picks q. Here the password sits at index 2, so the
            // username becomes the input just before it, user.
            var inputs = HtmlDiscover.ExtractInputs(doc);
            var txt2 = HtmlDiscover.GetUserTextBox(inputs);
            var pass2 = HtmlDiscover.GetPasswordTextBox(inputs);

            if (txt2 != null)
                txt = txt2;

            if (pass2 != null)
                pass = pass2;

            if (txt != null)
                txtUsername.Text = GetHtmlControlId(txt);

            if (pass != null)
                txtPassword.Text = GetHtmlControlId(pass);

            // The form id comes from the nearest form ancestor of the username field, or of the
            // password field when no username was found. Without a form ancestor, txtFormID keeps
            // its previous text.
            var form = txt ?? pass;
            while (form != null)
            {
                if (string.Compare(form.Name, "form", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    txtFormID.Text = GetHtmlControlId(form);
                    break;
                }
                form = form.ParentNode;
            }

            return txt != null || pass != null;
        }

        class HtmlDiscover
        {
            /// <summary>
            /// Collects every input in the document whose type is exactly text or password, or
            /// email when emailAsUserName is set; inputs without a type are dropped. SelectNodes
            /// yields null when nothing matches, and that becomes an empty array.
            /// </summary>
            public static HtmlNode[] ExtractInputs(HtmlDocument document, bool emailAsUserName = false)
            {
                var inputs = document?.DocumentNode;
                if (inputs == null)
                {
                    return Array.Empty<HtmlNode>();
                }

                var result = new System.Collections.Generic.List<HtmlNode>();

                var nodes = document.DocumentNode.SelectNodes("//input")?.AsEnumerable();

                foreach (var input in nodes ?? Array.Empty<HtmlNode>())
                {

                    if (input.Attributes.Contains("type"))
                    {
                        var type = input.Attributes["type"].Value;

                        if (type == "text" || type == "password" || (type == "email" && emailAsUserName))
                        {
                            result.Add(input);
                        }
                    }
                }

                return result.ToArray();
            }

            public static HtmlNode GetPasswordTextBox(HtmlNode[] inputs)
            {
                var i = GetPasswordTextBoxIndex(inputs);

                if (i >= 0)
                {
                    return inputs[i];
                }

                return null;
            }

            /// <summary>
            /// The username box is taken to be the input right before the first password input; a
            /// password at index 0, or no password at all, gives null.
            /// </summary>
            public static HtmlNode GetUserTextBox(HtmlNode[] inputs)
            {
                var i = GetPasswordTextBoxIndex(inputs);

                if (i >= 1)
                {
                    return inputs[i - 1];
                }

                return null;
            }

            /// <summary>
            /// Index of the first password input, or -1. An input without a type attribute ends the
            /// search with -1, though ExtractInputs never returns such an input.
            /// </summary>
            private static int GetPasswordTextBoxIndex(HtmlNode[] inputs)
            {
                for (var i = 0; i < inputs.Length; i++)
                {
                    var input = inputs[i];
                    
                    if (!input.Attributes.Contains("type"))
                    {
                        return -1;
                    }

                    if (input.Attributes["type"].Value == "password")
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// The id attribute wins over name, and with neither the result is empty. For example, an
        /// input with only name="login" gives "login", while id="u" name="login" gives "u".
        /// </summary>
        static string GetHtmlControlId(HtmlNode item)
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

        /// <summary>
        /// Fills the fields with placeholder tokens instead of page control names; the submit
        /// placeholder goes into the combo's own entry.
        /// </summary>
        void OnAutomatic(object sender, EventArgs args)
        {
            txtUsername.Text = "[UserName]";
            txtPassword.Text = "[Password]";
            cbSubmit.Entry.Text = "[Enter]";
        }

        /// <summary>
        /// Requires an address, whose variables are replaced using the connection before
        /// navigation. The button stays disabled until JsReadyHandler runs or Open throws an
        /// ArgumentException.
        /// </summary>
        void OnDiscover(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(webAddress))
            {
                UIService.ShowMessage(MsgResources.WebsiteRequired);
                return;
            }

            hasDiscovered = false;
            try
            {
                butDiscover.Sensitive = false;
                webView.Open(VariableManager.ReplaceVariables(Engine, webAddress, connection, 0, true, false));
            }
            catch (ArgumentException ex)
            {
                butDiscover.Sensitive = true;
                UIService.ShowErrorMessage(MsgResources.UnableToNavigateTheUrlPleaseMakeSureTheURLIsValid);
                LogManager.LogDebug(ex);
            }
        }

        void OnAddCustomElement(object sender, EventArgs args)
        {
            fbCustom.Add(new WebCustomHtmlItem());
        }

        void OnPrivateSessionModeChange(object sender, EventArgs args)
        {
            // The warning shows only while InsecureSingleInstance is selected.
            imgPrivateSessionWarning.Visible = cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>() == WebPrivateSessionMode.InsecureSingleInstance;
        }

        /// <summary>
        /// Receives the outerHTML requested by WebTimer_Tick, reports whether Discover found a
        /// username or password control, and re-enables the Discover button.
        /// </summary>
        void JsReadyHandler()
        {
            string reponse = webView.GetJavaScriptRespond();
            if (Discover(reponse))
            {
                UIService.ShowMessage(MsgResources.WebPageAnalysisCompletedSuccessfully);
            }
            else
            {
                UIService.ShowWarningMessage(MsgResources.WebPageAnalysisCompletedUnableToFindTheHtmlControlsUsernameOrPassword);
            }
            butDiscover.Sensitive = true;
        }

        /// <summary>
        /// Ignored once the HTML has been requested. Calling Stop and then Start resets the
        /// countdown, so each finished load pushes the request to 500 ms after the latest load.
        /// </summary>
        bool LoadChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
        {
            if (hasDiscovered)
                return true;

            if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                webTimer.Stop();
                webTimer.Start();
            }
            return true;
        }

        /// <summary>
        /// The timer is given no synchronizing object, so this runs on a thread-pool thread and the
        /// JavaScript call is marshalled through ThreadManager.Invoke. Setting hasDiscovered first
        /// stops later loads from restarting the timer.
        /// </summary>
        void WebTimer_Tick(object sender, ElapsedEventArgs e)
        {
            webTimer.Stop();
            hasDiscovered = true;
            ThreadManager.Invoke(()=>webView.ExecuteJavaScript(@"document.documentElement.outerHTML.toString()"));
        }

        /// <summary>
        /// Called by the CustomControlItems setter; each row receives the connection, which may be
        /// null.
        /// </summary>
        void AddCustomControlItem(WebCustomAutoFillHtmlItem item)
        {
            fbCustom.Add(new WebCustomHtmlItem(item, connection));
        }
	}
}
