using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK views' language pickers, filled from LocalizationManager.LanguageInfos. The core
    /// cannot name GTK's types, so this is a static extension member.
    /// </summary>
    internal static class LocalizationManagerGtk
    {
        extension(LocalizationManager)
        {
            /// <summary>
            /// Fills the combo's list with the languages (their text, then the LanguageInfo) and
            /// selects the one of cultureName, if listed.
            /// </summary>
            public static void LoadLanguages(ComboBox comboBox, string cultureName)
            {
                if (comboBox?.Model is not ListStore store)
                {
                    return;
                }

                store.Clear();
                foreach (var language in LocalizationManager.LanguageInfos)
                {
                    var iter = store.AppendValues(language.Text, language);
                    if (string.Equals(language.CultureName, cultureName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        comboBox.SetActiveIter(iter);
                    }
                }
            }
        }
    }
}
