/*
 * Reusable modal dialog for entering or changing a name. Callers set the header text, image and
 * label, may mask the input, seed OldName, and read NewName after the dialog responds. The OK
 * button is enabled only while the entry holds a non-empty value that differs from OldName, and
 * this is rechecked on each text change.
 */
using Gtk;
using Client.Helpers;

using Manager = Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
    public class NewNameWindow : BaseModalDialog
    {
        #pragma warning disable 649
        [Builder.ObjectAttribute]
        private readonly Gtk.Image imgTitle;
        [Builder.ObjectAttribute]
        private readonly Gtk.Label lblTitle;
        [Builder.ObjectAttribute]
        private readonly Gtk.Label lblName;
        [Builder.ObjectAttribute]
        private readonly Gtk.Entry txtName;
        [Builder.ObjectAttribute]
        private readonly Gtk.Button butOk;
        #pragma warning restore 649

        public NewNameWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Starts empty so the OK check has something to compare against before a caller sets
        /// OldName.
        /// </summary>
        private string oldName = string.Empty;

        private NewNameWindow(Builder builder) : base(builder.GetRawOwnedObject("NewNameWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Runs before any caller can set OldName, so OK starts disabled while the entry is
            // empty.
            SetControlStates();
        }

        public string HeaderTitle
        {
            set { lblTitle.Text = value; }
        }

        public Gdk.Pixbuf HeaderImage
        {
            set { imgTitle.Pixbuf = value; }
        }

        public bool HideText
        {
            // True masks the typed characters, as Gtk.Entry does for passwords.
            set { txtName.Visibility = !value; }
        }
        
        public string Label
        {
            set { lblName.Text = value; }
        }

        public string NewName => txtName.Text;

        public string OldName
        {
            get { return oldName; }
            set
            {
                // oldName is stored before the entry text, so any recheck triggered by the text
                // change already compares against the new old name.
                oldName = value;
                txtName.Text = value;
            }
        }
        
        private void SetControlStates()
        {
            // With OldName "Server1", OK is disabled for "" and for "Server1" and enabled for
            // "Server2".
            butOk.Sensitive = !string.IsNullOrEmpty(txtName.Text) && txtName.Text != oldName;
        }

        private void OnTextChanged(object sender, System.EventArgs args)
        {
            SetControlStates();
        }
    }
}
