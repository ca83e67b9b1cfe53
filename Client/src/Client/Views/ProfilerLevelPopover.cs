/*
 * Shows a check-button list of the distinct ProfilerLevel values and treats the checked ones as a
 * combined level. Reading ProfilerLevel sums the checked values and stores the result in the
 * field. Setting it stores the value and refreshes the list, which ticks each level whose bits are
 * all present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views
{
    public class ProfilerLevelPopover : Popover
    {
        private readonly CheckButtonList checkButtonList = new CheckButtonList(true);
        private ProfilerLevel profilerLevel;

        public ProfilerLevelPopover(Widget relativeTo) : base(relativeTo)
        {
            // Distinct drops repeated values, which Enum.GetValues returns for aliased names and
            // which would make ToDictionary throw.
            Dictionary<object, string> dict = ((ProfilerLevel[])Enum.GetValues(typeof(ProfilerLevel))).Distinct().ToDictionary(level => (object)level, LocalizationManager.TranslateEnum);

            checkButtonList.LoadValues(dict);
            checkButtonList.RefreshAction = o =>
            {
                if (o is not ProfilerLevel profilerLevel) return false;

                // A level is ticked when every one of its bits is set, so a zero-valued member
                // would always be ticked.
                return (this.profilerLevel & profilerLevel) == profilerLevel;
            };

            Add(checkButtonList);
            checkButtonList.ShowAll();
        }

        public ProfilerLevel ProfilerLevel
        {
            get
            {
                IEnumerable<ProfilerLevel> levels = checkButtonList.SelectedValues.Cast<ProfilerLevel>();
                // Summing equals OR-ing only while the checked values share no bits; the getter
                // also overwrites the field used by the refresh check.
                profilerLevel = (ProfilerLevel)levels.Cast<int>().Sum();
                if (profilerLevel == 0)
                {
                    return ProfilerLevel.Profiler;
                }

                return profilerLevel;
            }
            set
            {
                profilerLevel = value;
                checkButtonList.Refresh();
            }
        }
    }
}
