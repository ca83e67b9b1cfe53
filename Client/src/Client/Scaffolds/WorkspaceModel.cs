/*
 * Exposes a Workspace to Cocoa bindings as key-value-coded properties that read from and write
 * straight through to the wrapped object. Each string setter skips unchanged values, brackets the
 * write with WillChangeValue/DidChangeValue and then raises PropertyChanged.
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for those keys, so
 * observers hear each change once. The displayed image comes from a stock image name, stored bytes
 * or a default icon, and setting a non-empty stock name clears the stored bytes.
 */
using System;
using System.ComponentModel;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using Client.Helpers;

namespace Client.Scaffolds
{
	public class WorkspaceModel : NSObject
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private readonly Workspace workspace;
		private static readonly string[] doNotObserve = new string[] { };
		private NSArray availableLaunchLocations;

		/// <summary>
		/// Called by the Objective-C runtime with a native handle; it starts from a new empty
		/// Workspace so the setters have an object to write to.
		/// </summary>
		public WorkspaceModel(IntPtr handle) : base(handle)
		{
			this.workspace = new Workspace();
		}

		public WorkspaceModel(Workspace workspace)
		{
			this.workspace = workspace;
		}

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a NullReferenceException.
			var p = this.PropertyChanged;

			if (p != null)
				p(this, new PropertyChangedEventArgs(name));
		}

		[Export("description")]
		public string WorkspaceDescription
		{
			get
			{
				// A null workspace yields null, while a null Description yields an empty string so
				// bound text fields receive a value.
				if (this.workspace == null)
					return default(string);
				return this.workspace.Description ?? String.Empty;
			}
			set
			{
				// Equal values return early, so assigning the same text again sends no
				// notifications.
				if (this.workspace.Description != value)
				{
					WillChangeValue("workspaceDescription");
					this.workspace.Description = value;
					DidChangeValue("workspaceDescription");
					OnPropertyChanged ("description");
				}
			}
		}

		[Export("hasImage")]
		public bool HasImage
		{
			get
			{
				if (this.workspace == null)
					return default(bool);
				return this.workspace.HasImage;
			}
		}

		[Export("imageMD5")]
		public string ImageMD5
		{
			get
			{
				if (this.workspace == null)
					return default(string);
				return this.workspace.ImageMD5 ?? String.Empty;
			}
			set
			{
				if (this.workspace.ImageMD5 != value)
				{
					WillChangeValue("imageMD5");
					this.workspace.ImageMD5 = value;
					DidChangeValue("imageMD5");
					OnPropertyChanged ("imageMD5");
				}
			}
		}

		[Export("imageName")]
		public string ImageName
		{
			get
			{
				if (this.workspace == null)
					return default(string);
				return this.workspace.ImageName ?? String.Empty;
			}
			set
			{
				if (this.workspace.ImageName != value)
				{
					WillChangeValue("imageName");
					this.workspace.ImageName = value;
					DidChangeValue("imageName");
					OnPropertyChanged ("imageName");
				}
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				if (this.workspace == null)
					return default(string);
				return this.workspace.Name ?? String.Empty;
			}
			set
			{
				if (this.workspace.Name != value)
				{
					WillChangeValue("name");
					this.workspace.Name = value;
					DidChangeValue("name");
					OnPropertyChanged ("name");
				}
			}
		}

		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Returning false leaves notification of these keys to the setters' explicit
			// WillChangeValue/DidChangeValue calls, so each change is announced once rather than
			// twice.
			if ((doNotObserve != null) && doNotObserve.Contains(key))
				return false;
			
			// manual ui events observing to clean notify methods
			if (key == "workspaceDescription" || key == "imageMD5" || key == "imageName" || key == "name")
				return false;
			
			return true;
		}

		[Export("availableLaunchLocations")]
		public NSArray AvailableLaunchLocations
		{
			get
			{
				if (this.availableLaunchLocations == null)
					this.availableLaunchLocations = UIHelper.GetEnumValues<Workspace.WorkspaceLaunchLocation>(null);
				
				return this.availableLaunchLocations;
			}
		}

		[Export("image")]
		public NSImage Image
		{
			get
			{
				// No bytes and no name gives the default ribbon icon. Any non-empty ImageName wins
				// even when bytes are stored. Otherwise the stored bytes are decoded, with 32
				// passed to the decoder.
				if (!this.workspace.HasImage && string.IsNullOrEmpty(ImageName))
				{
					return ImageResources.RibbonLayoutLarge.ToNSImage();
				}

				if (!string.IsNullOrEmpty(ImageName))
				{
					return CustomImageManager.LoadCustomLargeImage(ImageName).ToNSImage();
				}
				return ImageManager.GetImageFromImageBytes(this.workspace.Image, 32).ToNSImage();
			}
		}

		[Export("imageData")]
		public NSData ImageData
		{
			get
			{
				return NSData.FromArray(this.workspace.Image ?? new byte[0]);
			}
			set
			{
				WillChangeValue ("imageData");
				// HasImage is derived from Image, so it is announced alongside imageData.
				WillChangeValue ("hasImage");
				// Null or zero-length data clears both the bytes and their hash, which makes
				// HasImage false.
				if (value == null || value.Length < 1)
				{
					this.workspace.Image = null;
					this.workspace.ImageMD5 = string.Empty;
				}
				else
				{
					var val = value.ToArray();
					this.workspace.Image = val;
					// The hash is recomputed from the copied bytes so ImageMD5 matches what is
					// stored.
					this.workspace.ImageMD5 = UnsafeEncryptionService.CalculateMD5(val);
				}
				DidChangeValue ("hasImage");
				DidChangeValue ("imageData");
			}
		}

		[Export("imageNameValue")]
		public string ImageNameValue
		{
			get
			{
				return ImageName;
			}
			set
			{
				WillChangeValue ("imageNameValue");
				ImageName = value;
				// A non-empty stock name discards any custom bytes through ImageData's setter,
				// which fires its own notifications; an empty name keeps existing bytes.
				if (!string.IsNullOrEmpty (value))
				{
					ImageData = null;
				}
				DidChangeValue ("imageNameValue");
			}
		}

		[Export("launchLocation")]
		public EnumValueModel LaunchLocation
		{
			set
			{
				// Null, or a number outside the enum such as 7, is stored as Auto (0) instead of
				// an undefined value.
				if (value == null || !Enum.IsDefined(typeof(Workspace.WorkspaceLaunchLocation), value.Value))
				{
					SetLaunchLocation(Workspace.WorkspaceLaunchLocation.Auto);
				}
				else
				{
					SetLaunchLocation ((Workspace.WorkspaceLaunchLocation)(value.Value));
				}
			}
		}

		public Workspace Workspace
		{
			get
			{
				return this.workspace;
			}
		}

		public void SetLaunchLocation (Workspace.WorkspaceLaunchLocation location)
		{
			WillChangeValue ("launchLocation");
			this.workspace.LaunchLocation = location;
			DidChangeValue ("launchLocation");
		}

		private bool IsValidLaunchLocation(EnumValueModel value)
		{
			return value.Value == (int)this.workspace.LaunchLocation;
		}
	}
}
