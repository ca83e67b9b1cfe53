/*
 * Wraps a code editor in a modal dialog with a header image, a title and OK and Cancel buttons.
 * The constructor creates the editor empty and adds it to the editor box; callers reach it through
 * Editor to load or read text. Setting ReadOnly also turns the dialog into a view-only window with
 * one Close button.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Image = Gtk.Image;

namespace Client.Windows
{
    public class CodeEditorWindow : BaseModalDialog
    {
        [UI] private readonly Button butCancel;
        [UI] private readonly Button butOk;
        [UI] private readonly Image imgHeader;
        [UI] private readonly Label lblHeader;
        [UI] private readonly Box boxEditor;
        
        private readonly CodeEditor codeEditor;

        public CodeEditorWindow(Daldevel.Drawing.Image image, string title) : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/CodeEditorWindow.cs")
        {
            imgHeader.Pixbuf = (Gdk.Pixbuf)image;
            lblHeader.Text = title;
            // The editor starts with empty text and must be made visible explicitly before it is
            // added to the box.
            codeEditor = new CodeEditor("")
            {
                Visible = true
            };
            boxEditor.Add(codeEditor);
        }
        
        public bool ReadOnly
        {
            get => Editor.ReadOnly;
            // Read-only mode relabels OK as Close and hides Cancel, leaving a single way to close
            // the dialog; turning it off restores both buttons.
            set
            {
                Editor.ReadOnly = value;
                butOk.Label = value ? UIResources.lblClose : UIResources.butOk;
                butCancel.Visible = !value;
            }
        }
        
        public CodeEditor Editor => codeEditor;
    }
}
