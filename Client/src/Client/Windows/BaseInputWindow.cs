/*
 * A modal dialog with a header image, a title and a single labelled text entry. Its UI definition
 * is loaded, and the [UI] fields are bound, by the base constructor chain before this
 * constructor's body runs. Value reads and writes the entry text directly.
 */
using Client.Utils;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Windows
{
    public abstract class BaseInputWindow : BaseModalDialog
    {
        [UI]
        private readonly Gtk.Image imgHeader;
        [UI]
        private readonly Gtk.Label lblTitleHeader;
        [UI]
        protected readonly Gtk.Entry txtInput;
        [UI]
        private readonly Gtk.Label lblInput;

        public BaseInputWindow(Daldevel.Drawing.Image img, string title, string inputLabel) : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/BaseInputWindow.cs")
        {

            lblTitleHeader.Text = title;
            lblInput.Text = inputLabel;
            imgHeader.Pixbuf = (Gdk.Pixbuf)img;
        }

        protected string Value
        {
            get { return txtInput.Text; }
            set { txtInput.Text = value; }
        }
    }
}
