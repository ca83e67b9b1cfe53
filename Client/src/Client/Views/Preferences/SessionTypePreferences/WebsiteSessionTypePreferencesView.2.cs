/*
 * Lets the user pick the default web browser, the browser extension mode and the private session
 * mode for website sessions. Each choice is a combo box filled from the current
 * OptionManager.Options values. SetControlStates shows an information note while Default is the
 * selected browser and a warning image while SameAsUrl is the private mode, and it runs at
 * construction and from the two change handlers. Save copies the three selections back and returns
 * true.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using Action = System.Action;
using UI = Daldevel.RemoteDesktopManager.Properties.UIResources;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class WebsiteSessionTypePreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Fields marked Client.Utils.UI start null and are filled by builder.Autoconnect in the
        /// constructor.
        /// </summary>
        [Client.Utils.UI] private readonly Box boxInfo = null;

        [Client.Utils.UI] private readonly ComboBox cbWebBrowserApplication = null;
        [Client.Utils.UI] private readonly ComboBox cbWebBrowserExtensionMode = null;
        [Client.Utils.UI] private readonly ComboBox cbPrivateSession = null;
        [Client.Utils.UI] private readonly Image imgPrivateSessionWarning = null;

        private InfoTextView infoTextViewWebBrowserApplication;

        public WebsiteSessionTypePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private WebsiteSessionTypePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("WebsiteSessionTypePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.Name = "website";
            this.Title = UI.lblWebsite;

            // The note is created in code and added to boxInfo, and SetControlStates then controls
            // whether it is visible.
            infoTextViewWebBrowserApplication = new InfoTextView { Text = MsgResources.BySettingTheDefaultBrowserOnDefaultSomeConnectionSettingsMayBeIgnored };
            boxInfo.Add(infoTextViewWebBrowserApplication);

            cbWebBrowserApplication.PopulateLocalized(OptionManager.Options.DefaultWebBrowserApplication, new[] { WebBrowserApplication.GoogleChrome, WebBrowserApplication.MicrosoftEdge});

#pragma warning disable CA1416
            cbWebBrowserExtensionMode.PopulateLocalized(OptionManager.Options.WebBrowserExtensionMode, new[] { WebBrowserExtensionMode.Enabled}, new Dictionary<WebBrowserExtensionMode,string>()
        {
                    {WebBrowserExtensionMode.Disabled, Daldevel.RemoteDesktopManager.Properties.BusinessResources.WebBrowserExtensionMode_Enabled??"Enabled" }
                });
#pragma warning restore CA1416
            // The array passed depends on the saved mode: with SameAsUrl saved, only Disabled is
            // given; otherwise both Disabled and SameAsUrl are.
            cbPrivateSession.PopulateLocalized(OptionManager.Options.WebPrivateSessionMode, (OptionManager.Options.WebPrivateSessionMode == WebPrivateSessionMode.SameAsUrl) ? new[] { WebPrivateSessionMode.Disabled } : new[] { WebPrivateSessionMode.Disabled, WebPrivateSessionMode.SameAsUrl });

            // Runs after the combos are filled, so the initial visibility of the note and the
            // warning matches the saved choices.
            SetControlStates();
        }

        /// <summary>
        /// There is no validation here; the selected values go straight into the shared options,
        /// and the method returns true.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.DefaultWebBrowserApplication = cbWebBrowserApplication.GetSelectedValue<WebBrowserApplication>();
            OptionManager.Options.WebBrowserExtensionMode = cbWebBrowserExtensionMode.GetSelectedValue<WebBrowserExtensionMode>();
            OptionManager.Options.WebPrivateSessionMode = cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>();
            return true;
        }

        private void SetControlStates()
        {
            // The note about ignored connection settings shows only while Default is the selected
            // browser.
            infoTextViewWebBrowserApplication.Visible = cbWebBrowserApplication.GetSelectedValue<WebBrowserApplication>() == WebBrowserApplication.Default;

            imgPrivateSessionWarning.Visible = cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>() == WebPrivateSessionMode.SameAsUrl;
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
