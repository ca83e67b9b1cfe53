/*
 * User interface preferences page for language, theme, main header style and password masking. The
 * constructor fills the language store directly from LocalizationManager.LanguageInfos and the
 * theme and header combos through PopulateLocalized. Save compares each selection with the stored
 * option, applies only what changed, then refreshes the main window: dashboard and translation
 * after a language or theme change, section visibility after a header style change.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class UserInterfaceUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        [UI] private readonly ComboBox cbLanguages;
        [UI] private readonly ComboBox cbTheme;
        [UI] private readonly ComboBox cbMainHeader;
        [UI] private readonly CheckButton chkMaskThePassword;
        [UI] private readonly ListStore languageStore;
        [UI] private readonly ListStore themeStore;
        [UI] private readonly ListStore storeMainHeader;

        public UserInterfaceUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private UserInterfaceUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("UserInterfaceUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.Name = "userInterface";
            this.Title = UIResources.lblUserInterface;

            foreach (var languageInfo in LocalizationManager.LanguageInfos)
            {
                // Add data to ListStore
                var iter = this.languageStore?.AppendValues($"{languageInfo}", languageInfo) ?? TreeIter.Zero;

                // The initial selection is matched against LocalizationManager.CurrentLanguage,
                // while Save compares against OptionManager.Options.CurrentLanguage.
                if (languageInfo.CultureName == LocalizationManager.CurrentLanguage)
                {
                    this.cbLanguages.SetActiveIter(iter);
                }
            }

            // The dictionary replaces the label of CommonUITheme value 0 with the lblSystem
            // resource text.
            this.cbTheme.PopulateLocalized(OptionManager.Options.CommonUITheme, null, new Dictionary<CommonUITheme, string>
            {
                { (CommonUITheme)0, UIResources.lblSystem }
            });

            this.cbMainHeader.PopulateLocalized(style => style == OptionManager.Options.Style, new[] { WindowUIStyle.Office2010 });

            this.chkMaskThePassword.Active = OptionManager.Options.SaveViewPasswordMaskPasswordState;
        }

        public bool Save()
        {
            var mustRefreshUI = false;
            var mustRefreshMainHeader = false;
            var mustRefreshUserInterfaceState = false;

            LocalizationManager.LanguageInfo languageInfo = this.cbLanguages.GetSelectedValue<LocalizationManager.LanguageInfo>(-1);

            // Language is applied through LocalizationManager.SetLanguage rather than by writing
            // the option directly, and a change forces the UI refresh below.
            if (languageInfo.CultureName != OptionManager.Options.CurrentLanguage)
            {
                mustRefreshUI = mustRefreshUserInterfaceState = true;
                LocalizationManager.SetLanguage(languageInfo);
            }

            var theme = this.cbTheme.GetSelectedValue<CommonUITheme>(-1);

            if (theme != OptionManager.Options.CommonUITheme)
            {
                mustRefreshUI = true;
                UIService.SetUITheme(theme);
            }

            var mainHeader = this.cbMainHeader.GetSelectedValue<WindowUIStyle>(-1);

            // Unlike language and theme, the header style is written straight to the option and
            // only needs a section visibility refresh, not a retranslation.
            if (mainHeader != OptionManager.Options.Style)
            {
                mustRefreshMainHeader = true;
                OptionManager.Options.Style = mainHeader;
            }

            // Refreshes run after all three selections are applied, so a combined language and
            // theme change costs one dashboard refresh and one translation.
            if (mustRefreshUI)
            {
                UIService.FrmMain.RefreshDashboard();
                UIManager.FrmMain.Translate();
            }
            if (mustRefreshMainHeader)
            {
                UIManager.FrmMain.RefreshSectionVisibility();
            }

            // Written every time regardless of change; it needs no refresh.
            OptionManager.Options.SaveViewPasswordMaskPasswordState = this.chkMaskThePassword.Active;

            return true;
        }
    }
}
