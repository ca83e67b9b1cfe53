/*
 * Navigation pane preference page with one check button bound to ShowTabPamVault. The value the
 * button started with is kept so that Save requests a refresh only when the user actually changed
 * it.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class NavigationPaneUserInterfacePreferencesView : BasePreferencesView, ISettingPage, IEngine
    {
        public NavigationPaneUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        NavigationPaneUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("NavigationPaneUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "navigationPane";
            Title = UIResources.lblNavigationPane;

            initialShowPamVaultTab = chkShowPamVaultTab.Active = OptionManager.Options.UILayoutOption.ShowTabPamVault;
        }

        [Builder.Object]
        readonly CheckButton chkShowPamVaultTab;

        bool initialShowPamVaultTab = false;

        public bool Save()
        {
            // The option is written even when unchanged, and only the comparison with the starting
            // value decides NeedRefresh. Starting true and still true gives no refresh, while
            // starting true and now false sets it.
            OptionManager.Options.UILayoutOption.ShowTabPamVault = chkShowPamVaultTab.Active;

            if (chkShowPamVaultTab.Active != initialShowPamVaultTab)
            {
                NeedRefresh = true;
            }

            return true;
        }
    }
}
