/*
 * Shows private key text in a text view and copies it to the clipboard on request. PrivateKeyData
 * reads and writes the view's buffer directly, so the property returns whatever the view currently
 * holds, edits included.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class ShowPrivateKeyWindow : BaseModalDialog
    {
        [Builder.Object] private readonly TextView txtPrivateKeyData;

        public ShowPrivateKeyWindow() : this(BuilderHelper.CreateBuilder())
        {
        }
        
        #region Constructors and Destructors

        private ShowPrivateKeyWindow(Builder builder) : base(builder.GetRawOwnedObject("ShowPrivateKeyWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
        }

        #endregion

        #region Properties

        public string PrivateKeyData
        {
            get
            {
                return this.txtPrivateKeyData.Buffer.Text;
            }
            set
            {
                this.txtPrivateKeyData.Buffer.Text = value;
            }
        }

        #endregion

        private void OnCopy(object sender, EventArgs args)
        {
            // The confirmation appears only when ClipboardManager.Copy reports success.
            if (ClipboardManager.Copy(PrivateKeyData))
            {
                UIManager.ShowMessage(MsgResources.PrivateKeyCopiedToClipboard);
            }
        }
    }
}
