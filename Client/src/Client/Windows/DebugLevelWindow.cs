/*
 * Lets the user choose a DebugLevel combination by checking rows in a list, with one row per enum
 * member. The setter rebuilds the rows and checks each one whose bits are all present in the given
 * value. The getter adds up the values of the checked rows. Activating a row and clicking its
 * checkbox both flip the same stored bool.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows
{
    public class DebugLevelWindow : BaseModalDialog
    {
        /// <summary>
        /// Store columns: column 0 holds the checkbox bool, column 1 the translated label and
        /// column 2 the DebugLevel value itself.
        /// </summary>
        private const int MODEL_COLUMN_TOGGLED = 0;
        private const int MODEL_COLUMN_VALUE = 2;

        [Builder.Object]
        private readonly Image imgHeader = null;

        [Builder.Object]
        private readonly Label lblTitle = null;

        [Builder.Object]
        private readonly SearchEntry txtSearch = null;
        
        [Builder.Object]
        private readonly TreeStore storeDebugLevels = null;

        [Builder.Object]
        private readonly Button butOk = null;

        public DebugLevelWindow() : this(BuilderHelper.CreateBuilder(GetCurrentScriptFilename())) { }

        private DebugLevelWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(DebugLevelWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public DebugLevel DebugLevel
        {
            get
            {
                var debugLevels = new List<DebugLevel>();

                // Returning false from the callback tells Foreach to keep going, so every row is
                // visited.
                storeDebugLevels.Foreach((model, path, iter) =>
                {
                    // If the row checkbox is false, don't add the value to the sum.
                    if (model.GetValue(iter, MODEL_COLUMN_TOGGLED) is not bool rowChecked || rowChecked == false)
                        return false;

                    if (model.GetValue(iter, MODEL_COLUMN_VALUE) is DebugLevel debugLevel)
                        debugLevels.Add(debugLevel);

                    return false;
                });

                // Checked values are summed as integers; for example, checking the rows with
                // values 1 and 4 gives 5.
                return (DebugLevel)debugLevels.Cast<int>().Sum();
            }
            set
            {
                storeDebugLevels.Clear();

                var debugLevel = Enum.GetValues(typeof(DebugLevel)).Cast<DebugLevel>();
                
                // Rows are sorted by their translated names, so their order follows the UI
                // language rather than the enum values.
                foreach (DebugLevel item in debugLevel.OrderBy(LocalizationManager.TranslateEnum))
                {
                    // A row is checked when all of its bits are set in value: value 5 checks
                    // members 1, 4 and 5, but not 2.
                    storeDebugLevels.AppendValues((value & item) == item, LocalizationManager.TranslateEnum(item), item);
                }
            }
        }

        public string HeaderTitle
        {
            set
            {
                lblTitle.Text = value;
            }
        }

        public Pixbuf HeaderImage
        {
            set
            {
                imgHeader.Pixbuf = value;
            }
        }

        /// <summary>
        /// Both row activation and checkbox clicks use this method; a path that matches no row, or
        /// a cell that does not hold a bool, leaves the store unchanged.
        /// </summary>
        private void ToggleRows(string path)
        {
            if (!storeDebugLevels.GetIterFromString(out var iter, path))
                return;

            if (storeDebugLevels.GetValue(iter, MODEL_COLUMN_TOGGLED) is not bool value)
                return;
                

            storeDebugLevels.SetValue(iter, MODEL_COLUMN_TOGGLED, !value);
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            ToggleRows(args.Path.ToString());
        }

        private void OnCellToggled(object sender, ToggledArgs args)
        {
            ToggleRows(args.Path);
        }
    }
}
