/*
 * Edits the language, theme, main-header style and password masking. The constructor appends one
 * row per LanguageInfo to languageStore and selects the row for the current language. It fills the
 * theme and header combos via PopulateLocalized and loads the mask checkbox. Save applies each
 * changed selection and collects flags for the follow-up work, then refreshes the main window. The
 * dashboard is refreshed and translated after a language or theme change, and section visibility
 * is refreshed after a style change.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Preferences.UserInterfacePreferences
{
	public class UserInterfaceUserInterfacePreferencesView : BasePreferencesView, ISettingPage
	{
        #region Variable Declarations

        [Builder.Object]
        private readonly ComboBox cbLanguages;

        [Builder.Object]
        private readonly ComboBox cbTheme;

        [Builder.Object]
        private readonly ComboBox cbMainHeader;

        [Builder.Object]
        private readonly CheckButton chkMaskThePassword;

        [Builder.Object]
        private readonly ListStore languageStore;

        [Builder.Object]
        private readonly ListStore themeStore;

        [Builder.Object]
        private readonly ListStore storeMainHeader;

        #endregion Variable Declarations

        public UserInterfaceUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private UserInterfaceUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("UserInterfaceUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "userInterface";
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserInterface;

            foreach (LocalizationManager.LanguageInfo languageInfo in LocalizationManager.LanguageInfos)
            {
                // Each row holds the display text and then the LanguageInfo itself; if
                // languageStore is null, no row is added and TreeIter.Zero is used.
                TreeIter iter = languageStore?.AppendValues(languageInfo.ToString(), languageInfo) ?? TreeIter.Zero;
                // Selection follows the culture name: with no match no row becomes active, and
                // with several matches the last one wins.
                if (languageInfo.CultureName == LocalizationManager.CurrentLanguage)
                {
                    cbLanguages.SetActiveIter(iter);
                }
            }

            this.PopulateLocalized(cbTheme, value => value == OptionManager.Options.LinuxTheme, new[] { LinuxUITheme.Classic });
            this.PopulateLocalized(cbMainHeader, style => style == OptionManager.Options.Style, new[] { WindowUIStyle.JumpListRibbon });

            chkMaskThePassword.Active = OptionManager.Options.SaveViewPasswordMaskPasswordState;
        }

        public bool Save()
        {
            bool needGoogleThemeReload = false;
            bool needShortcutRefresh = false;
            bool needTranslate = false;
            LocalizationManager.LanguageInfo selectedLanguage = cbLanguages.GetSelectedValue<LocalizationManager.LanguageInfo>();
            // LocalizationManager applies the language only when the chosen culture differs from
            // the stored one, so an unchanged choice triggers no translation.
            if (selectedLanguage.CultureName != OptionManager.Options.CurrentLanguage)
            {
                needTranslate = true;
                LocalizationManager.SetLanguage(selectedLanguage);
            }

            LinuxUITheme selectedTheme = cbTheme.GetSelectedValue<LinuxUITheme>();
            if (selectedTheme != OptionManager.Options.LinuxTheme)
            {
                needShortcutRefresh = true;
                OptionManager.Options.LinuxTheme = selectedTheme;
            }

            WindowUIStyle selectedStyle = cbMainHeader.GetSelectedValue<WindowUIStyle>();
            if (selectedStyle != OptionManager.Options.Style)
            {
                needGoogleThemeReload = true;
                OptionManager.Options.Style = selectedStyle;
            }

            // Flags are gathered first so each refresh runs at most once, and only after all
            // changed options are stored; a language change and a theme change together still
            // refresh and translate once.
            if (needShortcutRefresh || needTranslate)
            {
                UIService.FrmMain.RefreshDashboard();
                UIManager.FrmMain.Translate();
            }

            if (needGoogleThemeReload)
            {
                UIManager.FrmMain.RefreshSectionVisibility();
            }

            // Written unconditionally, and it triggers no refresh.
            OptionManager.Options.SaveViewPasswordMaskPasswordState = chkMaskThePassword.Active;

            return true;
        }
    }
}
