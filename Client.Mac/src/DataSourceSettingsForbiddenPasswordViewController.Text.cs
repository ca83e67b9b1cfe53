using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DataSourceSettingsForbiddenPasswordViewController
    {
        /// <summary>
        /// Shows the passwords in the text view, one a line.
        /// </summary>
        private void OnLoadText()
        {
            forbiddenPasswordsText_KVO_Getter = string.Join(Environment.NewLine, _passwords);
        }

        /// <summary>
        /// Takes the text view's lines back as the passwords, leaving out blank lines.
        /// </summary>
        private void OnSaveText()
        {
            _passwords = (forbiddenPasswordsText ?? string.Empty)
                .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Select(line => line.Trim())
                .Where(line => line.Length > 0)
                .ToList();
        }

        /// <summary>
        /// Adds the passwords of a file to the list, each once, and shows the result.
        /// </summary>
        private void ImportPasswords(List<string> passwords)
        {
            OnSaveText();
            _passwords = _passwords.Union(passwords.Select(p => p.Trim()).Where(p => p.Length > 0)).ToList();
            OnLoadText();
        }
    }
}
