/*
 * Shows a modal dialog where the user picks an image for a connection or a repository and reads
 * the choice back through CurrentImageInfo. A Gtk Stack holds one FlowBox page per source: the
 * default image and its colored variants, the icon sets and their color variants, custom images, a
 * favicon, session types, data entry types and shared images filed in folders. A sidebar TreeStore
 * mirrors the pages. Each row's StringTag names the page to show, and column 3 decides through the
 * filter model whether the row is listed. The constructor fills the pages that need no caller
 * settings. OnShow loads the pages that depend on IsConnection and the Initial* properties, which
 * the caller sets after construction, and then restores the earlier choice. SetControlStates has
 * to run after every page or mode change to keep buttons, rows and pages in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using static Daldevel.RemoteDesktopManager.Managers.CustomImageManager;
using static Daldevel.RemoteDesktopManager.Services.Extensions;
using Image = Daldevel.Drawing.Image;


namespace Client.Windows.ImageManagement
{
    public class SelectCustomImageWindow : BaseModalDialog
    {
        #region Constructor

        /// <summary>
        /// Autoconnect must come first: it fills the readonly [Builder.Object] fields and wires the
        /// signal handlers that every later line uses.
        /// </summary>
        private SelectCustomImageWindow(Connection connection, Image defaultImage, string svgName, string favIconUrl, Builder builder) : base(builder.GetRawOwnedObject("SelectCustomImageWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.loadedConnection = connection;
            this.favIconUrl = favIconUrl;
            this.defaultImage = defaultImage;
            this.svgName = svgName;

            // Page names are the localized labels. The same labels go into each sidebar row's
            // StringTag, which OnTvSideBarSelectionChanged passes to SetVisibleChildFull, so the
            // two must stay identical.
            this.stack.AddNamed(this.flowDefault, UIResources.lblDefault);
            this.stack.AddNamed(this.flowIcons, UIResources.lblImages);
            this.stack.AddNamed(this.flowCustom, UIResources.lblCustom);
            this.stack.AddNamed(this.flowFavicon, UIResources.lblFavicon);
            this.stack.AddNamed(this.flowSessions, UIResources.lblSessions);
            this.stack.AddNamed(this.flowDataEntries, UIResources.lblInformation);
            this.stack.AddNamed(this.flowSystem, UIResources.lblSystem);
            // Row columns are 0 icon, 1 display name, 2 page tag and 3 visibility flag. The iters
            // are kept so SetControlStates can rewrite each row's visibility flag later.
            this.defaultIter = this.storeSideBar.AppendValues(Daldevel.RemoteDesktopManager.Managers.ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblDefault, new StringTag(UIResources.lblDefault), true);
            this.imagesIter = this.storeSideBar.AppendValues(Daldevel.RemoteDesktopManager.Managers.ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblImages, new StringTag(UIResources.lblImages), true);
            this.customIter = this.storeSideBar.AppendValues(Daldevel.RemoteDesktopManager.Managers.ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblCustom, new StringTag(UIResources.lblCustom), true);

            // The favicon row is added only when a URL was given. LoadFavicon runs first so the
            // row is marked visible only if a favicon was actually added to its page.
            if (!String.IsNullOrEmpty(this.favIconUrl))
            {
                LoadFavicon();
                this.faviconIter = this.storeSideBar.AppendValues(Daldevel.RemoteDesktopManager.Managers.ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblFavicon, new StringTag(UIResources.lblFavicon), this.flowFavicon.Children.Length > 0 ? true : false);
            }
            this.sessionsIter = this.storeSideBar.AppendValues(Daldevel.RemoteDesktopManager.Managers.ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblSessions, new StringTag(UIResources.lblSessions), true);
            this.dataEntryIter = this.storeSideBar.AppendValues(Daldevel.RemoteDesktopManager.Managers.ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblInformation, new StringTag(UIResources.lblInformation), true);
            this.systemIter = this.storeSideBar.AppendValues(Daldevel.RemoteDesktopManager.Managers.ImageResources.GroupRootSmall.ToPixbuf(), UIResources.lblSystem, new StringTag(UIResources.lblSystem), true);


            // LoadCustomImageFolders runs last because the folder nodes it builds hang under
            // systemIter, which must already exist.
            this.LoadDefault();
            this.LoadIcons();
            this.LoadSessions();
            this.LoadDataEntries();
            this.LoadCustomImageFolders();

            this.butLoadFromDisk.Label = $"{UIResources.butLoadFromDisk}...";


            // The filter shows only rows whose column 3 is true. SetControlStates then sets those
            // flags per mode and calls Refilter.
            this.treemodelfilterSideBar.VisibleColumn = 3;
            this.SetControlStates();
            this.tvSideBar.Selection.SelectPath(new TreePath("0"));
            this.stack.SetVisibleChildFull(UIResources.lblDefault, StackTransitionType.None);
        }

        /// <summary>
        /// Public entry point: builds a fresh Builder and hands it to the private constructor,
        /// which takes the window object from it.
        /// </summary>
        public SelectCustomImageWindow(Connection connection, Image defaultImage, string svgName, string favIconUrl) : this(connection, defaultImage, svgName, favIconUrl, Client.Helpers.BuilderHelper.CreateBuilder())
        {

        }
        #endregion

        #region local variable
        [Builder.Object] private readonly CheckButton chkShowDeprecatedImages;
        [Builder.Object] private readonly Button butManageImages;
        [Builder.Object] private readonly Button butLoadFromDisk;
        [Builder.Object] private readonly TreeView tvSideBar;
        [Builder.Object] private readonly TreeStore storeSideBar;
        [Builder.Object] private readonly TreeModelFilter treemodelfilterSideBar;
        [Builder.Object] private readonly Stack stack;
        [Builder.Object] private readonly FlowBox flowDefault;
        [Builder.Object] private readonly FlowBox flowIcons;
        [Builder.Object] private readonly FlowBox flowSystem;
        [Builder.Object] private readonly FlowBox flowSessions;
        [Builder.Object] private readonly FlowBox flowDataEntries;
        [Builder.Object] private readonly FlowBox flowFavicon;
        [Builder.Object] private readonly FlowBox flowCustom;
        [Builder.Object] private readonly ScrolledWindow scrollColoredIcons;
        [Builder.Object] private readonly FlowBox flowColoredIcons;
        [Builder.Object] private readonly Button butOk;

        /// <summary>
        /// Caller inputs kept for the loaders: the connection whose own image fills the Custom
        /// page, the plain default image, the svg name used for colored defaults, and the favicon
        /// address.
        /// </summary>
        private readonly Connection loadedConnection;
        private readonly Image defaultImage;
        private readonly string favIconUrl;
        private readonly string svgName;

        /// <summary>
        /// These iters point into storeSideBar, not into the filter model, so selecting one through
        /// the view needs ConvertChildIterToIter, as OnManageImages does.
        /// </summary>
        private readonly TreeIter defaultIter;
        private readonly TreeIter imagesIter;
        private readonly TreeIter customIter;
        private readonly TreeIter faviconIter;
        private readonly TreeIter sessionsIter;
        private readonly TreeIter dataEntryIter;
        private readonly TreeIter systemIter;
        #endregion

        #region Properties
        /// <summary>
        /// IsRepository is the inverse view of this one flag, so setting either property changes
        /// both. OnShow and SetControlStates read it, so it must be set before the dialog is shown.
        /// </summary>
        public bool IsConnection { get; set; } = true;
        public CustomImageInfo CurrentImageInfo
        {
            // Gives null when the visible page is not a FlowBox or has no selection. On the Icons
            // page with a color variant picked, the variant from the colored strip wins over the
            // base icon. Otherwise the first selected child of the visible page is returned.
            get
            {
                if (this.CurrentImageSelectionView?.SelectedChildren.IsEmpty() ?? true)
                {
                    return null;
                }

                if (this.ColoredIconSelected && this.CurrentImageSelectionView == this.flowIcons)
                {
                    if (this.flowColoredIcons.Children.Length == 0)
                    {
                        return null;
                    }

                    if (flowColoredIcons.SelectedChildren.Length > 0)
                    {
                        return (flowColoredIcons.SelectedChildren[0] as CustomImageFlowBoxChild)?.ImageInfo;
                    }

                    return (flowColoredIcons.Children[0] as CustomImageFlowBoxChild)?.ImageInfo;
                }

                return (this.CurrentImageSelectionView.SelectedChildren[0] as CustomImageFlowBoxChild)?.ImageInfo;
            }
        }
        /// <summary>
        /// The cast yields null when the visible stack child is not a FlowBox, and callers guard
        /// for that.
        /// </summary>
        public FlowBox CurrentImageSelectionView => this.stack.VisibleChild as FlowBox;
        public byte[] InitialImageBytes { get; set; }
        public string InitialImageID { get; set; }
        public string InitialImageMD5 { get; set; }
        public string InitialImageName { get; set; }
        public bool IsRepository { get => !this.IsConnection; set => this.IsConnection = !value; }
        /// <summary>
        /// True only when the colored strip is shown, the Icons page is visible and a variant in
        /// the strip is selected.
        /// </summary>
        private bool ColoredIconSelected => this.flowColoredIcons.Visible && this.CurrentImageSelectionView == this.flowIcons && this.flowColoredIcons.SelectedChildren.Length > 0;
        #endregion

        #region Methods
        /// <summary>
        /// The tile is rasterized at 32 pixels for connections and 64 for repositories. The new
        /// tile is appended to the given page and selected.
        /// </summary>
        private void AddCustomRepositoryImage(string fileName, FlowBox flowBox)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            var imageSize = 32;
            if(IsRepository)
            {
                imageSize = 64;
            }
            // Any read or decode failure shows the unsupported-format message and logs the
            // exception. Nothing is added in that case.
            try
            {
                var customImageinfo = new CustomImageInfo();
                Image imageTemp;
                byte[] imageByte;
                // The case-insensitive invariant-culture check means ".SVG" and ".Svg" also take
                // the SVG branch.
                if (fileName.EndsWith(".svg", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    var svgString = File.ReadAllText(fileName);
                    imageTemp = ImageManager.ConvertSvgToImage(svgString, imageSize);
                    // For SVG the raw UTF-8 text serves as both MD5 input and OriginalByteArray,
                    // so the exact file content is kept. Other formats are re-encoded by
                    // GetImageBytes, and no original bytes are stored for them.
                    imageByte = Encoding.UTF8.GetBytes(svgString);
                    customImageinfo.OriginalByteArray = imageByte;
                }
                else
                {
                    imageTemp = ImageManager.GetImage(fileName, imageSize);
                    imageByte = GetImageBytes(imageTemp);
                }
                customImageinfo.MD5 = UnsafeEncryptionManager.CalculateMD5(imageByte);

                customImageinfo.Image = imageTemp;
                customImageinfo.Text = Path.GetFileName(fileName);
                var flowBoxchild = AddImageInFlowBox(customImageinfo, flowBox);
                flowBox.SelectChild(flowBoxchild);
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.ImageFormatIsNotSupported, false);
                LogManager.LogDebug(ex, false, true);
            }
        }

        /// <summary>
        /// Wraps the info in a tile and appends it. Unlike the AddImage overloads, it does not
        /// select the tile.
        /// </summary>
        private CustomImageFlowBoxChild AddImageInFlowBox(CustomImageInfo imageInfo, FlowBox flowBox)
        {
            var customFlowBoxChild = new CustomImageFlowBoxChild(imageInfo);
            flowBox.Add(customFlowBoxChild);
            return customFlowBoxChild;
        }

        /// <summary>
        /// The MD5 comes from the PNG re-encoding of the image, not from any source file. The new
        /// tile is selected.
        /// </summary>
        private CustomImageInfo AddImage(Image image, string label, FlowBox listView)
        {
            var imageBytes = GetImageBytes(image);
            var imageInfo = new CustomImageInfo() { MD5 = UnsafeEncryptionManager.CalculateMD5(imageBytes), Image = image, ImageName = string.Empty, Text = label };

            var customFlowBoxChild = AddImageInFlowBox(imageInfo, listView);
            listView.SelectChild(customFlowBoxChild);
            return imageInfo;
        }

        /// <summary>
        /// Keeps the given bytes as OriginalByteArray and hashes those same bytes. This lets
        /// SelectItem find the tile by comparing against InitialImageMD5.
        /// </summary>
        private CustomImageInfo AddImage(byte[] imageBytes, FlowBox listView)
        {
            var image = GetImage(imageBytes);
            var imageInfo = new CustomImageInfo() { MD5 = UnsafeEncryptionManager.CalculateMD5(imageBytes), Image = image, ImageName = string.Empty, Text = "[Custom]", OriginalByteArray = imageBytes };

            var customFlowBoxChild = AddImageInFlowBox(imageInfo, listView);
            listView.SelectChild(customFlowBoxChild);
            return imageInfo;
        }

        /// <summary>
        /// Reuses the MD5 stored on the connection and carries its ID. SelectItem matches that ID
        /// against InitialImageID to reselect a shared image.
        /// </summary>
        private CustomImageInfo AddImage(Connection connection, FlowBox listView)
        {
            var image = GetImage(connection.CustomImage.Image);
            var imageInfo = new CustomImageInfo() { MD5 = connection.CustomImage.ImageMD5, Image = image, ImageName = string.Empty, Text = connection.Name, ID = connection.ID, OriginalByteArray = connection.CustomImage.Image };

            var customFlowBoxChild = AddImageInFlowBox(imageInfo, listView);
            listView.SelectChild(customFlowBoxChild);
            return imageInfo;
        }
        /// <summary>
        /// Every folder node carries the System tag, so choosing any folder keeps the System page
        /// visible. The node's display name, in column 1, is what LoadGlobalImages
        /// matches on.
        /// </summary>
        private TreeIter AddNode(TreeIter parent, string group)
        {
            return this.storeSideBar.AppendValues(parent, ImageResources.GroupRootSmall.ToPixbuf(), group, new StringTag(UIResources.lblSystem), true);
        }

        /// <summary>
        /// Names are looked up among the children of the parent only.
        /// </summary>
        private TreeIter FindOrAddNode(TreeIter parent, string nodeName)
        {
            // Walks the siblings in order and returns the first one whose column 1 equals the name
            // exactly, case-sensitively. For example, if Icons already exists under System,
            // "Icons" returns that row and a new "Flags" is appended under it.
            if (this.storeSideBar.IterChildren(out var child, parent))
            {
                do
                {
                    if (this.storeSideBar.GetValue(child, 1) as string == nodeName)
                    {
                        return child;
                    }
                }
                while (this.storeSideBar.IterNext(ref child));
            }

            return this.AddNode(parent, nodeName);
        }

        /// <summary>
        /// SVG bytes are rendered at a DPI-scaled 32 pixels. Raster bytes are decoded and squeezed
        /// to exactly 32x32 with bilinear scaling, whatever the aspect ratio. Null input or
        /// undecodable bytes give null, and decode failures are logged.
        /// </summary>
        private static Image GetImage(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            if (ImageManager.IsSvgBytes(bytes))
            {
                return ImageManager.ConvertSvgToImage(bytes, DpiManager.ScaleSize(32));
            }
            else
            {
                try
                {
                    var image = new Gdk.Pixbuf(bytes).ScaleSimple(32, 32, Gdk.InterpType.Bilinear);
                    return image;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// Encodes as PNG and falls back to BMP only if the PNG save throws. A null image gives
        /// null.
        /// </summary>
        private static byte[] GetImageBytes(Image bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            try
            {
                return bitmap.ToPixbuf().SaveToBuffer("png");
            }
            catch
            {
                return bitmap.ToPixbuf().SaveToBuffer("bmp");
            }
        }

        /// <summary>
        /// Each data entry type gets a tile named "SYS_" plus its type ID. No tile is selected
        /// here.
        /// </summary>
        private void LoadDataEntries()
        {
            foreach (DataEntryConnectionTypeDescriptor item in DataEntryConnectionTypeManager.Descriptors)
            {
                var deImageInfo = new CustomImageInfo() { Image = item.GetLargeImage(null), ImageName = "SYS_" + item.TypeID, Text = item.Name };
                this.AddImageInFlowBox(deImageInfo, this.flowDataEntries);
            }
        }

        /// <summary>
        /// The first tile is the plain default image, flagged IsDefault and with an empty
        /// ImageName. For each color definition a variant follows, with ImageName in brackets: a
        /// definition named Blue gives ImageName "[Blue]" and text made of the Default label, "-"
        /// and "Blue". This runs inside the constructor, where IsConnection still holds its initial
        /// true, so only an empty svgName skips the variants.
        /// </summary>
        private void LoadDefault()
        {
            var defaultImageInfo = this.AddImage(this.defaultImage, UIResources.lblDefault, this.flowDefault);
            defaultImageInfo.IsDefault = true;

            if (string.IsNullOrEmpty(this.svgName) || !this.IsConnection)
            {
                return;
            }

            foreach (CustomImageColorDefinition definition in Daldevel.RemoteDesktopManager.Managers.CustomImageManager.Definitions)
            {
                var imageInfo = this.AddImage(Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgLargeImage(this.svgName, definition.Color, ImageEffect.None, null), UIResources.lblDefault + "-" + definition.Name, this.flowDefault);
                imageInfo.ImageName = $"[{definition.Name}]";
            }
        }

        /// <summary>
        /// When no favicon comes back the page stays empty, and the constructor then marks the
        /// favicon row hidden.
        /// </summary>
        private void LoadFavicon()
        {
            Image imageFavicon = Daldevel.RemoteDesktopManager.Managers.ImageManager.GetFavicon(this.favIconUrl, null, 2000);
            if (imageFavicon == null)
            {
                return;
            }

            this.AddImage(imageFavicon, UIResources.lblFavicon, this.flowFavicon);
        }

        /// <summary>
        /// Rebuilds the folder rows under the System row from the groups of the shared images. The
        /// selection handler is detached while nodes are added. The finally block expands the tree,
        /// hides the whole sidebar tree view when no image has a group, restores the earlier
        /// selection and reattaches the handler, even if loading throws.
        /// </summary>
        private void LoadCustomImageFolders()
        {
            var hasImage = false;
            TreeIter found = TreeIter.Zero;
            try
            {
                //look at current selection
                this.tvSideBar.Selection.GetSelected(out found);
                this.tvSideBar.Selection.Changed -= OnTvSideBarSelectionChanged;
                foreach (Connection item in Daldevel.RemoteDesktopManager.Managers.CustomImageManager.Images)
                {
                    // Images without a group get no folder. They are still shown when the System
                    // row itself is chosen.
                    if (String.IsNullOrEmpty(item.Group))
                    {
                        continue;
                    }
                    var group = item.Group;
                    if (string.IsNullOrEmpty(group))
                    {
                        continue;
                    }
                    hasImage = true;

                    //load data source root group node
                    TreeIter parent = this.systemIter;
                    // Each segment of the group is a folder under the previous one, so
                    // "Icons\Flags" is Flags under Icons.
                    foreach (var value in group.Split('\\'))
                    {
                        parent = this.FindOrAddNode(parent, value);
                    }
                }
            }
            finally
            {
                this.tvSideBar.ExpandAll();
                this.tvSideBar.Visible = hasImage;
                this.tvSideBar.Selection.SelectIter(found);
                this.tvSideBar.Selection.Changed += OnTvSideBarSelectionChanged;
            }
        }

        /// <summary>
        /// Clears the System page and refills it. A null or empty group, or the All label, shows
        /// every image. Otherwise only images whose last group segment equals the name are kept.
        /// For example, Group "Icons\Flags" appears under Flags but not under Icons. Exceptions are
        /// swallowed, so the page may be left partly filled.
        /// </summary>
        private void LoadGlobalImages(string group = null)
        {
            try
            {
                this.flowSystem.ClearWidgets(null);

                foreach (Connection item in Daldevel.RemoteDesktopManager.Managers.CustomImageManager.Images)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(group) && group != UIResources.lblAll)
                    {
                        // A null Group becomes empty, which splits to one empty segment, so
                        // ungrouped images never match a named folder.
                        var t = (item.Group ?? string.Empty).Split('\\');
                        if (t[t.Length - 1] != group)
                        {
                            continue;
                        }
                    }
                    this.AddImage(item, this.flowSystem);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Only sets whose name contains both the sample prefix and the default color name become
        /// tiles, one per icon. Their text drops the prefix, and sets whose image fails to load are
        /// skipped. The first tile is selected, and the colored strip is made visible.
        /// </summary>
        private void LoadIcons()
        {
            this.flowColoredIcons.Visible = true;
            foreach (CustomImageSet set in CustomImageManager.GetCustomLargesImages())
            {
                var customImageInfo = new CustomImageInfo();
                if (set.ImageName.Contains(CustomImageManager.DefaultSamplePrefix) && set.ImageName.Contains(CustomImageManager.DefaultColorName))
                {
                    customImageInfo.MD5 = set.ImageMD5;
                    if (String.IsNullOrEmpty(set.SvgImagePath))
                    {
                        customImageInfo.Image = set.LargeImage;
                    }
                    else
                    {
                        customImageInfo.Image = CustomImageManager.LoadCustomLargeImage(set.ImageName);
                    }

                    customImageInfo.ImageName = set.ImageName;
                    customImageInfo.Text = set.ImageName.Replace(CustomImageManager.DefaultSamplePrefix, String.Empty);

                    if (customImageInfo.Image != null)
                    {
                        this.flowIcons.Add(new CustomImageFlowBoxChild(customImageInfo));
                    }
                }
            }
            if (this.flowIcons.Children.Length > 0)
            {
                this.flowIcons.SelectChild(this.flowIcons.Children[0] as FlowBoxChild);
            }
        }

        /// <summary>
        /// Add-on, system, scripting and unsupported connection types are left out. Each remaining
        /// type gets a "SYS_" plus type ID tile.
        /// </summary>
        private void LoadSessions()
        {
            foreach (ConnectionTypeDescriptor item in ConnectionTypeManager.Descriptors)
            {
                if (item.IsAddOn || item.IsSystem || item.ConnectionCategory == ConnectionCategory.Scripting || !item.IsSupported)
                {
                    continue;
                }

                var csImageInfo = new CustomImageInfo() { Image = item.GetLargeImage(null), ImageName = "SYS_" + item.TypeID, Text = item.Name };
                this.flowSessions.Add(new CustomImageFlowBoxChild(csImageInfo));
            }
        }

        /// <summary>
        /// The page is cleared first, so the calls from OnShow and after OnManageImages do not
        /// duplicate the connection's image.
        /// </summary>
        private void LoadConnectionCustomImages()
        {
            this.flowCustom.ClearWidgets(null);

            if (this.loadedConnection == null || !this.loadedConnection.HasImage)
            {
                return;
            }

            this.AddImage(this.loadedConnection.Image, this.flowCustom);
        }

        /// <summary>
        /// Repository images are deduplicated by byte content: two repositories with identical
        /// image bytes give one tile. The page is not cleared here.
        /// </summary>
        private void LoadRepositoryCustomImages()
        {
            List<byte[]> list = new List<byte[]>();
            foreach (RepositoryEntity repository in RepositoryManager.Repositories)
            {
                if (repository == null || !repository.HasCustomImage || repository.ImageBytes == null || list.Any(b => b != null && b.SequenceEqual(repository.ImageBytes)))
                {
                    continue;
                }

                list.Add(repository.ImageBytes);
                this.AddImage(repository.ImageBytes, this.flowCustom);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Activating a color variant confirms the dialog through the Ok button.
        /// </summary>
        private void OnColorSelected(object sender, ChildActivatedArgs args)
        {
            this.butOk.Click();
        }

        /// <summary>
        /// Rebuilds the colored strip for the selected base icon. The strip is cleared even when
        /// the selected child carries no info.
        /// </summary>
        private void OnIconImageChange(object sender, EventArgs args)
        {
            var flowBox = (FlowBox) sender;
            if (flowBox.SelectedChildren.Length == 0)
            {
                return;
            }

            CustomImageSet[] sets = CustomImageManager.GetCustomLargesImages();

            CustomImageInfo info = (flowBox.SelectedChildren[0] as CustomImageFlowBoxChild)?.ImageInfo;
            this.flowColoredIcons.ClearWidgets(null);
            if (info == null)
            {
                return;
            }

            // The base name is the tile text minus the default color name. A set belongs to the
            // icon when its name, minus the sample prefix and minus every color name, equals that
            // base name. For example, with prefix "S_", colors Red and Blue and default Blue, the
            // text "StarBlue" gives "Star", and set "S_StarRed" reduces to "Star" and matches.
            var item = info.Text.Replace(CustomImageManager.DefaultColorName, string.Empty);
            foreach (CustomImageSet set in sets)
            {
                var itemName = set.ImageName.Replace(CustomImageManager.DefaultSamplePrefix, string.Empty);
                foreach(var c in CustomImageManager.Definitions)
                {
                    itemName = itemName.Replace(c.Name, String.Empty);
                }

                if (itemName != item)
                {
                    continue;
                }

                // A set without an SVG path gives one tile from its stored image and MD5.
                if (string.IsNullOrEmpty(set.SvgImagePath))
                {
                    var customImageInfo = new CustomImageInfo() { MD5 = set.ImageMD5, Image = set.LargeImage, ImageName = set.ImageName, Text = set.ImageName.Replace(CustomImageManager.DefaultSamplePrefix, string.Empty) };
                    this.flowColoredIcons.Add(new CustomImageFlowBoxChild(customImageInfo));
                }
                else
                {
                    // An SVG set is expanded into one tile per color definition, named after the
                    // set name without the default color plus that color's name. Each image is
                    // loaded by that name, and its MD5 is computed from the name string, not from
                    // image bytes.
                    var newName = set.ImageName.Replace(CustomImageManager.DefaultColorName, string.Empty);
                    foreach (var color in CustomImageManager.Definitions)
                    {
                        var fName = newName + color.Name;
                        var customImageInfo = new CustomImageInfo() { MD5 = UnsafeEncryptionManager.CalculateMD5(fName), Image = CustomImageManager.LoadCustomLargeImage(fName), ImageName = fName, Text = fName.Replace(CustomImageManager.DefaultSamplePrefix, string.Empty) };
                        this.flowColoredIcons.Add(new CustomImageFlowBoxChild(customImageInfo));
                    }
                }
            }
        }

        /// <summary>
        /// Activating a tile on a main page also confirms through the Ok button.
        /// </summary>
        private void OnImageSelected(object sender, ChildActivatedArgs args)
        {
            this.butOk.Click();
        }
        /// <summary>
        /// Opens the file panel in the home folder for one image file. Only the first returned name
        /// is used, and an empty result does nothing. The file is added to the Custom page, which
        /// is then shown.
        /// </summary>
        private void OnLoadFromDisk(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, fileNames =>
            {
                if (fileNames == null || fileNames.IsEmpty() || String.IsNullOrEmpty(fileNames[0]))
                {
                    return;
                }
                this.AddCustomRepositoryImage(fileNames[0], this.flowCustom);
                this.stack.VisibleChild = this.flowCustom;
            }, "~");
        }

        /// <summary>
        /// Uses the same guards that make the Manage button visible, so an unexpected call does
        /// nothing. After the management window closes, the Custom page, the folder rows and the
        /// System page are refreshed.
        /// </summary>
        private void OnManageImages(object sender, EventArgs args)
        {
            if (this.CurrentImageSelectionView != this.flowSystem || this.IsRepository || !Daldevel.RemoteDesktopManager.Managers.CustomImageManager.IsImageManagementAvailable)
            {
                return;
            }
            var img = new EntryImageManagementWindow();
            img.Run();
            img.Dispose();
            // The custom page, the folder tree and the shared images are reloaded after the
            // management window closes.
            this.LoadConnectionCustomImages();
            // The System row is selected before its children are removed, so the selection does
            // not rest on a row that is about to disappear.
            this.tvSideBar.Selection.SelectIter(this.treemodelfilterSideBar.ConvertChildIterToIter(this.systemIter));
            // Each pass removes the current first child until none is left, which clears the whole
            // folder subtree.
            while (this.storeSideBar.IterChildren(out var child, this.systemIter))
            {
                this.storeSideBar.Remove(ref child);
            }
            this.LoadCustomImageFolders();
            // LoadCustomImageFolders restores the selection with the handler detached, so the
            // handler is called here to reload the System page for the selected row.
            this.OnTvSideBarSelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads the pages that depend on settings the caller makes after construction. Shared
        /// images are loaded unfiltered, custom images come from the connection or the
        /// repositories, and then the earlier choice is reselected before the control states are
        /// refreshed.
        /// </summary>
        private void OnShow(object sender, EventArgs args)
        {
            if (Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine.DataSource.IsGlobalVaultSupported && this.IsConnection)
            {
                this.LoadGlobalImages();
            }

            if (ImageManager.AllowCustomImage)
            {
                if (this.IsConnection)
                {
                    this.LoadConnectionCustomImages();
                }
                else
                {
                    this.LoadRepositoryCustomImages();
                }
            }
            this.SelectItem(this.InitialImageName);
            this.SetControlStates();
        }
        /// <summary>
        /// Unchecking hides the Sessions and Data Entries pages, so when one of them is showing,
        /// the view falls back to the Default page first.
        /// </summary>
        private void OnShowDeprecatedImagesToggle(object sender, EventArgs args)
        {
            if (!this.chkShowDeprecatedImages.Active)
            {
                if (this.CurrentImageSelectionView == this.flowSessions || this.CurrentImageSelectionView == this.flowDataEntries)
                {
                    this.stack.VisibleChild = this.flowDefault;
                }
            }

            this.SetControlStates();
        }

        /// <summary>
        /// The row's tag names the page to show. For System-tagged rows, the System row itself
        /// loads every shared image through an empty filter, and a folder row loads only images
        /// whose last group segment equals the folder name.
        /// </summary>
        private void OnTvSideBarSelectionChanged(object sender, EventArgs args)
        {
            var st = this.tvSideBar.GetSelectedValue<StringTag>(TREESSIDEBAR_COLUMN_TAG);
            if (st == null)
            {
                return;
            }
            this.stack.SetVisibleChildFull(st.Value, StackTransitionType.None);

            //System images
            if (st.Value == UIResources.lblSystem)
            {
                var selectedtvSideBar = this.tvSideBar.GetSelectedValue<string>(TREESSIDEBAR_COLUMN_NAME);
                if (selectedtvSideBar != null)
                {
                    this.LoadGlobalImages(selectedtvSideBar == UIResources.lblSystem ? string.Empty : selectedtvSideBar);
                }
            }

            this.SetControlStates();
        }

        /// <summary>
        /// Column indexes into storeSideBar, matching the value order of every AppendValues call.
        /// </summary>
        private const int TREESSIDEBAR_COLUMN_NAME = 1;
        private const int TREESSIDEBAR_COLUMN_TAG = 2;
        private const int TREESSIDEBAR_COLUMN_VISIBILITY = 3;

        /// <summary>
        /// Sessions and Data Entries rows and pages show only for connections with the deprecated
        /// box checked. Custom shows only when custom images are allowed, and System only for
        /// connections whose data source supports the global vault. Refilter applies the new column
        /// 3 flags to the view.
        /// </summary>
        private void SetControlStates()
        {
            this.butLoadFromDisk.Visible = (this.CurrentImageSelectionView == this.flowCustom && ImageManager.AllowCustomImage);
            this.butManageImages.Visible = (this.CurrentImageSelectionView == this.flowSystem && !this.IsRepository && Daldevel.RemoteDesktopManager.Managers.CustomImageManager.IsImageManagementAvailable);
            this.chkShowDeprecatedImages.Visible = !this.IsRepository;
            this.scrollColoredIcons.Visible = this.CurrentImageSelectionView == this.flowIcons;
            var allowDepreciatedImages = !this.IsRepository && this.chkShowDeprecatedImages.Active;
            this.storeSideBar.SetValue(this.sessionsIter, TREESSIDEBAR_COLUMN_VISIBILITY, allowDepreciatedImages);
            this.storeSideBar.SetValue(this.dataEntryIter, TREESSIDEBAR_COLUMN_VISIBILITY, allowDepreciatedImages);
            this.flowSessions.Visible = this.flowDataEntries.Visible = allowDepreciatedImages;

            this.storeSideBar.SetValue(this.customIter, TREESSIDEBAR_COLUMN_VISIBILITY, ImageManager.AllowCustomImage);
            this.flowCustom.Visible = ImageManager.AllowCustomImage;

            var allowGlobalVault = !this.IsRepository && Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine.DataSource.IsGlobalVaultSupported;
            this.storeSideBar.SetValue(this.systemIter, TREESSIDEBAR_COLUMN_VISIBILITY, allowGlobalVault);
            this.flowSystem.Visible = allowGlobalVault;

            this.treemodelfilterSideBar.Refilter();
        }

        /// <summary>
        /// To select an item back after loading a connection
        /// </summary>
        private void SelectItem(string imageName)
        {
            try
            {
                // When image ID is available, it is prioritary
                if (!String.IsNullOrEmpty(this.InitialImageID))
                {
                    var flow = this.flowSystem;
                    this.stack.VisibleChild = flow;
                    foreach (CustomImageFlowBoxChild children in flow.Children)
                    {
                        if (children.ImageInfo.ID?.ToString() != this.InitialImageID)
                        {
                            continue;
                        }

                        flow.SelectChild(children);

                        return;
                    }
                }

                if (!string.IsNullOrEmpty(this.InitialImageMD5))
                {
                    var flow = this.flowCustom;
                    this.stack.VisibleChild = flow;
                    foreach (CustomImageFlowBoxChild children in flow.Children)
                    {
                        if (children.ImageInfo.MD5 != this.InitialImageMD5)
                        {
                            continue;
                        }
                        flow.SelectChild(children);

                        return;
                    }
                }
                if (!string.IsNullOrEmpty(imageName))
                {
                    if (Daldevel.RemoteDesktopManager.Managers.ImageManager.IsDefaultColoredImage(imageName))
                    {
                        var flow = this.flowDefault;
                        this.stack.VisibleChild = flow;

                        foreach (CustomImageFlowBoxChild children in flow.Children)
                        {
                            if (children.ImageInfo.ImageName != imageName)
                            {
                                continue;
                            }
                            flow.SelectChild(children);

                            return;
                        }
                    }
                    else
                    {
                        this.stack.VisibleChild = this.flowIcons;
                        //select the item
                        var name = Daldevel.RemoteDesktopManager.Managers.CustomImageManager.ExtractName(imageName);
                        var lookfor = name + CustomImageManager.DefaultColorName;

                        foreach (CustomImageFlowBoxChild children in this.flowIcons.Children)
                        {
                            if (children.ImageInfo.ImageName != lookfor)
                            {
                                continue;
                            }
                            this.flowIcons.SelectChild(children);
                            // Break rather than return, because the exact color variant still has
                            // to be found in the colored strip.
                            break;
                        }

                        FlowBox flow = this.flowColoredIcons;
                        foreach (CustomImageFlowBoxChild children in flow.Children)
                        {
                            if (children.ImageInfo.ImageName != imageName)
                            {
                                continue;
                            }
                            flow.SelectChild(children);

                            return;
                        }
                    }
                }
                else
                {

                    // With no name, connections fall back to the first Default tile. Repositories
                    // keep whatever page is showing.
                    if (this.IsConnection)
                    {
                        this.stack.VisibleChild = this.flowDefault;
                        if (this.flowDefault.Children.Length > 0)
                        {
                            this.flowDefault.SelectChild(this.flowDefault.Children[0] as FlowBoxChild);
                        }
                    }
                }
            }
            finally
            {
                // Selects the first sidebar row whose tag names the visible page. Rows are visited
                // parent first, so for the System page its own row is chosen before any folder
                // row.
                this.treemodelfilterSideBar.Foreach((model, path, iter) =>
                {
                    if ((model.GetValue(iter, TREESSIDEBAR_COLUMN_TAG) as StringTag)?.Value != this.stack.VisibleChildName)
                    {
                        return false;
                    }
                    this.tvSideBar.Selection.SelectIter(iter);
                    return true;
                });
            }
        }

        #endregion
    }
}
