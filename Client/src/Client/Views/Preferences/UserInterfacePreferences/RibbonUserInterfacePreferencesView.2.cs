/*
 * Offers two ribbon settings as localized combo boxes: the ribbon style and the tab selected on
 * start. The constructor fills each combo from the current option value and a fixed list of
 * choices. Save reads the selections back and sets NeedRefresh only when the style has changed.
 */
using System.Collections.Generic;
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
        [UI] private readonly ComboBox cbRibbonStyle = null;
        [UI] private readonly ComboBox cbDefaultTabSelectedOnStart = null;

        public RibbonUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RibbonUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("RibbonUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "ribbon";
            Title = UIResources.lblRibbon;

            WidgetUtils.PopulateLocalized(cbRibbonStyle, OptionManager.Options.RibbonStyle,
                new RibbonStyle[]
                {
                    RibbonStyle.Auto,
                    RibbonStyle.Hidden,
                    RibbonStyle.IconLarge
                });
            
            // Alongside the Session and Manage choices, a dictionary is passed that pairs the File
            // tab with its localized label.
            WidgetUtils.PopulateLocalized(cbDefaultTabSelectedOnStart, OptionManager.Options.DefaultTabSelectedOnStart,
                new RibbonTabType[]
                {
                    RibbonTabType.Session,
                    RibbonTabType.Manage
                },
                new Dictionary<RibbonTabType, string>
                {
                    {RibbonTabType.File, UIResources.lblFile}
                });
        }

        public bool Save()
        {
            // The style is read once to compare with the stored option and read again to assign
            // it. Both reads use the same combo and argument, so they give the same value.
            var ribbonStyle = WidgetUtils.GetSelectedValue<RibbonStyle>(cbRibbonStyle, 1);

            if (OptionManager.Options.RibbonStyle != ribbonStyle)
            {
                OptionManager.Options.RibbonStyle = WidgetUtils.GetSelectedValue<RibbonStyle>(cbRibbonStyle, 1);
                // NeedRefresh is set only for a style change. The start tab below is saved every
                // time and never sets it.
                NeedRefresh = true;
            }
            
            OptionManager.Options.DefaultTabSelectedOnStart = WidgetUtils.GetSelectedValue<RibbonTabType>(cbDefaultTabSelectedOnStart, 1);

            return true;
        }
    }
}
