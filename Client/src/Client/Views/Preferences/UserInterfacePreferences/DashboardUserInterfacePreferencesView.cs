/*
 * Dashboard preference page that loads the auto-focus flag, the group display mode and the display
 * maximum from OptionManager.Options into its widgets when built. Save writes all three back,
 * never fails and never asks for a refresh. The display-mode change handler keeps the maximum
 * field visible only for the All mode.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class DashboardUserInterfacePreferencesView : BasePreferencesView, ISettingPage, IEngine
    {
        public DashboardUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        DashboardUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("DashboardUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "dashboard";
            Title = UIResources.lblDashboard;

            chkAutoFocusDashboard.Active = OptionManager.Options.AutoFocusDashboard;

            // The predicate picks which enum value starts selected, namely the one equal to the
            // stored mode.
            cbDisplayMode.PopulateLocalized<GroupDashboardDisplayMode>(mode => mode == OptionManager.Options.GroupDashboardDisplayMode);

            sbMax.Value = OptionManager.Options.GroupDashboardDisplayMax;
        }

        [Builder.Object]
        readonly CheckButton chkAutoFocusDashboard;
        [Builder.Object]
        readonly ComboBox cbDisplayMode;
        [Builder.Object]
        readonly Box boxMax;
        [Builder.Object]
        readonly SpinButton sbMax;

        public bool Save()
        {
            OptionManager.Options.AutoFocusDashboard = chkAutoFocusDashboard.Active;
            OptionManager.Options.GroupDashboardDisplayMode = cbDisplayMode.GetSelectedValue<GroupDashboardDisplayMode>(-1);
            OptionManager.Options.GroupDashboardDisplayMax = sbMax.ValueAsInt;

            return true;
        }

        void OnDisplayModeChanged(object sender, System.EventArgs args)
        {
            // Mode All shows the box holding sbMax and any other mode hides it. sbMax is still
            // written on Save in either case.
            boxMax.Visible = cbDisplayMode.GetSelectedValue<GroupDashboardDisplayMode>(-1) == GroupDashboardDisplayMode.All;
        }
    }
}
