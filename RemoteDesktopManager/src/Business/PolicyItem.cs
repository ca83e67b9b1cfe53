/*
 * Holds a named policy value along with a display form of its name.
 */
using System.Text.RegularExpressions;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PolicyItem
    {
        public PolicyItem(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        public string NameFormatted
        {
            // Without an explicit formatted name, a space is put before every capital letter. For
            // example, "AllowSave" becomes " Allow Save", which keeps a leading space.
            get => !string.IsNullOrEmpty(nameFormatted) ? nameFormatted : Regex.Replace(this.Name, "[A-Z]", " $0");
            set => nameFormatted = value;
        }

        public object Value { get; set; }

        private string nameFormatted;
    }
}
