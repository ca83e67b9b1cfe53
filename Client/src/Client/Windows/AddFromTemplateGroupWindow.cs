/*
 * Confirms adding from a template: it shows the template name and the current folder, and can take
 * the name of a new folder to create. GroupName is the value read back, null when the
 * create-folder box is unticked and otherwise the folder text.
 */
using Client.Utils;
using Gtk;

namespace Client.Windows {

    public class AddFromTemplateGroupWindow : BaseModalDialog {
        public AddFromTemplateGroupWindow(string templateName, string currentGroup, string group) : base() {
            txtCurrentFolder.Text = currentGroup;
            txtTemplateName.Text = templateName;
            GroupName = group;

            chkCreateFolder.Toggled += delegate(object sender, System.EventArgs args) { SetControlStates(); };
            txtFolderName.Changed += delegate(object o, System.EventArgs args) { SetControlStates(); };

            // Ticks the box only when the folder name is non-empty, so an empty-string group reads
            // back as null, just as a null group does.
            chkCreateFolder.Active = !string.IsNullOrEmpty(txtFolderName.Text);
        }

        public string GroupName {
            get {
                if (!chkCreateFolder.Active)
                    return null;
                return txtFolderName.Text;
            }
            set {
                chkCreateFolder.Active = value != null;
                txtFolderName.Text = value;
            }
        }

        private void SetControlStates() {
            txtFolderName.Sensitive = chkCreateFolder.Active;
            // OK stays enabled when no folder is to be created; otherwise a name of only spaces,
            // such as "  ", disables it.
            butOk.Sensitive = !chkCreateFolder.Active || !string.IsNullOrEmpty(txtFolderName.Text.Trim());
        }

        [UI] private readonly Entry txtTemplateName     = null;
        [UI] private readonly Entry txtCurrentFolder    = null;
        [UI] private readonly Entry txtFolderName       = null;
        [UI] private readonly CheckButton chkCreateFolder = null;
        [UI] private readonly Button butOk              = null;
    }
}
