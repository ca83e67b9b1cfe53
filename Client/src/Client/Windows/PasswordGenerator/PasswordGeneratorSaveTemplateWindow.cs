/*
 * Asks for a template name in a modal dialog. The caller reads Value after the dialog responds.
 * Both buttons only hide the window, so the entry keeps its text and Value stays readable after
 * either OK or Cancel.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.PasswordGenerator
{
    public class PasswordGeneratorSaveTemplateWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Image imgTemplate;
        [Builder.Object] private readonly Entry txtName;

        public PasswordGeneratorSaveTemplateWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PasswordGeneratorSaveTemplateWindow(Builder builder) : base(builder.GetRawOwnedObject("PasswordGeneratorSaveTemplateWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            imgTemplate.Pixbuf = ImageManager.ApplicationSmall;
        }

        public string Value
        {
            // Returns the entry text exactly as typed, with no trimming or checks, so it may be
            // empty.
            get => txtName.Text;
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, System.EventArgs args)
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
