/*
 * Modal dialog hosting a CodeEditor, created with empty text under a header image and title.
 * Callers reach the editor through Editor. Setting ReadOnly turns the dialog into a viewer with a
 * single Close button.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;

namespace Client.Windows
{
    public class CodeEditorWindow: BaseModalDialog
    {
        [UI] private readonly Button butCancel = null;
        [UI] private readonly Button butOk = null;
        [UI] private readonly Image imgHeader = null;
        [UI] private readonly Label lblHeader = null;
        [UI] private readonly Box boxEditor = null;
        private CodeEditor codeEditor;

        public CodeEditorWindow(Daldevel.Drawing.Image image, string title) : base(nameof(CodeEditorWindow))
        {
            this.imgHeader.Pixbuf = (Pixbuf)image;
            this.lblHeader.Text = title;
            this.codeEditor = new CodeEditor(string.Empty)
            {
                Visible = true
            };
            this.boxEditor.Add(this.codeEditor);
        }

        public bool ReadOnly
        {
            get => this.Editor.ReadOnly;
            // True locks the editor, relabels Ok as Close and hides Cancel. False restores the Ok
            // label and shows Cancel again.
            set
            {
                this.Editor.ReadOnly = value;
                this.butOk.Label = value ? UIResources.lblClose : UIResources.butOk;
                this.butCancel.Visible = !value;
            }
        }
        
        public CodeEditor Editor => this.codeEditor;
    }
}
