/*
 * Shows every ProfilerLevel value as a translated check box in a popover and combines the checked
 * values into one flag set, reporting Normal when none is checked.
 */
using System;
using System.Linq;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views
{
	public class ProfilerLevelPopover : Popover
	{
		private ProfilerLevel profilerLevel;
		private readonly CheckButtonList checkButtonList = new CheckButtonList(true);

		public ProfilerLevelPopover(Widget relativeTo) : base(relativeTo)
		{
			var listData = Enum.GetValues(typeof(ProfilerLevel))
					.Cast<ProfilerLevel>()
					.ToDictionary(level => (object)level, LocalizationManager.TranslateEnum);
			checkButtonList.LoadValues(listData);
			checkButtonList.RefreshAction = (o =>
				{
					if (o is not ProfilerLevel level) return false;
					// A box is checked when all bits of its level are set in the stored flags, so
					// a level whose value is zero always shows as checked.
					return (profilerLevel & level) == level;
				});
			Add(checkButtonList);
			checkButtonList.ShowAll();
		}

		public ProfilerLevel ProfilerLevel
		{
			get
			{
				// Summing acts as a bitwise OR only while the checked values share no bits;
				// checking 1 and 4 gives 5.
				var sum = (ProfilerLevel)checkButtonList.SelectedValues.Cast<int>().Sum();
				profilerLevel = sum;
				return sum == 0 ? ProfilerLevel.Normal : sum;
			}
			set
			{
				profilerLevel = value;
				checkButtonList.Refresh();
			}
		}
	}
}
