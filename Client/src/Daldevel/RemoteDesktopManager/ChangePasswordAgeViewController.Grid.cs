using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ChangePasswordAgeViewController
    {
        /// <summary>
        /// The password's age from the date the dialog was given; a date that can't be read is shown as it is.
        /// </summary>
        private void SetControlStates()
        {
            PasswordAgeAgo = DateTime.TryParse(date, out var changed) ? FormatManager.GetAge(changed) : date;
        }

        /// <summary>
        /// One row: the password age label and the age, bound to passwordAgeAgo.
        /// </summary>
        private UIGrid.UIGrid BuildUIGrid()
        {
            var grid = new UIGrid.UIGrid(Class.Name);
            var box = grid.CreateBox(false);

            var ageCell = new UILabelCell(string.Empty, false);
            ageCell.NativeLabel.Bind("value", this, "self.passwordAgeAgo", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblPasswordAge, 200, true), ageCell);

            return grid;
        }
    }
}
