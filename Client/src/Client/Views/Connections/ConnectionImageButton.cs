/*
 * A Gtk button that shows and edits the large image of a connection or repository. The image can
 * be held in three forms: a custom image ID, an image name, or raw bytes. LoadConnectionInControls
 * and LoadRepositoryInControls pick one form and set the displayed pixbuf. Clicking opens a
 * selection window whose result goes through AssignImage or ClearImage. The save methods write
 * back one form and blank the others, with the ID taking priority over the name and the name over
 * the bytes. SaveConnectionFromControls sets connectionSubType before it tests
 * isDefaultLargeImage.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Linq;
using Daldevel.Drawing;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Connections
{
	public class ConnectionImageButton : Button, IEngine
	{
		#region Fields

		/// <summary>
		/// Every display change writes this child's Pixbuf.
		/// </summary>
		readonly Gtk.Image imgButton;

		public string SvgName;
		
		/// <summary>
		/// While true, the ImageBytes setter only stores bytes and does not rebuild the pixbuf,
		/// because the caller has already set it.
		/// </summary>
		private bool assigning;
		private byte[] imageBytes;

		bool isViewMode;
		
		private Connection loadedConnection;
		
		private string connectionSubType;

		#endregion

		#region Properties

		public bool IsConnection { get; set; } = true;

		#endregion
		
		#region Superclass Overrides
		
		public ConnectionImageButton(ConnectionEngine engine, nint raw) : base(raw)
		{
			imgButton = Child as Gtk.Image;
			
			Clicked += OnClick;
			
			LoadEngine(engine);
		}

		#endregion

		#region Events

		public event GetLargeImageDelegate OnGetDefaultLargeImage;
		
		#endregion

		#region Data Model

		public ConnectionTypeDescriptor[] Descriptors { get; set; }

		public ConnectionEngine Engine { get; private set; }

		public Image Image
		{
			get => (Image)imgButton.Pixbuf;
			// The pixbuf is replaced only while the current one is the default large image for
			// connectionSubType.
			set { if (isDefaultLargeImage) imgButton.Pixbuf = (Pixbuf)value; }
		}

		public byte[] ImageBytes
		{
			get => imageBytes;
			set
			{
				// Null or empty input is ignored, so clearing is done by writing the imageBytes
				// field directly, as ClearImage and the load methods do.
				if (ArrayUtils.IsNullOrEmpty(value)) return;

				try
				{
					{
						// Bytes are stored before decoding. If decoding throws, the exception is
						// logged and swallowed, and the new bytes remain behind the old pixbuf.
						this.imageBytes = value;
						if (this.assigning)
						{
							// Nothing to do, it will be assigned with imageBytes connection.HasLinkedImage
						}
						else
						{
							// The target is 32 pixels scaled by DPI, for example 64 at a scale
							// factor of 2. SVG is rendered at that size, and other formats are
							// decoded and then resized to a square.
							int size = DpiManager.ScaleSize(32);
							Image image;
							
							if (ImageManager.IsSvgBytes(this.imageBytes))
							{
								image = ImageManager.ConvertSvgToImage(this.imageBytes, size);
							}
							else
							{
								image = (Image)new Pixbuf(this.imageBytes);
							}

							imgButton.Pixbuf = (Pixbuf)ImageUtils.ResizeImage(image, size, size);
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.LogDebugErrorWithoutErrorHandling(ex);
				}
			}
		}

		public string ImageID { get; set; }

		/// <summary>
		/// Empty string when there are no bytes; otherwise the MD5 of the current bytes.
		/// </summary>
		public string ImageMD5 =>
			ArrayUtils.IsNullOrEmpty(imageBytes)
				? string.Empty
				: UnsafeEncryptionManager.CalculateMD5(imageBytes);

		public string ImageName { get; set; }

		public bool IsEmpty => ImageBytes == null || ImageBytes.Length == 0;

		public bool IsViewMode
		{
			get => this.isViewMode;
			set
			{
				this.isViewMode = value;

				if (ApplicationManager.DesignMode)
					return;

				SetControlStates();
			}
		}
		
		/// <summary>
		/// Compares the shown pixbuf with the descriptors' default for connectionSubType, which is
		/// null until a save has run.
		/// </summary>
		private bool isDefaultLargeImage => ImageManager.IsDefaultLargeImage((Image)imgButton.Pixbuf, connectionSubType, Descriptors);

		public bool AssignImage(CustomImageInfo imageInfo)
		{
			if (imageInfo == null) return false;

			imgButton.Pixbuf = (Pixbuf)ImageUtils.ResizeImage(imageInfo.Image,
					DpiManager.ScaleSize(32), DpiManager.ScaleSize(32));

				if (imageInfo.OriginalByteArray != null)
				{
					ImageBytes = imageInfo.OriginalByteArray;
				}
				else
				{
					ImageBytes = ImageManager.GetImageBytes(imageInfo.Image);
				}

			ImageName = imageInfo.ImageName;
			// A null or Guid.Empty ID gives an empty string, which makes saving fall through to
			// the name or the bytes.
			ImageID = imageInfo.ID == null || imageInfo.ID.Equals(Guid.Empty) ? string.Empty : imageInfo.ID.Value.ToString();

			return true;
		}

		public bool AssignImage(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;

			Image image = ImageManager.GetImage(Engine, fileName, 32);

			if (image == null)
				return false;

			imgButton.Pixbuf = (Pixbuf)image;
			ImageBytes = ImageManager.GetImageBytes(image);
			ImageName = string.Empty;
			ImageID = string.Empty;
			return true;
		}

		public void AssignImage(Image image, bool isDefaultImage = false)
		{
			if (image == null)
				return;

			// The finally block resets the flag even if a conversion throws.
			this.assigning = true;

			try
			{
				this.imgButton.Pixbuf = (Pixbuf)image;

				this.ImageName = string.Empty;

				// For a default image, null is passed, and the setter ignores it. ClearImage
				// therefore nulls the field beforehand.
				this.ImageBytes = isDefaultImage == false
					? ImageManager.GetImageBytes(image)
					: null;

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
				return;

			this.imgButton.Pixbuf = new Pixbuf(image);
			this.ImageBytes = image;
			this.ImageName = string.Empty;
			this.ImageID = string.Empty;
		}

		public void ClearImage()
		{
			ImageName = string.Empty;
			imageBytes = null;

			// If no handler is attached, the invoke yields null and AssignImage returns without
			// changing the pixbuf.
			AssignImage(OnGetDefaultLargeImage?.Invoke(), true);
		}
		
		
		/// <summary>
		/// With no descriptors, the image counts as default. Any image name makes it non-default.
		/// Otherwise the shown pixbuf is compared.
		/// </summary>
		public bool IsDefault(string connectionSubType)
		{
			if (Descriptors == null)
				return true;

			if (!string.IsNullOrEmpty(ImageName))
				return false;

			return ImageManager.IsDefaultLargeImage((Image)imgButton.Pixbuf, connectionSubType, Descriptors);
		}

		public void LoadConnectionInControls(Connection connectionToLoad, ConnectionTypeDescriptor[] descriptors)
		{
			this.loadedConnection = connectionToLoad;
			Descriptors = descriptors;
			// Branch order: linked image by ID, then stored bytes, then image name only, then the
			// default image from the handler.
			if (connectionToLoad.HasLinkedImage == true)
			{
				ImageID = connectionToLoad.CustomImageID;
				imgButton.Pixbuf = (Pixbuf)ImageManager.GetLargeImage(Engine, connectionToLoad);
			}
			else if (connectionToLoad.HasImage == true)
			{
				ImageName = connectionToLoad.ImageName;
				ImageBytes = connectionToLoad.Image;
				SvgName = ImageManager.GetDefaultSvgName(Engine, connectionToLoad);
			}
			else if (!string.IsNullOrEmpty(connectionToLoad.ImageName))
			{
				ImageName = connectionToLoad.ImageName;
				SvgName = ImageManager.GetDefaultSvgName(Engine, connectionToLoad);
				imageBytes = null;
				imgButton.Pixbuf = (Pixbuf)ImageManager.GetLargeImage(Engine, connectionToLoad);
			}
			else
			{
				ImageName = connectionToLoad.ImageName;
				SvgName = ImageManager.GetDefaultSvgName(Engine, connectionToLoad);
				imageBytes = null;
				imgButton.Pixbuf = (Pixbuf)OnGetDefaultLargeImage?.Invoke();
			}
		}

		public void LoadRepositoryInControls(RepositoryEntity repository)
		{
			ImageName = repository.ImageName;

			if (repository.ImageBytes is { Length: > 0 })
			{
				this.ImageBytes = repository.ImageBytes;
			}
			else if (!string.IsNullOrEmpty(repository.ImageName))
			{
				imgButton.Pixbuf = (Pixbuf)CustomImageManager.LoadCustomLargeImage(repository.ImageName);
				imageBytes = null;
			}
			else
			{
				imgButton.Pixbuf = (Pixbuf)OnGetDefaultLargeImage?.Invoke();
				imageBytes = null;
			}
		}

		public void SaveConnectionFromControls(Connection connection, bool isBatchEdit = false)
		{
			// Credential, WebLogin, Tool and LogRecEntry take their subtype from a nested object.
			// Every other type keeps the connection's own subtype.
			this.connectionSubType = connection.ConnectionSubType;

			switch (connection.ConnectionType)
			{
				case ConnectionType.Credential:
					connectionSubType = connection.Credentials.ConnectionSubType;
					break;
				case ConnectionType.WebLogin:
					connectionSubType = connection.DataEntry.CommonConnectionSubType();
					break;
				case ConnectionType.Tool:
				case ConnectionType.LogRecEntry:
					connectionSubType = connection.Tools.ConnectionSubType;
					break;
			}

			// A default image clears all four image fields, so nothing is saved.
			if (isDefaultLargeImage)
			{
				connection.Image = null;
				connection.ImageMD5 = string.Empty;
				connection.ImageName = string.Empty;
				connection.CustomImageID = string.Empty;
				return;
			}

			if (!string.IsNullOrEmpty(ImageID))
			{
				connection.Image = null;
				connection.ImageMD5 = string.Empty;
				connection.ImageName = string.Empty;
				connection.CustomImageID = ImageID;
			}
			else if (!string.IsNullOrEmpty(ImageName))
			{
				connection.Image = null;
				connection.ImageMD5 = string.Empty;
				connection.CustomImageID = string.Empty;

				if (isBatchEdit)
				{
					// For a name containing "Sample", the chosen name must equal "[Name]" of some
					// definition. The first definition name found in the current name is then
					// replaced with it; for example, with definitions X and Y and "[Y]" chosen,
					// "SampleX" becomes "SampleY". If nothing matches, the name stays as it is.
					if (connection.ImageName.Contains("Sample"))
					{
						foreach (var definition in CustomImageManager.Definitions)
						{
							var replaceKey = $"[{definition.Name}]";
							if (ImageName == replaceKey)
							{
								foreach (var definition2 in CustomImageManager.Definitions)
								{
									if ((connection.ImageName.Contains(definition2.Name)))
									{
										connection.ImageName = connection.ImageName.Replace(definition2.Name, definition.Name);
										return;
									}
								}

								return;
							}
						}
					}
					else
					{
						connection.ImageName = ImageName;
					}
				}
				else
				{
					connection.ImageName = ImageName;
				}
			}
			else
			{
				// Bytes fallback: the MD5 is recomputed from the bytes being saved.
				connection.Image = ImageBytes;
				connection.ImageName = string.Empty;
				connection.ImageMD5 = UnsafeEncryptionManager.CalculateMD5(ImageBytes);
				connection.CustomImageID = string.Empty;
			}
		}

		public void SaveRepositoryFromControls(RepositoryEntity repository)
		{
			// Repositories have no ID form, so a name wins over bytes.
			if (!string.IsNullOrEmpty(ImageName))
			{
				repository.ImageBytes = null;
				repository.ImageName = ImageName;
			}
			else
			{
				repository.ImageBytes = ImageBytes;
				repository.ImageName = string.Empty;
			}
		}

		#endregion

		#region Private Methods

		void SetControlStates()
		{
			// Disabled in view mode or when custom images are turned off in the options.
			Sensitive = !this.IsViewMode && !OptionManager.Options.DisableCustomImages;
		}

		#endregion

		#region Events

		void OnClick(object sender, EventArgs args)
		{
			if (OptionManager.Options.DisableCustomImages || isViewMode)
				return;

			string svgName = string.Empty;
			var window = new Windows.ImageManagement.SelectCustomImageWindow(Engine, this.loadedConnection, OnGetDefaultLargeImage?.Invoke(), SvgName, svgName)
			{
				InitialImageName = ImageName,
				InitialImageID = ImageID,
				InitialImageMD5 = ImageMD5,
				InitialImageBytes = ImageBytes,
				IsConnection = IsConnection
			};
			using (window)
			{
				// Cancelling leaves the image unchanged. A null or default result clears the
				// image.
				if (window.Run() != (int)ResponseType.Ok)
					return;
				
				if (window.CurrentImageInfo == null || window.CurrentImageInfo.IsDefault)
				{
					ClearImage();
					return;
				}

				AssignImage(window.CurrentImageInfo);
			}
		}

		#endregion

		public void ClearEngine(bool doOnEngineChanged = true)
		{
			// The argument is not read; the engine is only swapped for the dummy.
			Engine = ConnectionEngine.Dummy;
		}

		public void LoadEngine(ConnectionEngine engine)
		{
			Engine = engine;
		}

		public delegate Image GetLargeImageDelegate();
	}
}
