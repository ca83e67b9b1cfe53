/*
 * Modal dialog holding a TextView for editing a script. Script reads or replaces the whole buffer
 * text. Monospace switches the view's font and stores the value in a field, so the getter returns
 * what was last set. Language is a settable value that defaults to PowerShell.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class ScriptEditorWindow: BaseModalDialog
    {
        public ScriptEditorWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ScriptEditorWindow(Builder builder) : base(builder.GetRawOwnedObject("ScriptEditorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        
        [UI]
        private readonly TextView txtContent = null;

        private bool monospace;

        public CodeEditorLanguage Language { get; set; } = CodeEditorLanguage.PowerShell;

        public string Script
        {
            get
            {
                return this.txtContent.Buffer.Text;
            }
            set
            {
                this.txtContent.Buffer.Text = value;
            }
        }

        public bool Monospace
        {
            get
            {
                return this.monospace;
            }
            set
            {
                // The chained assignment sets the field and the TextView together, so the two stay
                // equal.
                this.txtContent.Monospace = this.monospace = value;
            }
        }
    }
}
