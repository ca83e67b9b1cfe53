/*
 * Lets the user change a custom image's picture, name and folder in a modal dialog. A caller fills
 * Image, ImageName and ImageGroup before running it and reads them back after an Ok response. The
 * constructor connects the builder widgets, translates them and fills the folder list from the
 * engine's global custom images. Browsing replaces only the displayed picture with the chosen
 * file, loaded at size 64.
 */
using System;
using System.Globalization;
using Gdk;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows.ImageManagement
{
    public class EditEntryImageWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the column in storeFolder that holds the folder name, used both to select a row
        /// and to test whether a name is already listed.
        /// </summary>
        private const int CBFOLDER_COLUMN_NAME = 0;

        #pragma warning disable 649
        [Builder.Object] private readonly Button butImage;
        [Builder.Object] private readonly ComboBox cbFolder;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Gtk.Image imgImage;
        [Builder.Object] private readonly ListStore storeFolder;
        #pragma warning restore 649

        public Daldevel.Drawing.Image Image
        {
            get => (Daldevel.Drawing.Image)imgImage.Pixbuf;
            set => imgImage.Pixbuf = (Pixbuf)value;
        }

        public string ImageName
        {
            get => txtName.Text;
            set => txtName.Text = value;
        }

        public string ImageGroup
        {
            // Reads the combo's entry text rather than the selected row, so a folder name the user
            // typed that is not in the list is returned as typed.
            get => cbFolder.Entry.Text;
            // Selects the row whose column 0 matches the value.
            set => cbFolder.SelectValue(value, CBFOLDER_COLUMN_NAME);
        }

        public EditEntryImageWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private EditEntryImageWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(EditEntryImageWindow)))
        {
            builder.Autoconnect(this);
            WidgetUtils.Translate(this);
            LoadFolders();
        }

        private void OnImageBrowse(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, (fileNames) =>
            {
                if (fileNames == null || fileNames.Length < 1) return;
                string fileName = fileNames[0];

                // The extension test ignores case, so "LOGO.SVG" also takes the SVG path: the file
                // is read as text and rendered at size 64, while other formats are loaded through
                // ImageManager.GetImage.
                if (fileName.EndsWith(".svg", true, CultureInfo.InvariantCulture))
                {
                    string content = System.IO.File.ReadAllText(fileName);
                    Image = ImageManager.ConvertSvgToImage(content, 64);
                }
                else
                {
                    Image = ImageManager.GetImage(Engine, fileName, 64);
                }
            });
        }

        private void LoadFolders()
        {
            // An empty first row lets the user pick no folder.
            storeFolder.AppendValues(string.Empty);
            foreach (Connection connection in Engine.GlobalCustomImages)
            {
                // Entries without a group are skipped, and the ContainsName check keeps each group
                // name listed once even when many images share it.
                if (!string.IsNullOrEmpty(connection.Group) && !cbFolder.ContainsName(connection.Group, CBFOLDER_COLUMN_NAME))
                {
                    storeFolder.AppendValues(connection.Group);
                }
            }
        }
    }
}
