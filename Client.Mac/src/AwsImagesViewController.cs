/*
 * Shows EC2 images in a table driven by the acImages array controller and tells its parent whether
 * an image can be launched. LoadDataInControls wraps each image in an ImageItem and publishes the
 * array through a key-value observable property that the table binds to. It also tries to keep the
 * previously selected image selected by matching its ImageId. Selection changes arrive by
 * observing the controller's selectionIndexes, registered in ViewDidLoad and removed in Release.
 * Each change pushes a fresh action state to the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using Amazon.EC2.Model;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsImagesViewController")]
	public partial class AwsImagesViewController : BaseViewController
	{
		private readonly EmbeddedAwsViewController parent;

		public AwsImagesViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public AwsImagesViewController(NSCoder coder) : base (coder) { }

		public AwsImagesViewController(EmbeddedAwsViewController parent) : base ("AwsImagesViewController", NSBundle.MainBundle)
		{
			this.parent = parent;
		}

		#region Properties

		/// <summary>
		/// Exported under this key so bindings can read it; the setter wraps the assignment in
		/// will/did-change notifications so observers pick up the new array.
		/// </summary>
		[Export("imagesTableView")]
		private ImageItem[] imagesTableView
		{
			get
			{
				return this._imagesTableView;
			}
			set
			{
				this.WillChangeValue("imagesTableView"); 

				this._imagesTableView = value;
				 
				this.DidChangeValue("imagesTableView");
			}
		}

		private ImageItem[] _imagesTableView;

		/// <summary>
		/// Returns the first selected image, or null when nothing is selected or the selected
		/// object is not an ImageItem.
		/// </summary>
		public Amazon.EC2.Model.Image CurrentImage
		{
			get
			{
				if (this.acImages.SelectedObjects == null)
				{
					return null;
				}

				if (this.acImages.SelectedObjects.Length == 0)
				{
					return null;
				}

				var item = this.acImages.SelectedObjects[0] as ImageItem;

				if (item == null)
				{
					return null;
				}

				return item.AwsImage;
			}
		}

		public new AwsImagesView View
		{
			get { return (AwsImagesView)base.View; }
		}

		#endregion

		#region Methods

		public void LoadDataInControls(List<Amazon.EC2.Model.Image> images)
		{
			// A null list leaves the table as it is and only refreshes the parent's button states.
			if (images == null)
			{
				LoadControlStates();
				
				return;
			}

			if (images.Count == 0)
			{
				// An empty list clears the table, then refreshes button states.
				this.imagesTableView = new ImageItem[0];
				LoadControlStates();
				
				return;
			}

			// The selected id is captured before the array is replaced so the same image can be
			// reselected afterwards.
			var image = this.CurrentImage;
			string imageId = null;

			if (image != null)
			{
				imageId = image.ImageId;
			}

			this.imagesTableView = images.Select(i => new ImageItem(i)).ToArray();
			
			if (this.imagesTableView != null)
			{
				// Reselects by id: if the previously selected image is still in the new list it
				// stays selected; if it is gone or nothing was selected (imageId null), the
				// selection ends up empty unless some item has a null ImageId.
				this.acImages.SelectedObjects = this.imagesTableView.Where(i => i.ImageId == imageId).ToArray();
			}
		}

		#endregion

		#region BaseViewController

		/// <summary>
		/// Only selectionIndexes notifications are handled here; any other key goes to the base
		/// implementation.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selectionIndexes")
			{
				this.SelectImage();
				
			}
			else
			{
				base.ObserveValue(keyPath, ofObject, change, context);
			}
		}

		public override void ViewDidLoad()
		{
			this.acImages.AddObserver(this, "selectionIndexes", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		/// <summary>
		/// The observer is removed only when the base release succeeds, so a failed release keeps
		/// selection notifications coming.
		/// </summary>
		public override bool Release ()
		{
			if (base.Release () == false)
			{
				return false;
			}

			this.acImages.RemoveObserver (this, "selectionIndexes",IntPtr.Zero);
			return true;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Launch is allowed only while an image is selected; no other flag is set here.
		/// </summary>
		private EmbeddedAwsViewController.AwsActionState GetActionState()
		{
			var state = new EmbeddedAwsViewController.AwsActionState();

			state.InstanceCanLaunch = this.CurrentImage != null;

			return state;
		}

		private void SelectImage()
		{
			this.LoadControlStates();
		}

		private void LoadControlStates()
		{
			this.parent.SetControlStatesDeep(this.GetActionState());
		}

		#endregion

		/// <summary>
		/// Wraps an EC2 image as an NSObject whose exported getters give the table columns
		/// key-value names; each getter reads through to AwsImage when called.
		/// </summary>
		private class ImageItem : NSObject
		{
			public ImageItem(Amazon.EC2.Model.Image awsImage)
			{
				this.AwsImage = awsImage;
			}

			[Export("description")]
			public string Description
			{
				get
				{
					return this.AwsImage.Description;
				}
			}

			[Export("imageId")]
			public string ImageId
			{
				get
				{
					return this.AwsImage.ImageId;
				}
			}

			[Export("name")]
			public string Name
			{
				get
				{
					return this.AwsImage.Name;
				}
			}

			[Export("ownerId")]
			public string OwnerId
			{
				get
				{
					return this.AwsImage.OwnerId;
				}
			}

			public Amazon.EC2.Model.Image AwsImage { get; set; }
		}
	}
}
