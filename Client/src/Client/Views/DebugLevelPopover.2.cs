/*
 * Shows one check box per DebugLevel member, labelled with its translated name, and converts
 * between the checked boxes and a combined DebugLevel flags value.
 */
using System.Linq;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views
{
    public class DebugLevelPopover : Popover
    {
        private readonly CheckButtonList checkButtonList = new CheckButtonList(true);
        private DebugLevel debugLevel;

        public DebugLevelPopover(Widget relativeTo) : base(relativeTo)
        {
            var levelsDic = System.Enum.GetValues(typeof(DebugLevel))
                .Cast<DebugLevel>()
                .ToDictionary(level => (object)level, LocalizationManager.TranslateEnum);

            checkButtonList.LoadValues(levelsDic);
            // A box is checked when every bit of its level is present in debugLevel.
            checkButtonList.RefreshAction = o => o is DebugLevel level && (debugLevel & level) == level;

            Add(checkButtonList);
            checkButtonList.ShowAll();
        }

        public DebugLevel DebugLevel
        {
            get
            {
                var values = checkButtonList.SelectedValues.Cast<DebugLevel>();
                // Summing the underlying values equals combining the flags only when the checked
                // members share no bits. With nothing checked the getter returns DebugLevel.Error,
                // while debugLevel itself stays 0.
                debugLevel = (DebugLevel)values.Cast<int>().Sum();
                return debugLevel != 0 ? debugLevel : DebugLevel.Error;
            }
            set
            {
                debugLevel = value;
                checkButtonList.Refresh();
            }
        }
    }
}
