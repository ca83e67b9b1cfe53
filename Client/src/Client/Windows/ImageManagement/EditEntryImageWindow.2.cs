/*
 * A modal dialog for editing one custom image entry. Its Image, ImageName and ImageGroup
 * properties read and write the bound widgets directly, so a caller sets them before Run and reads
 * them back after an Ok response. The constructor binds the builder objects and then fills the
 * group combo with an empty choice plus each distinct non-empty group found in
 * CustomImageManager.Images. The browse handler replaces the shown image with a file the user
 * picks, loaded at size 64.
 */
using System;
using System.Globalization;
using Client.Helpers;
using Client.Utils;
using Daldevel.Drawing;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.UI;
using Image = Daldevel.Drawing.Image;

namespace Client.Windows.ImageManagement
{
    public class EditEntryImageWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the text column in storeFolder. ImageGroup uses it to find the row to select,
        /// and LoadFolders uses it to check for duplicates.
        /// </summary>
        private const int CBFOLDER_COLUMN_NAME = 0;

        [Builder.Object] readonly Button butImage;
        [Builder.Object] readonly ComboBox cbFolder;
        [Builder.Object] readonly Entry txtName;

        [Builder.Object] readonly Gtk.Image imgImage;

        [Builder.Object] readonly ListStore storeFolder;

        #region Init

        public EditEntryImageWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private EditEntryImageWindow(Builder builder) : base(builder.GetRawOwnedObject("EditEntryImageWindow"))
        {
            // Autoconnect fills the builder-bound fields, so it must run before LoadFolders
            // touches storeFolder and cbFolder.
            builder.Autoconnect(this);

            this.Translate();

            this.LoadFolders();
        }

        #endregion

        public Image Image
        {
            get => this.imgImage.Pixbuf;
            set => this.imgImage.Pixbuf = value;
        }

        public string ImageName
        {
            get => this.txtName.Text;
            set => this.txtName.Text = value;
        }

        public string ImageGroup
        {
            // Reads the combo's entry text, so a group name the user typed that is not in the list
            // is returned as typed.
            get => this.cbFolder.Entry.Text;
            set => this.cbFolder.SelectValue<string>(value, CBFOLDER_COLUMN_NAME);
        }

        #region Private Methods

        private void OnImageBrowse(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, fileNames =>
            {
                if (fileNames == null || fileNames.Length < 1)
                    return;

                var filename = fileNames[0];

                // The extension check ignores case, so ".SVG" also matches. SVG files are read as
                // text and rasterized, and other formats are loaded directly.
                if (filename.EndsWith(".svg", true, CultureInfo.InvariantCulture))
                {
                    var svg = System.IO.File.ReadAllText(filename);
                    this.Image = ImageManager.ConvertSvgToImage(svg, 64);
                }
                else
                {
                    this.Image = ImageManager.GetImage(filename, 64);
                }
            });
        }

        private void LoadFolders()
        {
            // The empty first row lets the user pick no group.
            this.storeFolder.AppendValues(string.Empty);

            foreach (var item in CustomImageManager.Images)
            {
                // Each group string is added once. For example, three images in "Work" give a
                // single "Work" row. Nested groups such as "A\B" appear as one whole string, not
                // as a tree.
                if (!string.IsNullOrEmpty(item.Group) && !this.cbFolder.ContainsName(item.Group, CBFOLDER_COLUMN_NAME))
                {
                    this.storeFolder.AppendValues(item.Group);
                }
            }
        }

        #endregion
    }
}
