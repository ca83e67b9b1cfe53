using System.Collections.Generic;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Binds views built in code to their models: a table column to a property of the array
    /// controller's rows, and a group of radio buttons to an enum value read by key path.
    /// </summary>
    public static class ModelBinder
    {
        public static NSTableColumn BindColumn(NSTableView tableView, NSArrayController arrayController, ColumnBinding binding)
        {
            var column = new NSTableColumn(binding.Name ?? binding.DataPropertyName)
            {
                Title = binding.HeaderText ?? string.Empty,
                Editable = binding.Editable,
            };
            if (binding.Width.HasValue)
            {
                column.Width = binding.Width.Value;
            }

            tableView.AddColumn(column);
            column.Bind("value", arrayController, "arrangedObjects." + binding.DataPropertyName, null);
            return column;
        }

        /// <summary>
        /// Each button stands for one value: the button of the current value is turned on, and
        /// clicking a button writes its value to the key path and turns the others off.
        /// </summary>
        public static void BindRadioButtonsToEnum(Dictionary<NSButton, int> buttons, NSObject target, string keyPath)
        {
            var current = (target.ValueForKeyPath(new NSString(keyPath)) as NSNumber)?.Int32Value;
            foreach (var pair in buttons)
            {
                pair.Key.State = pair.Value == current ? NSCellStateValue.On : NSCellStateValue.Off;
                pair.Key.Activated += (sender, e) =>
                {
                    target.SetValueForKeyPath(NSNumber.FromInt32(pair.Value), new NSString(keyPath));
                    foreach (var other in buttons.Keys)
                    {
                        other.State = other == pair.Key ? NSCellStateValue.On : NSCellStateValue.Off;
                    }
                };
            }
        }
    }
}
