/*
 * Holds one untranslated control name with its fallback text, sorts by name then text, and renders
 * itself as a resx data entry.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Localizations
{
    public class TranslationErrorItem : IComparable
    {
        /// <summary>
        /// An empty or null defaultText is replaced by controlName, which lets
        /// ShowTranslationErrors find such items by comparing the two.
        /// </summary>
        public TranslationErrorItem(string controlName, string defaultText)
        {
            ControlName = controlName;
            DefaultText = defaultText;

            if (string.IsNullOrEmpty(defaultText))
            {
                DefaultText = controlName;
            }
        }

        public string ControlName { get; set; }

        public string DefaultText { get; set; }

        /// <summary>
        /// An object that is not exactly a TranslationErrorItem sorts before this one (-1);
        /// otherwise items are compared ordinally by ControlName, then DefaultText.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj.GetType() != typeof(TranslationErrorItem))
            {
                return -1;
            }

            var controlEquals = string.Compare(ControlName, ((TranslationErrorItem)obj).ControlName, StringComparison.Ordinal);
            if (controlEquals != 0)
            {
                return controlEquals;
            }

            var textEquals = string.Compare(DefaultText, ((TranslationErrorItem)obj).DefaultText, StringComparison.Ordinal);
            return textEquals;
        }

        public override string ToString()
        {
            // Escapes &, <, > and quotes so the text stays valid XML inside the value element.
            return string.Format("  <data name=\"{0}\" xml:space=\"preserve\">\n    <value>{1}</value>\n  </data>", ControlName, DefaultText.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;"));
        }
    }
}
