/*
 * A button showing a connection's or repository's large icon that lets the user pick a custom
 * image. The chosen image is tracked as one of four mutually exclusive sources: a linked image ID,
 * a named image, raw bytes, or the default image supplied by OnGetDefaultLargeImage. Load methods
 * set those fields from an entity. The AssignImage overloads and the click dialog change them.
 * Save methods write them back with a fixed priority. The assigning flag and the ImageBytes setter
 * cooperate so that a decoded picture is not redrawn twice, and several paths write the imageBytes
 * field directly because the setter ignores null.
 */
namespace Client.Views.Connections
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Client.Resources;
    using Client.Windows.ImageManagement;
    using Daldevel.Drawing;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Resources;
    using Daldevel.Utils;
    using Gtk;
    using Image = Gtk.Image;

    public class ConnectionImageButton : Button
    {
        public delegate Daldevel.Drawing.Image GetLargeImageDelegate();

        /// <summary>
        /// Image widget taken from the button's child; every picture shown by this control goes
        /// into its Pixbuf.
        /// </summary>
        private readonly Gtk.Image imgButton;
        public string SvgName;
        /// <summary>
        /// True only during AssignImage(Image, bool); while set, the ImageBytes setter stores bytes
        /// without decoding them into the widget.
        /// </summary>
        private bool assigning;

        private byte[] imageBytes;
        private bool isViewMode;
        private Connection loadedConnection;

        /// <summary>
        /// Filled by SaveConnectionFromControls and read by isDefaultLargeImage. Until a save runs,
        /// it is null, so default-image checks use no subtype.
        /// </summary>
        private string connectionSubType;

        public bool IsConnection { get; set; } = true;

        public ConnectionImageButton(IntPtr raw) : base(raw)
        {
            this.imgButton = this.Child as Image;
            this.Clicked += this.OnClick;
        }

        public event GetLargeImageDelegate OnGetDefaultLargeImage;

        public IConnectionTypeDescriptor[] Descriptors { get; set; }

        /// <summary>
        /// The setter replaces the shown picture only while the current one is the default large
        /// image, so a custom image already shown is kept.
        /// </summary>
        public Daldevel.Drawing.Image Image
        {
            get => (Daldevel.Drawing.Image)this.imgButton.Pixbuf;
            set
            {
                if (this.isDefaultLargeImage == false)
                {
                    return;
                }

                this.imgButton.Pixbuf = (Gdk.Pixbuf)value;
            }
        }

        /// <summary>
        /// Null or empty input is ignored and leaves the previous bytes in place, so clearing must
        /// write the field directly. Otherwise the bytes are stored, then decoded as SVG or as a
        /// bitmap, and resized to the DPI-scaled 32 pixel square. Decode errors are only logged,
        /// and the new bytes remain stored even if they could not be displayed.
        /// </summary>
        public byte[] ImageBytes
        {
            get => this.imageBytes;
            set
            {
                if (ArrayUtils.IsNullOrEmpty(value) == false)
                {
                    try
                    {
                        this.imageBytes = value;

                        if (!this.assigning)
                        {
                            var imgSize = DpiManager.ScaleSize(32);

                            Daldevel.Drawing.Image image;

                            if (ImageManager.IsSvgBytes(this.imageBytes))
                            {
                                image = ImageManager.ConvertSvgToImage(this.imageBytes, imgSize);
                            }
                            else
                            {
                                image = (Daldevel.Drawing.Image)new Gdk.Pixbuf(this.imageBytes);
                            }

                            this.imgButton.Pixbuf = (Gdk.Pixbuf)ImageUtils.ResizeImage(image, imgSize, imgSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(ex);
                    }
                }
            }
        }

        public string ImageID { get; set; }

        /// <summary>
        /// Hash of the stored bytes, or an empty string when there are none; passed to the
        /// selection dialog as the initial MD5.
        /// </summary>
        public string ImageMD5 => ArrayUtils.IsNullOrEmpty(this.imageBytes) ? string.Empty : UnsafeEncryptionManager.CalculateMD5(this.imageBytes);

        public string ImageName { get; set; }

        public bool IsEmpty => this.ImageBytes == null || this.ImageBytes.Length == 0;

        public bool IsViewMode
        {
            get => this.isViewMode;
            set
            {
                this.isViewMode = value;

                if (ApplicationManager.DesignMode)
                {
                    return;
                }

                this.SetControlStates();
            }
        }

        /// <summary>
        /// Compares the shown picture with the subtype's default from the descriptors; the subtype
        /// comes from the last SaveConnectionFromControls call.
        /// </summary>
        private bool isDefaultLargeImage =>
            ImageManager.IsDefaultLargeImage((Daldevel.Drawing.Image)this.imgButton.Pixbuf, this.connectionSubType, this.Descriptors);

        /// <summary>
        /// Shows the resized image, then stores its original bytes when available, or bytes
        /// re-encoded from the image otherwise. Because assigning is false, the ImageBytes setter
        /// decodes and redraws from those bytes. A missing ID or Guid.Empty becomes an empty
        /// ImageID, so the save falls through to the name or byte branches.
        /// </summary>
        public bool AssignImage(CustomImageInfo imageInfo)
        {
            if (imageInfo == null)
            {
                return false;
            }

            this.imgButton.Pixbuf = (Gdk.Pixbuf)ImageUtils.ResizeImage(imageInfo.Image, DpiManager.ScaleSize(32), DpiManager.ScaleSize(32));

            if (imageInfo.OriginalByteArray != null)
            {
                this.ImageBytes = imageInfo.OriginalByteArray;
            }
            else
            {
                this.ImageBytes = ImageManager.GetImageBytes(imageInfo.Image);
            }

            this.ImageName = imageInfo.ImageName;
            this.ImageID = !imageInfo.ID.HasValue || imageInfo.ID == Guid.Empty ? string.Empty : imageInfo.ID.Value.ToString();


            return true;
        }

        public bool AssignImage(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // Returns false when the file cannot be loaded as an image, leaving the current
            // picture and fields unchanged.
            var image = ImageManager.GetImage(fileName, 32);

            if (image == null)
            {
                return false;
            }

            this.imgButton.Pixbuf = (Gdk.Pixbuf)image;
            this.ImageBytes = ImageManager.GetImageBytes(image);
            this.ImageName = string.Empty;
            this.ImageID = string.Empty;

            return true;
        }

        /// <summary>
        /// With isDefaultImage, ImageBytes is set to null, which the setter ignores; callers such
        /// as ClearImage null the field beforehand so no stale bytes remain.
        /// </summary>
        public void AssignImage(Daldevel.Drawing.Image image, bool isDefaultImage = false)
        {
            if (image == null)
            {
                return;
            }

            this.assigning = true;

            try
            {
                this.imgButton.Pixbuf = (Gdk.Pixbuf)image;
                this.ImageName = string.Empty;
                this.ImageBytes = isDefaultImage ? null : ImageManager.GetImageBytes(image);
                this.ImageID = string.Empty;
            }
            finally
            {
                this.assigning = false;
            }
        }

        public void AssignImage(byte[] image)
        {
            if (image == null)
            {
                return;
            }

            this.imgButton.Pixbuf = new Gdk.Pixbuf(image);
            this.ImageBytes = image;
            this.ImageName = string.Empty;
            this.ImageID = string.Empty;
        }

        /// <summary>
        /// The bytes are cleared through the field because the setter would ignore null. When no
        /// default-image handler is attached, AssignImage gets null and returns early, so the old
        /// picture stays visible.
        /// </summary>
        public void ClearImage()
        {
            this.ImageName = string.Empty;
            this.imageBytes = null;

            this.AssignImage(this.OnGetDefaultLargeImage?.Invoke(), isDefaultImage: true);
        }

        /// <summary>
        /// True when no descriptors are set. False when an image name is set. Otherwise, true only
        /// when the shown picture matches the default for the given subtype.
        /// </summary>
        public bool IsDefault(string connectionSubType)
        {
            if (this.Descriptors == null)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(this.ImageName))
            {
                return false;
            }

            return ImageManager.IsDefaultLargeImage((Daldevel.Drawing.Image)this.imgButton.Pixbuf, connectionSubType, this.Descriptors);
        }

        /// <summary>
        /// Loads one of four cases in priority order: a linked image by ID, embedded bytes, a named
        /// image, or the default image. The linked-image branch leaves ImageName and the stored
        /// bytes as they were.
        /// </summary>
        public void LoadConnectionInControls(Connection connectionToLoad, IConnectionTypeDescriptor[] descriptors)
        {
            this.loadedConnection = connectionToLoad;
            this.Descriptors = descriptors;

            if (connectionToLoad.HasLinkedImage)
            {
                this.ImageID = connectionToLoad.CustomImageID;
                this.imgButton.Pixbuf = (Gdk.Pixbuf)ImageManager.GetLargeImage(connectionToLoad);
            }
            else if (connectionToLoad.HasImage)
            {
                this.ImageName = connectionToLoad.ImageName;
                this.ImageBytes = connectionToLoad.Image;
                this.SvgName = ImageManager.GetDefaultSvgName(connectionToLoad);
            }
            else if (!string.IsNullOrEmpty(connectionToLoad.ImageName))
            {
                this.ImageName = connectionToLoad.ImageName;
                this.SvgName = ImageManager.GetDefaultSvgName(connectionToLoad);
                this.imageBytes = null;
                this.imgButton.Pixbuf = (Gdk.Pixbuf)ImageManager.GetLargeImage(connectionToLoad);
            }
            else
            {
                this.ImageName = connectionToLoad.ImageName;
                this.SvgName = ImageManager.GetDefaultSvgName(connectionToLoad);
                this.imageBytes = null;
                this.imgButton.Pixbuf = (Gdk.Pixbuf)this.OnGetDefaultLargeImage?.Invoke();
            }
        }

        public void LoadRepositoryInControls(RepositoryEntity repository)
        {
            this.ImageName = repository.ImageName;

            if (repository.ImageBytes != null && repository.ImageBytes.Length > 0)
            {
                this.ImageBytes = repository.ImageBytes;
            }
            else if (!string.IsNullOrEmpty(repository.ImageName))
            {
                this.imgButton.Pixbuf = (Gdk.Pixbuf)CustomImageManager.LoadCustomLargeImage(repository.ImageName);
                this.imageBytes = null;
            }
            else
            {
                this.imgButton.Pixbuf = (Gdk.Pixbuf)this.OnGetDefaultLargeImage?.Invoke();
                this.imageBytes = null;
            }
        }

        /// <summary>
        /// The subtype comes from the connection, or, for credential, data-entry, PowerShell and
        /// SSH shell types, from the nested settings, and it is kept for isDefaultLargeImage.
        /// Storage then follows a fixed priority: a default picture clears all image fields; an
        /// ImageID links the image; an ImageName stores the name; otherwise the raw bytes and their
        /// MD5 are stored.
        /// </summary>
        public void SaveConnectionFromControls(Connection connection, bool isBatchEdit = false)
        {
            this.connectionSubType = connection.ConnectionSubType;

            switch (connection.ConnectionType)
            {
                case ConnectionType.Credential:
                    this.connectionSubType = connection.Credentials.ConnectionSubType;
                    break;

                case ConnectionType.DataEntry:
                    this.connectionSubType = connection.DataEntry.CommonConnectionSubType();
                    break;

                case ConnectionType.PowerShell:
                case ConnectionType.SSHShell:
                    this.connectionSubType = connection.Tools.ConnectionSubType;
                    break;
            }

            if (this.isDefaultLargeImage)
            {
                connection.Image = null;
                connection.ImageMD5 = string.Empty;
                connection.ImageName = string.Empty;
                connection.CustomImageID = string.Empty;
            }
            else if (!string.IsNullOrEmpty(this.ImageID))
            {
                connection.Image = null;
                connection.ImageMD5 = string.Empty;
                connection.ImageName = string.Empty;
                connection.CustomImageID = this.ImageID;
            }
            else if (!string.IsNullOrEmpty(this.ImageName))
            {
                connection.Image = null;
                connection.ImageMD5 = string.Empty;
                connection.CustomImageID = string.Empty;

                // In batch edit, a connection whose current name contains "Sample" keeps its name
                // shape. The code finds the definition whose bracketed name equals this button's
                // ImageName, and replaces the first definition name found in the connection's name
                // with it. For example, with ImageName "[B]" and a connection name containing
                // definition name "A", "A" becomes "B". If no definition matches, the name is left
                // unchanged.
                if (isBatchEdit)
                {
                    if (connection.ImageName.Contains("Sample"))
                    {
                        foreach (var definition in CustomImageManager.Definitions)
                        {
                            var sampleImageName = "[" + definition.Name + "]";

                            if (this.ImageName == sampleImageName)
                            {
                                foreach (var customDefinition in CustomImageManager.Definitions)
                                {
                                    if (connection.ImageName.Contains(customDefinition.Name))
                                    {
                                        connection.ImageName = connection.ImageName.Replace(customDefinition.Name, definition.Name);
                                        break;
                                    }
                                }

                                break;
                            }
                        }
                    }
                    else
                    {
                        connection.ImageName = this.ImageName;
                    }
                }
                else
                {
                    connection.ImageName = this.ImageName;
                }
            }
            else
            {
                connection.Image = this.ImageBytes;
                connection.ImageName = string.Empty;
                connection.ImageMD5 = UnsafeEncryptionManager.CalculateMD5(this.ImageBytes);
                connection.CustomImageID = string.Empty;
            }
        }

        /// <summary>
        /// A named image takes precedence over bytes; only one of the two is kept on the
        /// repository.
        /// </summary>
        public void SaveRepositoryFromControls(RepositoryEntity repository)
        {
            if (!string.IsNullOrEmpty(this.ImageName))
            {
                repository.ImageBytes = null;
                repository.ImageName = this.ImageName;
            }
            else
            {
                repository.ImageBytes = this.ImageBytes;
                repository.ImageName = string.Empty;
            }
        }

        /// <summary>
        /// Disabled in view mode or when custom images are turned off in the options; OnClick
        /// repeats the same check.
        /// </summary>
        private void SetControlStates()
        {
            this.Sensitive = !this.IsViewMode && !OptionManager.Options.DisableCustomImages;
        }

        #region UI Events

        private void OnClick(object sender, EventArgs args)
        {
            if (OptionManager.Options.DisableCustomImages || this.isViewMode)
            {
                return;
            }

            string url = string.Empty;

            // The dialog starts from the current name, ID, MD5 and bytes. A cancelled dialog
            // changes nothing. A null or default selection clears to the default image; anything
            // else is assigned through the CustomImageInfo overload.
            using (var dialog = new SelectCustomImageWindow(this.loadedConnection, this.OnGetDefaultLargeImage?.Invoke(), this.SvgName, url)
                   {
                       InitialImageName = this.ImageName,
                       InitialImageID = this.ImageID,
                       InitialImageMD5 = this.ImageMD5,
                       InitialImageBytes = this.ImageBytes,
                       IsConnection = this.IsConnection
                   })
            {
                if (dialog.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                if (dialog.CurrentImageInfo == null)
                {
                    this.ClearImage();
                }
                else
                {
                    if (dialog.CurrentImageInfo.IsDefault)
                    {
                        this.ClearImage();
                    }
                    else
                    {
                        this.AssignImage(dialog.CurrentImageInfo);
                    }
                }
            }
        }

        #endregion
    }
}
