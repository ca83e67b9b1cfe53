/*
 * Shows a modal dialog for picking an image for a connection or, when IsRepository is set, for a
 * repository. The image sources are defaults with color variants, built-in icons with color
 * variants, custom images, a favicon, session and information type images, and global images
 * grouped into folders. Each sidebar row carries a StringTag naming a stack page, and each page is
 * a FlowBox of CustomImageFlowBoxChild items. The constructor fills the fixed categories. OnShow
 * adds global and custom images, then preselects from InitialImageID, InitialImageMD5 or
 * InitialImageName, so those values and the mode must be set before it runs. SetControlStates
 * recomputes which pages and rows are visible, and CurrentImageInfo reads the result from the
 * visible page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Client.Services;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Controls;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GtkExtensions = Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.Drawing;
using Client.Helpers;
using WidgetUtils = Client.Utils.WidgetUtils;
using Image = Daldevel.Drawing.Image;

namespace Client.Windows.ImageManagement
{
    public class SelectCustomImageWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indices in storeSideBar rows, matching the AppendValues order. Column 0 is the
        /// pixbuf, 1 the display name, 2 a StringTag whose value is a stack page name, and 3 a bool
        /// the filter uses as its visible column.
        /// </summary>
        private const int TREESSIDEBAR_COLUMN_NAME = 1;
        private const int TREESSIDEBAR_COLUMN_TAG = 2;
        private const int TREESSIDEBAR_COLUMN_VISIBILITY = 3;

        // interface builder
        #pragma warning disable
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
        #pragma warning restore

        /// <summary>
        /// Source of the flowCustom entry in connection mode; it may be null, which
        /// LoadConnectionCustomImages tolerates through the null-conditional check.
        /// </summary>
        private readonly Connection loadedConnection;
        private readonly Image defaultImage;
        private readonly string favIconUrl;
        private readonly string svgName;
        /// <summary>
        /// These iterators point into storeSideBar, the child model, not the filter, so they must
        /// be converted before being selected in tvSideBar (see OnManageImages).
        /// </summary>
        private readonly TreeIter defaultIter;
        private readonly TreeIter imagesIter;
        private readonly TreeIter customIter;
        private readonly TreeIter faviconIter;
        private readonly TreeIter sessionsIter;
        private readonly TreeIter dataEntryIter;
        private readonly TreeIter systemIter;

        /// <summary>
        /// Creates a fresh builder for each dialog and delegates to the private constructor, which
        /// loads all widgets from it.
        /// </summary>
        public SelectCustomImageWindow(ConnectionEngine engine, Connection connection, Image defaultImage, string svgName, string favIconUrl)
            : this(engine, connection, defaultImage, svgName, favIconUrl, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Drives the mode. Connection mode uses 32-pixel disk images, default color variants,
        /// session and information pages and global images; repository mode (IsRepository, its
        /// negation) uses 64-pixel images and repository custom images instead.
        /// </summary>
        public bool IsConnection { get; set; } = true;

        private SelectCustomImageWindow(ConnectionEngine engine, Connection connection, Image defaultImage, string svgName, string favIconUrl, Builder builder)
            : base(engine, builder.GetRawOwnedObject("SelectCustomImageWindow"))
        {
            // Autoconnect fills the [Builder.Object] fields, so it must run before anything below
            // touches a widget.
            builder.Autoconnect(this);

            WidgetUtils.Translate(this);

            this.loadedConnection = connection;
            this.favIconUrl = favIconUrl;
            this.defaultImage = defaultImage;
            this.svgName = svgName;

            // Each page is registered under the same label that its sidebar row stores in its
            // StringTag. OnTvSideBarSelectionChanged switches pages by that value, and the bfs
            // walk in SelectItem maps the visible page back to its row.
            stack.AddNamed(flowDefault, UIResources.lblDefault);
            stack.AddNamed(flowIcons, UIResources.lblImages);
            stack.AddNamed(flowCustom, UIResources.lblCustom);
            stack.AddNamed(flowFavicon, UIResources.lblFavicon);
            stack.AddNamed(flowSessions, UIResources.lblSessions);
            stack.AddNamed(flowDataEntries, UIResources.lblInformation);
            stack.AddNamed(flowSystem, UIResources.lblSystem);

            // The append order fixes the tree paths: the Default row is path "0", which the
            // constructor selects at the end. Every top-level row starts visible except Favicon,
            // whose visibility depends on what was loaded.
            defaultIter = storeSideBar.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), UIResources.lblDefault, new StringTag(UIResources.lblDefault), true);
            imagesIter = storeSideBar.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), UIResources.lblImages, new StringTag(UIResources.lblImages), true);
            customIter = storeSideBar.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), UIResources.lblCustom, new StringTag(UIResources.lblCustom), true);

            // The favicon row exists only when a URL was given. LoadFavicon runs first so the row
            // can be hidden when no favicon was fetched, i.e. when flowFavicon stayed empty.
            // Otherwise faviconIter stays at its default value.
            if (!string.IsNullOrEmpty(this.favIconUrl))
            {
                LoadFavicon();
                faviconIter = storeSideBar.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), UIResources.lblFavicon, new StringTag(UIResources.lblFavicon), flowFavicon.Children.Length != 0);
            }

            sessionsIter = storeSideBar.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), UIResources.lblSessions, new StringTag(UIResources.lblSessions), true);
            dataEntryIter = storeSideBar.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), UIResources.lblInformation, new StringTag(UIResources.lblInformation), true);
            systemIter = storeSideBar.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), UIResources.lblSystem, new StringTag(UIResources.lblSystem), true);

            // These categories are filled once here. Global and custom images depend on
            // IsConnection, which callers set after construction, so they are loaded in OnShow.
            LoadDefault();
            LoadIcons();
            LoadSessions();
            LoadDataEntries();

            // Must follow the append of systemIter, because the folder rows are built as its
            // children.
            LoadCustomImageFolders();

            butLoadFromDisk.Label = UIResources.butLoadFromDisk + "...";

            // From here on, a row shows only while its column 3 is true. SetControlStates writes
            // that column and calls Refilter.
            treemodelfilterSideBar.VisibleColumn = TREESSIDEBAR_COLUMN_VISIBILITY;

            SetControlStates();
            // Path "0" in the filter model is the Default row, which SetControlStates never hides.
            tvSideBar.Selection.SelectPath(new TreePath("0"));
            stack.SetVisibleChildFull(UIResources.lblDefault, StackTransitionType.None);
        }
        
        /// <summary>
        /// Returns null when the visible page is not a FlowBox or has nothing selected. Otherwise
        /// it returns the info of the selected child, with the icon page's color variant taking
        /// precedence over the base icon.
        /// </summary>
        public CustomImageInfo CurrentImageInfo
        {
            get
            {
                var imageFlowBox = CurrentImageSelectionView;
                
                if (imageFlowBox == null || imageFlowBox.SelectedChildren.IsEmpty())
                {
                    return null;
                }

                // On the icons page, the base icon selected in flowIcons only chooses which
                // variants fill flowColoredIcons. The chosen color variant is what is returned.
                if (ColoredIconSelected && CurrentImageSelectionView == flowIcons)
                {
                    if (flowColoredIcons.Children.Length == 0)
                    {
                        return null;
                    }
                    
                    // the user select an icon but did not select a color. Return the first color.
                    if (flowColoredIcons.SelectedChildren.Length == 0)
                    {
                        return (flowColoredIcons.Children[0] as CustomImageFlowBoxChild)?.ImageInfo;
                    }
                    return (flowColoredIcons.SelectedChildren[0] as CustomImageFlowBoxChild)?.ImageInfo;
                }

                // Only the first selected child counts; a child that is not a
                // CustomImageFlowBoxChild yields null.
                return (CurrentImageSelectionView.SelectedChildren[0] as CustomImageFlowBoxChild)?.ImageInfo;
            }
        }

        /// <summary>
        /// Null when the stack's visible child is not a FlowBox, for example before any page is
        /// shown.
        /// </summary>
        public Gtk.FlowBox CurrentImageSelectionView => stack.VisibleChild as Gtk.FlowBox;

        public byte[] InitialImageBytes { get; set; }

        /// <summary>
        /// Matched in SelectItem against each flowSystem item's ID converted to a string; it takes
        /// precedence over the MD5 and the name.
        /// </summary>
        public string InitialImageID { get; set; }

        /// <summary>
        /// Matched in SelectItem against the MD5 of flowCustom items when no ID match selected
        /// anything.
        /// </summary>
        public string InitialImageMD5 { get; set; }

        /// <summary>
        /// Passed to SelectItem by OnShow; it is used only when neither the ID nor the MD5 selected
        /// an item.
        /// </summary>
        public string InitialImageName { get; set; }

        public bool IsRepository
        {
            get => !IsConnection;
            set => IsConnection = !value;
        }
        
        /// <summary>
        /// True only when the icons page is visible, the color variant list is visible, and a
        /// variant in it is selected.
        /// </summary>
        private bool ColoredIconSelected => flowColoredIcons.Visible && CurrentImageSelectionView == flowIcons && flowColoredIcons.SelectedChildren.Length != 0;

        /// <summary>
        /// Loads an image file from disk, appends it to flowBox and selects it. Any exception while
        /// reading or converting shows the unsupported-format message, logs, and adds nothing.
        /// </summary>
        private void AddCustomRepositoryImage(string fileName, Gtk.FlowBox flowBox)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var desiredSize = 32;
            if (IsRepository)
            {
                // Repository images are loaded at twice the connection size.
                desiredSize = 64;
            }

            try
            {
                var imageItem = new CustomImageInfo();

                Image image;
                byte[] byteArray;
                // The extension check ignores case, so "LOGO.SVG" takes the SVG path. For SVG the
                // MD5 covers the original text as UTF-8 and OriginalByteArray keeps it; other
                // formats are hashed over their re-encoded PNG (or BMP) bytes and keep no original
                // bytes.
                if (fileName.EndsWith(".svg", true, CultureInfo.InvariantCulture))
                {
                    var svg = File.ReadAllText(fileName);
                    image = ImageManager.ConvertSvgToImage(svg, desiredSize);
                    // store svg as utf-8 string
                    byteArray = System.Text.Encoding.UTF8.GetBytes(svg);
                    imageItem.OriginalByteArray = byteArray;
                }
                else
                {
                    image = ImageManager.GetImage(Engine, fileName, desiredSize);
                    byteArray = GetImageBytes(image);
                }
                
                imageItem.MD5 = UnsafeEncryptionManager.CalculateMD5(byteArray);
                imageItem.Image = image;
                // Only the file name is shown: "/home/user/logo.png" becomes "logo.png".
                imageItem.Text = System.IO.Path.GetFileName(fileName);

                var flowBoxChild = AddImageInFlowBox(imageItem, flowBox);
                flowBox.SelectChild(flowBoxChild);
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ImageFormatIsNotSupported);
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Wraps the info in a child widget and appends it at the end of the box. The child is
        /// returned so callers can select it.
        /// </summary>
        private CustomImageFlowBoxChild AddImageInFlowBox(CustomImageInfo imageInfo, Gtk.FlowBox flowBox)
        {
            var item = new CustomImageFlowBoxChild(imageInfo);
            flowBox.Add(item);
            return item;
        }

        /// <summary>
        /// Because the hash is computed over GetImageBytes output, the MD5 reflects the re-encoded
        /// picture, not any source file. Each call selects the new child, so the last image added
        /// to a box ends up selected. The info is returned so callers can mark it, for example
        /// IsDefault or a color ImageName.
        /// </summary>
        private CustomImageInfo AddImage(Image image, string label, Gtk.FlowBox listView)
        {
            var imageBytes = GetImageBytes(image);
            var imageItem = new CustomImageInfo
            {
                MD5 = UnsafeEncryptionManager.CalculateMD5(imageBytes),
                Image = image,
                ImageName = string.Empty,
                Text = label
            };
            var flowBoxChild = AddImageInFlowBox(imageItem, listView);
            listView.SelectChild(flowBoxChild);
            return imageItem;
        }

        /// <summary>
        /// Hashes the given bytes as they are, keeps them as OriginalByteArray, and shows a
        /// 32-pixel rendering. If GetImage returns null, the item is still added, with no image.
        /// </summary>
        private CustomImageInfo AddImage(byte[] imageBytes, Gtk.FlowBox listView)
        {
            var image = GetImage(imageBytes);
            var imageItem = new CustomImageInfo
            {
                MD5 = UnsafeEncryptionManager.CalculateMD5(imageBytes),
                Image = image,
                ImageName = string.Empty,
                Text = "[Custom]",
                OriginalByteArray = imageBytes
            };
            var flowBoxChild = AddImageInFlowBox(imageItem, listView);
            listView.SelectChild(flowBoxChild);
            return imageItem;
        }

        /// <summary>
        /// Takes the stored MD5 instead of recomputing it. It also copies the connection ID, which
        /// is what SelectItem matches InitialImageID against among flowSystem items.
        /// </summary>
        private CustomImageInfo AddImage(Connection connection, Gtk.FlowBox listView)
        {
            var image = GetImage(connection.CustomImage.Image);
            var imageItem = new CustomImageInfo
            {
                MD5 = connection.CustomImage.ImageMD5,
                Image = image,
                ImageName = string.Empty,
                Text = connection.Name,
                ID = connection.ID,
                OriginalByteArray = connection.CustomImage.Image
            };
            var flowBoxChild = AddImageInFlowBox(imageItem, listView);
            listView.SelectChild(flowBoxChild);
            return imageItem;
        }
        
        /// <summary>
        /// Folder rows reuse the System tag, so selecting any folder shows the System page.
        /// OnTvSideBarSelectionChanged then filters that page by the folder name held in column 1.
        /// </summary>
        private TreeIter AddNode(TreeIter parent, string group)
        {
            return storeSideBar.AppendValues(parent, ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.GrayColor).ToPixbuf(), group, new StringTag(UIResources.lblSystem), true);
        }
        
        /// <summary>
        /// Scans only the direct children of parent, comparing the name column, and appends a new
        /// row when none matches. For example, the groups "A\B" and "A\C" share one "A" row with
        /// the children B and C.
        /// </summary>
        private TreeIter FindOrAddNode(TreeIter parent, string nodeName)
        {
            if (storeSideBar.IterChildren(out var child, parent))
            {
                do
                {
                    if (storeSideBar.GetValue(child, TREESSIDEBAR_COLUMN_NAME) as string == nodeName)
                    {
                        return child;
                    }
                }
                while (storeSideBar.IterNext(ref child));
            }

            return AddNode(parent, nodeName);
        }

        /// <summary>
        /// Returns null for null input and for raster data that fails to decode; the decode failure
        /// is logged.
        /// </summary>
        private static Image GetImage(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            
            // request for a large image. If the svg actually return a small, we'll stretch it
            if (ImageManager.IsSvgBytes(bytes))
            {
                return ImageManager.ConvertSvgToImage(bytes, DpiManager.ScaleSize(32));
            }

            try
            {
                return new Gdk.Pixbuf(bytes).ScaleSimple(32, 32, InterpType.Bilinear);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
                return null;
            }
        }

        /// <summary>
        /// Encodes as PNG and falls back to BMP if the PNG save throws; null in gives null out.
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
        /// Information type images carry an ImageName of "SYS_" plus the type ID and no MD5. They
        /// are not selected when added.
        /// </summary>
        private void LoadDataEntries()
        {
            foreach (var dataEntryConnectionTypeDescriptor in DataEntryConnectionTypeManager.Descriptors)
            {
                var item = new CustomImageInfo
                {
                    Image = dataEntryConnectionTypeDescriptor.GetLargeImage(),
                    ImageName = "SYS_" + dataEntryConnectionTypeDescriptor.TypeID,
                    Text = dataEntryConnectionTypeDescriptor.Name
                };

                AddImageInFlowBox(item, flowDataEntries);
            }
        }

        /// <summary>
        /// The plain default image goes first and is flagged IsDefault. Color variants follow only
        /// for connections that have an svgName.
        /// </summary>
        private void LoadDefault()
        {
            AddImage(defaultImage, UIResources.lblDefault, flowDefault).IsDefault = true;

            if (string.IsNullOrEmpty(svgName) || !IsConnection)
            {
                return;
            }
            
            // Add to Default list all svg color variants
            foreach (var colorDefinition in CustomImageManager.Definitions)
            {
                // Each variant gets the ImageName "[" + color + "]", so a color named "Blue"
                // yields "[Blue]", with the text lblDefault + "-Blue". SelectItem matches these
                // names when IsDefaultColoredImage accepts the initial name. Since AddImage
                // selects each new child, the last variant ends up selected.
                var image = ImageResources.GetSvgLargeImage(svgName, colorDefinition.Color);
                var imageWindow = AddImage(
                    image,
                     UIResources.lblDefault + "-" + colorDefinition.Name,
                    flowDefault);
                imageWindow.ImageName = "[" + colorDefinition.Name + "]";
            }

        }

        private void LoadFavicon()
        {
            // When no favicon is returned, flowFavicon stays empty and the constructor appends the
            // favicon row as hidden.
            var image = ImageManager.GetFavicon(favIconUrl, null);
            if (image == null)
            {
                return;
            }
            
            AddImage(image, UIResources.lblFavicon, flowFavicon);
        }

        /// <summary>
        /// Builds folder rows under the System row from each global image's backslash-separated
        /// Group. The selection handler is detached while rows are appended and reattached in
        /// finally even if loading throws, so repeated calls keep one subscription. The previous
        /// selection is restored afterwards. If no image has a group, the whole sidebar tree is
        /// hidden.
        /// </summary>
        private void LoadCustomImageFolders()
        {
            var treeDisplayed = false;
            var currentNode = TreeIter.Zero;

            try
            {
                tvSideBar.Selection.GetSelected(out currentNode);
                tvSideBar.Selection.Changed -= OnTvSideBarSelectionChanged;
            
                foreach (var customImage in Engine.GlobalCustomImages)
                {
                    if (string.IsNullOrEmpty(customImage.Group))
                    {
                        continue;
                    }

                    var fullPath = customImage.Group;
                    if (string.IsNullOrEmpty(fullPath))
                    {
                        continue;
                    }

                    // For example, a Group of "Clients\Web" yields System > Clients > Web, and a
                    // later "Clients\Db" reuses the Clients row.
                    treeDisplayed = true;
                    var rootNode = systemIter;
                    // Group is a backslash-separated path; each segment is a folder under the
                    // previous one.
                    foreach (var part in fullPath.Split('\\'))
                    {
                        rootNode = FindOrAddNode(rootNode, part);
                    }
                }
            }
            finally
            {
                tvSideBar.ExpandAll();
                tvSideBar.Visible = treeDisplayed;
                tvSideBar.Selection.SelectIter(currentNode);
                tvSideBar.Selection.Changed += OnTvSideBarSelectionChanged;
            }
        }
        
        /// <summary>
        /// Clears flowSystem and refills it from the global images. A null or empty group, or
        /// lblAll, keeps every image; otherwise only images whose last path segment equals group
        /// are kept. An exception stops loading and leaves the items already added.
        /// </summary>
        private void LoadGlobalImages(string group = null)
        {
            try
            {
                flowSystem.ClearWidgets();

                foreach (var globalImage in Engine.GlobalCustomImages)
                {
                    if (globalImage == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(group) && group != UIResources.lblAll)
                    {
                        // A null Group becomes a single empty segment. A filter of "Web" keeps
                        // "Clients\Web" but drops "Web\Old".
                        var groups = (globalImage.Group ?? string.Empty).Split('\\');
                        if (groups[groups.Length -1] != group)
                        {
                            continue;
                        }
                    }
                    AddImage(globalImage, flowSystem);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps only the image sets whose name contains both the sample prefix and the default
        /// color name, giving one representative per icon. OnIconImageChange lists the other colors
        /// of the selected icon in flowColoredIcons.
        /// </summary>
        private void LoadIcons()
        {
            // ColoredIconSelected requires this flag; the scroll container around the list is
            // shown or hidden separately by SetControlStates.
            flowColoredIcons.Visible = true;

            foreach (var imageSet in CustomImageManager.GetCustomLargesImages())
            {
                var imageItem = new CustomImageInfo();

                if (imageSet.ImageName.Contains(CustomImageManager.DefaultSamplePrefix) && imageSet.ImageName.Contains(CustomImageManager.DefaultColorName))
                {
                    imageItem.MD5 = imageSet.ImageMD5;

                    // Sets without an SVG path use their stored raster image; SVG sets are loaded
                    // again by name. Sets whose image comes back null are skipped.
                    if (string.IsNullOrEmpty(imageSet.SvgImagePath))
                    {
                        imageItem.Image = imageSet.LargeImage as Image;
                    }
                    else
                    {
                        imageItem.Image = CustomImageManager.LoadCustomLargeImage(imageSet.ImageName);
                    }

                    imageItem.ImageName = imageSet.ImageName;
                    imageItem.Text = imageSet.ImageName.Replace(CustomImageManager.DefaultSamplePrefix, string.Empty);

                    if (imageItem.Image != null)
                    {
                        flowIcons.Add(new CustomImageFlowBoxChild(imageItem));
                    }
                }
            }

            // The first icon is preselected so the icons page never opens with an empty selection.
            if (flowIcons.Children.Length != 0)
            {
                flowIcons.SelectChild((Gtk.FlowBoxChild)flowIcons.Children[0]);
            }
        }

        private void LoadSessions()
        {
            foreach (var item in ConnectionTypeManager.Descriptors)
            {
                // Lists only connection types that are supported and are not add-ons, system types
                // or utilities.
                if (!item.IsAddOn && !item.IsSystem && item.ConnectionCategory != ConnectionCategory.Utility && item.IsSupported)
                {
                    var customImageGridViewItem = new CustomImageInfo
                    {
                        Image = item.GetLargeImage(),
                        ImageName = "SYS_" + item.TypeID,
                        Text = item.Name
                    };
                    flowSessions.Add(new CustomImageFlowBoxChild(customImageGridViewItem));
                }
            }
        }
        
        /// <summary>
        /// Clears flowCustom first, so calling it again from OnShow or OnManageImages does not
        /// duplicate the entry. Nothing is added when there is no connection or HasImage is not
        /// true.
        /// </summary>
        private void LoadConnectionCustomImages()
        {
            flowCustom.ClearWidgets();

            if (loadedConnection?.HasImage != true)
            {
                return;
            }

            AddImage(loadedConnection.Image, flowCustom);
        }

        /// <summary>
        /// Adds one item per distinct image content in the repository list. The byte-by-byte
        /// comparison means that if three repositories are given and two have identical bytes, two
        /// items appear. flowCustom is not cleared here.
        /// </summary>
        private void LoadRepositoryCustomImages()
        {
            var ids = new List<byte[]>();
            foreach (var repository in RepositoryManager.Repositories)
            {
                if (repository != null && repository.HasCustomImage && repository.ImageBytes != null &&
                    !ids.Any(b => b?.SequenceEqual(repository.ImageBytes) == true))
                {
                    ids.Add(repository.ImageBytes);
                    AddImage(repository.ImageBytes, flowCustom);
                }
            }
        }

        /// <summary>
        /// Activating a color variant confirms the dialog through the OK button, the same as
        /// activating any other image.
        /// </summary>
        private void OnColorSelected(object sender, ChildActivatedArgs args)
        {
            butOk.Click();
        }

        /// <summary>
        /// Rebuilds the color variant list for the icon selected in the sending FlowBox. The icon
        /// name is the item text with the default color name removed.
        /// </summary>
        private void OnIconImageChange(object sender, EventArgs args)
        {
            var itemFlowBox = (Gtk.FlowBox)sender;
            if (itemFlowBox.SelectedChildren.Length == 0)
            {
                return;
            }
            
            var imagesSet = CustomImageManager.GetCustomLargesImages();
            var item = (itemFlowBox.SelectedChildren[0] as CustomImageFlowBoxChild)?.ImageInfo;

            // Cleared before the null check, so a selected child without info leaves the color
            // list empty.
            flowColoredIcons.ClearWidgets();

            if (item == null)
            {
                return;
            }

            var iconName = item.Text.Replace(CustomImageManager.DefaultColorName, string.Empty);

            foreach (var imageSet in imagesSet)
            {
                // Reduces each set name to its base by removing the sample prefix and every color
                // name. For example, prefix + "Server" + a color name reduces to "Server", which
                // matches an icon whose text was "Server" + DefaultColorName.
                var name = imageSet.ImageName.Replace(CustomImageManager.DefaultSamplePrefix, string.Empty);
                // Quick fix for svg to remove the appended color string
                foreach (var coldef in CustomImageManager.Definitions)
                {
                    name = name.Replace(coldef.Name, string.Empty);
                }

                if (name != iconName)
                {
                    continue;
                }

                // A raster set contributes itself as a single variant. An SVG set expands into one
                // variant per color definition, and each is named base + color and hashed over
                // that name string, not over image bytes.
                if (string.IsNullOrEmpty(imageSet.SvgImagePath))
                {
                    var imageInfo = new CustomImageInfo
                    {
                        MD5 = imageSet.ImageMD5,
                        Image = imageSet.LargeImage as Image,
                        ImageName = imageSet.ImageName,
                        Text = imageSet.ImageName.Replace(CustomImageManager.DefaultSamplePrefix, string.Empty)
                    };
                    flowColoredIcons.Add(new CustomImageFlowBoxChild(imageInfo));
                }
                else
                {
                    var imageNameOrg = imageSet.ImageName.Replace(CustomImageManager.DefaultColorName, string.Empty);
                    foreach (var colorDefinition in CustomImageManager.Definitions)
                    {
                        var fullName = imageNameOrg + colorDefinition.Name;
                        var imageInfo = new CustomImageInfo
                        {
                            MD5 = UnsafeEncryptionManager.CalculateMD5(fullName),
                            Image = CustomImageManager.LoadCustomLargeImage(fullName),
                            ImageName = fullName,
                            Text = fullName.Replace(CustomImageManager.DefaultSamplePrefix, string.Empty)
                        };
                        flowColoredIcons.Add(new CustomImageFlowBoxChild(imageInfo));
                    }
                }
            }
        }

        private void OnImageSelected(object sender, ChildActivatedArgs args)
        {
            butOk.Click();
        }

        /// <summary>
        /// Takes only the first chosen file, adds it to flowCustom at the size matching the mode,
        /// and switches to the custom page. An empty or cancelled choice does nothing.
        /// </summary>
        private void OnLoadFromDisk(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, (fileNames) =>
            {
                if (fileNames == null || fileNames.IsEmpty() || string.IsNullOrEmpty(fileNames[0]))
                {
                    return;
                }

                AddCustomRepositoryImage(fileNames[0], flowCustom);
                stack.VisibleChild = flowCustom;
            }, "~");
        }
        
        private void OnManageImages(object sender, EventArgs args)
        {
            // Uses the same conditions that make butManageImages visible in SetControlStates.
            if (CurrentImageSelectionView != flowSystem || IsRepository || !CustomImageManager.IsImageManagementAvailable(Engine))
            {
                return;
            }
            // Run blocks until the management dialog closes, so the reloads below see its changes.
            var entryImageManagementWindow = new EntryImageManagementWindow();
            entryImageManagementWindow.Run();
            entryImageManagementWindow.Dispose();
            
            // Reloads custom and global images and the folder tree after the management dialog closes so changes appear.
            LoadConnectionCustomImages();
            // Moves the selection to the System row, converted to a filter iterator, before its
            // children are removed, so the selection does not sit on a deleted row. Each loop pass
            // removes the current first child until none remain.
            tvSideBar.Selection.SelectIter(treemodelfilterSideBar.ConvertChildIterToIter(systemIter));
            while (storeSideBar.IterChildren(out var childIter, systemIter))
            {
                storeSideBar.Remove(ref childIter);
            }
            LoadCustomImageFolders();
            LoadGlobalImages();
        }

        /// <summary>
        /// Loads global images when the data source supports a global vault and the dialog is in
        /// connection mode, then custom images for the active mode. SelectItem runs only after all
        /// pages are filled, because it searches their children.
        /// </summary>
        private void OnShow(object sender, EventArgs args)
        {
            if (EngineCurrencyManager.DataSourceEngine.DataSource.IsGlobalVaultSupported && IsConnection)
            {
                LoadGlobalImages();
            }

            if (ImageManager.AllowCustomImage(Engine))
            {
                if (IsConnection)
                {
                    LoadConnectionCustomImages();
                }
                else
                {
                    LoadRepositoryCustomImages();
                }
            }

            SelectItem(InitialImageName);
            SetControlStates();
        }

        private void OnShowDeprecatedImagesToggle(object sender, EventArgs args)
        {
            if (!chkShowDeprecatedImages.Active)
            {
                // Unchecking hides the session and information rows in SetControlStates, so a
                // visible page of either kind is replaced with the default page first.
                if (CurrentImageSelectionView == flowSessions || CurrentImageSelectionView == flowDataEntries)
                {
                    stack.VisibleChild = flowDefault;
                }
            }
            
            SetControlStates();
        }

        /// <summary>
        /// Switches to the page named by the selected row's tag. For System-tagged rows, the top
        /// System row reloads every global image (empty filter), while a folder row reloads only
        /// the images whose last group segment equals its name.
        /// </summary>
        private void OnTvSideBarSelectionChanged(object sender, EventArgs args)
        {
            var selectedTreeMenuItem = WidgetUtils.GetSelectedValue<StringTag>(tvSideBar, TREESSIDEBAR_COLUMN_TAG);

            if(selectedTreeMenuItem == null)
            {
                return;
            }

            stack.SetVisibleChildFull(selectedTreeMenuItem.Value, StackTransitionType.None);

            if (selectedTreeMenuItem.Value == UIResources.lblSystem)
            {
                var systemCategory = WidgetUtils.GetSelectedValue<string>(tvSideBar, TREESSIDEBAR_COLUMN_NAME);
                if (systemCategory != null)
                {
                    LoadGlobalImages(systemCategory == UIResources.lblSystem ? string.Empty : systemCategory);
                }
            }

            SetControlStates();
        }
        
        /// <summary>
        /// Session and information pages appear only in connection mode with the deprecated images
        /// box checked. The custom page appears when custom images are allowed. The system page
        /// appears outside repository mode when a global vault is supported. Each rule sets both
        /// the sidebar visibility column and the page; Refilter then applies the column values to
        /// the tree.
        /// </summary>
        private void SetControlStates()
        {
            var allowCustomImage = ImageManager.AllowCustomImage(Engine);
            
            butLoadFromDisk.Visible = CurrentImageSelectionView == flowCustom & allowCustomImage;
            butManageImages.Visible = CurrentImageSelectionView == flowSystem && !IsRepository && CustomImageManager.IsImageManagementAvailable(Engine);
            chkShowDeprecatedImages.Visible = !IsRepository;
            scrollColoredIcons.Visible = CurrentImageSelectionView == flowIcons;
            
            var isConnection = !IsRepository && chkShowDeprecatedImages.Active;
            storeSideBar.SetValue(sessionsIter, TREESSIDEBAR_COLUMN_VISIBILITY, isConnection);
            storeSideBar.SetValue(dataEntryIter, TREESSIDEBAR_COLUMN_VISIBILITY, isConnection);
            flowSessions.Visible = flowDataEntries.Visible = isConnection;

            storeSideBar.SetValue(customIter, TREESSIDEBAR_COLUMN_VISIBILITY, allowCustomImage);
            flowCustom.Visible = allowCustomImage;

            var allowGlobalImage = !IsRepository && EngineCurrencyManager.DataSourceEngine.DataSource.IsGlobalVaultSupported;
            storeSideBar.SetValue(systemIter, TREESSIDEBAR_COLUMN_VISIBILITY, allowGlobalImage);
            flowSystem.Visible = allowGlobalImage;

            treemodelfilterSideBar.Refilter();
        }

        /// <summary>
        /// Tries, in order: InitialImageID in flowSystem, InitialImageMD5 in flowCustom, imageName
        /// in the default or icons page, and finally the first default image in connection mode.
        /// The ID and MD5 steps switch the page before searching, so a miss falls through to the
        /// next step with that page still shown.
        /// </summary>
        private void SelectItem(string imageName)
        {
            try
            {
                // Check if Item already has an image
                if (!string.IsNullOrEmpty(InitialImageID))
                {
                    stack.VisibleChild = flowSystem;
                    foreach (CustomImageFlowBoxChild dropdownItem in flowSystem.Children)
                    {
                        if (dropdownItem.ImageInfo.ID?.ToString() != InitialImageID)
                        {
                            continue;
                        }

                        flowSystem.SelectChild(dropdownItem);
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(InitialImageMD5))
                {
                    stack.VisibleChild = flowCustom;
                
                    foreach (CustomImageFlowBoxChild dropdownItem in flowCustom.Children)
                    {
                        if (dropdownItem.ImageInfo.MD5 != InitialImageMD5)
                        {
                            continue;
                        }
                        flowCustom.SelectChild(dropdownItem);
                        return;
                    }
                }

                // Once a name is given, the method returns whether or not it matched, so the
                // connection fallback below is skipped.
                if (!string.IsNullOrEmpty(imageName))
                {
                    if (ImageManager.IsDefaultColoredImage(imageName))
                    {
                        stack.VisibleChild = flowDefault;
                    
                        foreach (CustomImageFlowBoxChild dropdownItem in flowDefault.Children)
                        {
                            if (dropdownItem.ImageInfo.ImageName != imageName)
                            {
                                continue;
                            }
                            flowDefault.SelectChild(dropdownItem);
                            return;
                        }
                    }
                    else
                    {
                        stack.VisibleChild = flowIcons;
                        // The base icon is stored under the default color, so the name is rebuilt
                        // as ExtractName plus DefaultColorName to find it. The exact colored name
                        // is then searched among the variants.
                        var imageNameWithoutColor = CustomImageManager.ExtractName(imageName) + CustomImageManager.DefaultColorName;
                        foreach (CustomImageFlowBoxChild dropdownItem in flowIcons.Children)
                        {
                            if (dropdownItem.ImageInfo.ImageName != imageNameWithoutColor)
                            {
                                continue;
                            }
                            flowIcons.SelectChild(dropdownItem);
                            break;
                        }

                        foreach (CustomImageFlowBoxChild dropdownItem in flowColoredIcons.Children)
                        {
                            if (dropdownItem.ImageInfo.ImageName != imageName)
                            {
                                continue;
                            }
                            flowColoredIcons.SelectChild(dropdownItem);
                            return;
                        }
                    }

                    return;
                }

                if (IsConnection)
                {
                    stack.VisibleChild = flowDefault;
                    if (flowDefault.Children.Length != 0)
                    {
                        flowDefault.SelectChild((Gtk.FlowBoxChild)flowDefault.Children[0]);
                    }
                }
            }
            finally
            {
                // Walks the filter model depth first and selects the first row whose tag equals
                // the visible page's name; returning true stops the walk. Because folder rows
                // share the System tag, the parent System row is reached before any folder.
                treemodelfilterSideBar.Foreach(bfs);

                bool bfs(ITreeModel model, TreePath path, TreeIter iter)
                {
                    var isState = (model.GetValue(iter, TREESSIDEBAR_COLUMN_TAG) as StringTag)?.Value == stack.VisibleChildName;
                    if (isState)
                    {
                        tvSideBar.Selection.SelectIter(iter);
                        return true;
                    }

                    return false;
                }
            }
        }
    }
}
