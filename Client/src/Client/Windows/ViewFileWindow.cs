/*
 * Displays a text file in a modal dialog. The caller gives a title, an image and a path; the whole
 * file is read into the text view when the dialog is built, and a link button shows the path. The
 * copy handler puts the displayed text on the clipboard.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Gtk;
using Daldevel.Drawing;
using Image = Daldevel.Drawing.Image;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Windows
{
    public class ViewFileWindow : BaseModalDialog
    {
        #pragma warning disable CS0649, IDE0044

        [Builder.Object]
        private readonly LinkButton lblFilePath = default;
        [Builder.Object]
        private readonly TextView txtFile = default;
        [Builder.Object]
        private readonly global::Gtk.Image imgDialog = default;
        [Builder.Object]
        private readonly Label lblTitle = default;

        #pragma warning restore CS0649, IDE0044
        
        private string Content
        {
            get => this.txtFile.Buffer.Text;
            set => this.txtFile.Buffer.Text = value;
        }

        public ViewFileWindow(string title, Image image, string path) : this(title, image, path, BuilderHelper.CreateBuilder())
        {
        }
        
        private ViewFileWindow(string title, Image image, string path, Builder builder) : base(builder.GetRawOwnedObject("ViewFileWindow"))
        {
            builder.Autoconnect(this);
            
            this.Translate();
            
            this.lblTitle.Text = title;
            this.imgDialog.Pixbuf = (Gdk.Pixbuf)image;
            this.lblFilePath.Uri = "file://" + path;
            this.lblFilePath.Label = path;
            // The read happens in the constructor without a handler, so an exception from
            // FileUtils.ReadAllText propagates out of the constructor.
            this.Content = FileUtils.ReadAllText(path);
        }

        private void OnCopy(object sender, EventArgs e)
        {
            ClipboardManager.Copy(this.Content);
        }
    }
}
