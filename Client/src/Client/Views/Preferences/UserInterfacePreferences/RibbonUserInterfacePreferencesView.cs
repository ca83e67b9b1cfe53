/*
 * Ribbon preference page with two combos, one for the ribbon style and one for the tab selected at
 * start, each preselected from OptionManager.Options. Save writes both back and requests a refresh
 * only when the style differs from the stored one.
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
    public class RibbonUserInterfacePreferencesView : BasePreferencesView, ISettingPage, IEngine
    {
        public RibbonUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        RibbonUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("RibbonUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "ribbon";
            Title = UIResources.gbRibbon;

            // Each call passes the stored value to preselect and a list of enum values. The tab
            // combo also gets a dictionary that replaces the label of Files with the file label.
            cbRibbonStyle.PopulateLocalized(OptionManager.Options.RibbonStyle, [RibbonStyle.Large, RibbonStyle.Compact, RibbonStyle.Collapsed]);
            cbDefaultTabSelectedOnStart.PopulateLocalized(OptionManager.Options.DefaultTabSelectedOnStart, [RibbonTabType.HomeErsatz, RibbonTabType.ToolsPlugIn], new()
            {
                { RibbonTabType.Files, UIResources.lblFile }
            });
        }

        [UI]
        readonly ComboBox cbRibbonStyle;
        [UI]
        readonly ComboBox cbDefaultTabSelectedOnStart;

        public bool Save()
        {
            var style = cbRibbonStyle.GetSelectedValue<RibbonStyle>(1);
            // Comparing before assigning keeps NeedRefresh false when the style is saved
            // unchanged. The start tab is written without any refresh check.
            if (OptionManager.Options.RibbonStyle != style)
            {
                OptionManager.Options.RibbonStyle = cbRibbonStyle.GetSelectedValue<RibbonStyle>(1);
                NeedRefresh = true;
            }

            OptionManager.Options.DefaultTabSelectedOnStart = cbDefaultTabSelectedOnStart.GetSelectedValue<RibbonTabType>(1);

            return true;
        }
    }
}
