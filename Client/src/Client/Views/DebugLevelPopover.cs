/*
 * Popover that lists every DebugLevel value as a translated check button, and whose DebugLevel
 * property converts between the checked boxes and a single flags value. Setting the property
 * stores the value and refreshes the boxes, checking each one whose bits are all present. Reading
 * it sums the checked values and reports DebugLevel.Default as Error.
 */
using System;
using System.Linq;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views;

public class DebugLevelPopover : Popover
{
    private DebugLevel debugLevel;
    private readonly CheckButtonList checkButtonList = new CheckButtonList(true);

    public DebugLevelPopover(Widget relativeTo) : base(relativeTo)
    {
        // Keys are the boxed enum values, so RefreshAction and SelectedValues can cast them back.
        var debugLevelsDictionary = ((DebugLevel[])Enum.GetValues(typeof(DebugLevel))).ToDictionary(level => (object)level, LocalizationManager.TranslateEnum);

        checkButtonList.LoadValues(debugLevelsDictionary);

        checkButtonList.RefreshAction = o =>
        {
            if (o is not DebugLevel level)
            {
                return false;
            }

            // A level is checked when all of its bits are set in the stored value, so a level with
            // no bits would always test as checked.
            return (debugLevel & level) == level;
        };

        Add(checkButtonList);
        checkButtonList.ShowAll();
    }

    public DebugLevel DebugLevel
    {
        get
        {
            var selectedEnumerable = checkButtonList.SelectedValues.Cast<DebugLevel>();
            // The sum equals the combined flags only when no two checked values share bits; the
            // getter also overwrites the stored value.
            debugLevel = (DebugLevel)selectedEnumerable.Cast<int>().Sum();

            // A result equal to DebugLevel.Default is reported as Error.
            return debugLevel is DebugLevel.Default ? DebugLevel.Error : debugLevel;
        }
        set
        {
            debugLevel = value;
            checkButtonList.Refresh();
        }
    }
}
