/*
 * Runs the nib-backed dialog that lists custom images, passed in as raw bytes, for the user to
 * select and migrate. AwakeFromNib sets up the header, the Migrate button and a Select All button.
 * It then fills Groups from existing custom-image groups and loads the images into the acImages
 * array controller, dropping byte-identical duplicates. CurrentImages maps the controller's
 * selection back to CustomImageInfo objects. OnBeforeOKClick asks for confirmation with the
 * selected count before OK proceeds. BrowseFolders lets the user pick a destination group, exposed
 * as SelectedGroup.
 */
using Foundation;
using ObjCRuntime;
using AppKit;
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MigrateCustomImagesViewController")]
	public class MigrateCustomImagesViewController : BaseViewController
	{
		/// <summary>
		/// Outlets are connected from the nib and are used from AwakeFromNib onward.
		/// </summary>
		[Outlet] private NSArrayController acImages { get; set; }

		[Outlet] private SimpleCollectionView cvImagesToMigrate { get; set; }

		[Outlet] private HeaderView headerView { get; set; }

		private string[] groups;
		/// <summary>
		/// Set only by the engine constructor; the handle and coder constructors leave it
		/// unassigned.
		/// </summary>
		private readonly IReadOnlyCollection<byte[]> imageList;
		private string selectedGroup;
		private readonly NSButton butSelectAll = new NSButton();

		public MigrateCustomImagesViewController(NativeHandle handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MigrateCustomImagesViewController(NSCoder coder)
			: base(coder)
		{
		}

		public MigrateCustomImagesViewController(ConnectionEngine engine,
			IReadOnlyCollection<byte[]> imageList)
			: base(engine, "MigrateCustomImagesView", NSBundle.MainBundle)
		{
			this.imageList = imageList;
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => new[]
		{
			this.butSelectAll,
		};

		/// <summary>
		/// Returns a new empty list when nothing is selected; otherwise it returns the OriginalInfo
		/// of each selected model.
		/// </summary>
		public List<CustomImageInfo> CurrentImages =>
			this.acImages.SelectedObjects.Length == 0
				? new List<CustomImageInfo>()
				: this.acImages.SelectedObjects.Cast<CustomImageInfoModel>()!.Select(x => x.OriginalInfo).ToList();

		[Export("selectedGroup")]
		public string SelectedGroup
		{
			get => this.selectedGroup;
			set
			{
				this.WillChangeValue("selectedGroup");
				this.selectedGroup = value;
				this.DidChangeValue("selectedGroup");
			}
		}

		/// <summary>
		/// Hides the base View with a cast to the concrete view class; the cast throws if the nib
		/// supplies a different view type.
		/// </summary>
		public new MigrateCustomImagesView View => (MigrateCustomImagesView)base.View;

		/// <summary>
		/// Private but exported, so bindings can read the group list by key.
		/// </summary>
		[Export("groups")]
		private string[] Groups
		{
			get => this.groups;
			set
			{
				this.WillChangeValue("groups");
				this.groups = value;
				this.DidChangeValue("groups");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.gbMigrateCustomImages;
			this.headerView.Image = ImageResources.DashboardMigrateCustomImagesLarge;
			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Title = UIResources.lblMigrate;
			}

			this.butSelectAll.BezelStyle = NSBezelStyle.Rounded;
			this.butSelectAll.Bordered = true;
			this.butSelectAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			this.butSelectAll.SetButtonType(NSButtonType.MomentaryPushIn);
			this.butSelectAll.Title = UIResources.lblSelectAll;
			EventSubscriptionHandler.RegisterEventHandler(this.SelectAll, eventHandler =>
			{
				this.butSelectAll.Activated += eventHandler;
			}, eventHandler =>
			{
				this.butSelectAll.Activated -= eventHandler;
			});

			this.cvImagesToMigrate.AutoBindItem = false;
			
			// Folders are loaded first; LoadCustomImages ends by calling SetControlStates, which
			// uses DialogHost.
			this.LoadFolders();
			this.LoadCustomImages(this.imageList);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// The count in the question is the selection size at the moment OK is clicked.
			var message = string.Format(MsgResources.AreYouSureYouWantToMigrateXImagesThisOperationMayTakeAFewMinutes, this.acImages.SelectedObjects.Length);
			if (Kernel.UIService.ShowYesNoQuestionMessage(message, false) == System.Windows.Forms.DialogResult.No)
			{
				// Answering No closes the whole dialog as Cancel rather than returning to the
				// selection.
				DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
				return false;
			}

			return true;
		}

		private void LoadCustomImages(IEnumerable<byte[]> images)
		{

			// Content is cleared first and replaced with the full list once all models are built.
			this.acImages.Content = new NSMutableArray();

			var list = new List<CustomImageInfoModel>();
			var loadedCustoms = new List<byte[]>();
			// Where runs lazily for each element, so loadedCustoms grows during the loop and each
			// image is checked against those already accepted. For inputs A, B, A2, where A2 has
			// the same bytes as A, models are built for A and B only.
			foreach (var image in images.Where(image => !loadedCustoms.Any(b => b.AsSpan().SequenceEqual(image))))
			{
				loadedCustoms.Add(image);
				var img = ImageManager.GetImage(image);
				// Each entry gets an MD5 of its raw bytes, an empty name and the fixed text
				// "[Custom]", and keeps the original bytes.
				var customImage = new CustomImageInfo
				{
					MD5 = UnsafeEncryptionManager.CalculateMD5(image),
					Image = img,
					ImageName = string.Empty,
					Text = "[Custom]",
					OriginalByteArray = image,
				};

				list.Add(new CustomImageInfoModel(customImage));
			}

			this.acImages.Content = NSArray.FromObjects(list.ToArray());

			// OK is enabled or disabled from whatever the array controller has selected after the
			// content change.
			this.SetControlStates();
		}

		private void LoadFolders()
		{
			var groupsList = new List<string>();

			// Collects each distinct non-empty Group in the order it is first seen.
			foreach (var connection in CustomImageManager.Images)
			{
				if (string.IsNullOrEmpty(connection.Group))
				{
					continue;
				}

				if (groupsList.Contains(connection.Group))
				{
					continue;
				}

				groupsList.Add(connection.Group);
			}

			this.Groups = groupsList.ToArray();
		}

		private void SelectAll(object sender, EventArgs e)
		{
			// Selects every arranged object, meaning the controller's items after any sorting or
			// filtering it applies.
			this.acImages.SelectedObjects = this.acImages.ArrangedObjects();
		}

		private void SetControlStates()
		{
			// Within this class it runs only after images are loaded; SelectAll does not call it.
			DialogHost.OKButton.Enabled = this.acImages.SelectedObjects.Length != 0;
		}

		[Action("BrowseFolders:")]
		private void BrowseFolders(NSObject sender)
		{
			var controller = new SelectGlobalImageFolderViewController(this.Engine);
			try
			{
				// A cancelled sheet leaves SelectedGroup unchanged; choosing the root maps to an
				// empty string, and otherwise the chosen folder is used.
				if (DialogHelper.RunSheetForController(controller, true) == System.Windows.Forms.DialogResult.OK)
				{
					if (controller.RootSelected)
					{
						this.SelectedGroup = string.Empty;
					}
					else
					{
						this.SelectedGroup = controller.Folder;
					}
				}
			}
			finally
			{
				// Release sits in finally so the controller is released even if running the sheet
				// throws.
				controller.Release();
			}
		}

		/// <summary>
		/// Disposes each outlet and sets it to null, skipping any that are already null, so a
		/// second call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.acImages != null)
			{
				this.acImages.Dispose ();
				this.acImages = null;
			}

			if (this.cvImagesToMigrate != null)
			{
				this.cvImagesToMigrate.Dispose ();
				this.cvImagesToMigrate = null;
			}

			if (this.headerView != null)
			{
				this.headerView.Dispose ();
				this.headerView = null;
			}
		}

		/// <summary>
		/// Wraps a CustomImageInfo as an NSObject with observable "image" and "text" keys for
		/// binding. The image is converted to NSImage once in the constructor, and OriginalInfo
		/// keeps the source object for CurrentImages.
		/// </summary>
		public class CustomImageInfoModel : NSObject
		{
			public CustomImageInfoModel(CustomImageInfo image)
			{
				this.OriginalInfo = image;
				this.Image = image.Image.ToNSImage();
				this.Text = image.Text;
			}

			private NSImage image;

			[Export("image")]
			public NSImage Image
			{
				get => this.image;
				set
				{
					this.WillChangeValue("image");
					this.image = value;
					this.DidChangeValue("image");
				}
			}

			public CustomImageInfo OriginalInfo { get; set; }

			private string text;

			[Export("text")]
			public string Text
			{
				get => this.text;
				set
				{
					this.WillChangeValue("text");
					this.text = value;
					this.DidChangeValue("text");
				}
			}
		}
	}
}
