/*
 * Lets the user choose the default web browser, the browser extension mode and the private session
 * mode for website sessions. The constructor fills each combo from OptionManager.Options while
 * leaving out some enum values, then calls SetControlStates so the info text and warning icon
 * match the loaded values. The change handlers run SetControlStates again, and Save writes the
 * three selections back.
 */
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class WebsiteSessionTypePreferencesView : BasePreferencesView, ISettingPage
    {
        [UI] private readonly Box boxInfo;
        [UI] private readonly ComboBox cbWebBrowserApplication;
        [UI] private readonly ComboBox cbWebBrowserExtensionMode;
        [UI] private readonly ComboBox cbPrivateSession;
        [UI] private readonly Image imgPrivateSessionWarning;
        /// <summary>
        /// Created in code rather than by the builder, and added to boxInfo by the constructor.
        /// </summary>
        InfoTextView infoTextViewWebBrowserApplication;

        public WebsiteSessionTypePreferencesView() : this(Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        WebsiteSessionTypePreferencesView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("WebsiteSessionTypePreferencesView"))
        {
            builder.Autoconnect(this);
            Client.Helpers.BuilderHelper.Translate(this);

            this.Name = "website";
            this.Title = UIResources.lblWebsite;

            infoTextViewWebBrowserApplication = new InfoTextView { Text = MsgResources.BySettingTheDefaultBrowserOnDefaultSomeConnectionSettingsMayBeIgnored };
            this.boxInfo.Add(infoTextViewWebBrowserApplication);

            // InternalEdge and InternetExplorer are left out of the browser list.
            this.cbWebBrowserApplication.PopulateLocalized(OptionManager.Options.DefaultWebBrowserApplication,
                new[] { WebBrowserApplication.InternalEdge, WebBrowserApplication.InternetExplorer });

            // Enabled is left out, and the dictionary gives the Default entry the Enabled label
            // text; the ?? stops a null resource string from reaching the combo. Picking that
            // entry still stores Default.
            this.cbWebBrowserExtensionMode.PopulateLocalized(OptionManager.Options.WebBrowserExtensionMode,
                new[] { WebBrowserExtensionMode.Enabled },
                new System.Collections.Generic.Dictionary<WebBrowserExtensionMode, string>
                { { WebBrowserExtensionMode.Default , BusinessResources.WebBrowserExtensionMode_Enabled ?? string.Empty} });

            // When the stored mode is InsecureSingleInstance, the excluded list is a one-element
            // array holding only the enum's zero value, so the current mode stays selectable;
            // otherwise Default and InsecureSingleInstance are both hidden.
            this.cbPrivateSession.PopulateLocalized(OptionManager.Options.WebPrivateSessionMode,
                excludedValues: OptionManager.Options.WebPrivateSessionMode == WebPrivateSessionMode.InsecureSingleInstance ?
                    new WebPrivateSessionMode[1] : new WebPrivateSessionMode[] { WebPrivateSessionMode.Default, WebPrivateSessionMode.InsecureSingleInstance});

            SetControlStates();
        }

        public bool Save()
        {
            // Each option takes whatever its combo now shows; nothing is validated, so Save always
            // succeeds.
            OptionManager.Options.DefaultWebBrowserApplication = this.cbWebBrowserApplication.GetSelectedValue<WebBrowserApplication>();
            OptionManager.Options.WebBrowserExtensionMode = this.cbWebBrowserExtensionMode.GetSelectedValue<WebBrowserExtensionMode>();
            OptionManager.Options.WebPrivateSessionMode = this.cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>();

            return true;
        }

        private void SetControlStates()
        {
            // The info text shows only while Default is the chosen browser, and the warning icon
            // only while InsecureSingleInstance is chosen.
            this.infoTextViewWebBrowserApplication.Visible = this.cbWebBrowserApplication.GetSelectedValue<WebBrowserApplication>() == WebBrowserApplication.Default;

            this.imgPrivateSessionWarning.Visible = this.cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>() == WebPrivateSessionMode.InsecureSingleInstance;
        }

        private void OnWebPrivateSessionModeChanged(object sender, EventArgs e)
        {
            SetControlStates();
        }

        private void OnWebBrowserApplicationChanged(object sender, EventArgs e)
        {
            SetControlStates();
        }
    }
}
