using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The forbidden-password list and the dialog's text, one password a line.
    /// </summary>
    public partial class ForbiddenPasswordViewController
    {
        /// <summary>
        /// Shows the working list in the text view.
        /// </summary>
        void LoadForbiddenPasswordData()
        {
            ForbiddenPasswordText = string.Join(Environment.NewLine, forbiddenPasswordList);
        }

        /// <summary>
        /// Takes the working list from the text: one password a line, blank lines dropped.
        /// </summary>
        void UpdateForbiddenPasswordList()
        {
            forbiddenPasswordList = (ForbiddenPasswordText ?? string.Empty)
                .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .ToList();
        }

        /// <summary>
        /// Adds the imported passwords that the list lacks after the current ones, and shows the result.
        /// </summary>
        void ForbiddenPasswordWizard(List<string> passwords)
        {
            UpdateForbiddenPasswordList();
            forbiddenPasswordList.AddRange(passwords.Where(password => !string.IsNullOrWhiteSpace(password)).Distinct().Except(forbiddenPasswordList));
            LoadForbiddenPasswordData();
        }
    }
}
