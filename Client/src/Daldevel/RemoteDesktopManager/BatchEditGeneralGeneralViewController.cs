/*
 * Controls the general batch-edit panel. It binds the image picker to the shared connection,
 * supplies the default images the picker offers, and lets the user choose groups for the
 * connection. ConnectionOverride has to be set before the nib awakes, because AwakeFromNib reads
 * the connection's image and type to build the image list. Group picking writes a semicolon-joined
 * list straight into ConnectionOverride.Group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	#region BatchEditGeneralGeneralViewController

	[Register("BatchEditGeneralGeneralViewController")]
	public class BatchEditGeneralGeneralViewController : BaseBatchEditGeneralViewController
	{
		#region Constructors
		public BatchEditGeneralGeneralViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralGeneralViewController(NSCoder coder) : base(coder)
		{
		}

		public BatchEditGeneralGeneralViewController() : base("BatchEditGeneralGeneralView", NSBundle.MainBundle)
		{
		}

		#endregion

		[Outlet]
		RDMImagePicker ipImage { get; set; }

		private bool _overrideClipboard;
		private bool _overrideDisplay;
		private bool _overrideGroup;
		private bool _overrideImage;

		void ReleaseDesignerOutlets()
		{
			if (ipImage != null)
			{
				ipImage.Dispose();
				ipImage = null;
			}
		}

		#region Override methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The picker's selection and enabled state follow the connection's
			// "connectionImageDictionary" and "enabled" keys. The null-conditional calls skip
			// binding when the outlet is not connected.
			ipImage?.Bind("selectedImageEntry", ConnectionOverride, "connectionImageDictionary", null);
			ipImage?.Bind("enabled", ConnectionOverride, "enabled", null);
			if (ipImage != null)
			{
				ipImage.AddDefaultImageList(GetDefaultImageList);

				// When the connection has no image yet, the picker shows the first default entry,
				// which is the plain default image. An empty list leaves the picker unchanged.
				if (ConnectionOverride.Image == null)
				{
					var images = GetDefaultImageList();
					if (images.Length > 0)
						ipImage.Image = (NSImage)images[0].Image;
				}
			}
		}
		#endregion

		/// <summary>
		/// Builds the picker's defaults, with the large default image for the connection's type and
		/// subtype first, followed by its coloured variants. With three variants the result has
		/// four entries and the plain default sits at index 0. With no default image the result is
		/// empty and no variants are looked up.
		/// </summary>
		private RDMImage[] GetDefaultImageList()
		{
			var defaultImage = Kernel.ImageService.GetDefaultLargeImage(ConnectionOverride.Connection.ConnectionType, ConnectionOverride.Connection.ConnectionSubType);

			if (defaultImage != null)
			{
				var images = new List<RDMImage>();
				images.Add(new RDMImage(defaultImage, null, null));
				var defaultColorImages = RDMImagePicker.GetDefaultColoredLargeImages(ConnectionOverride.Connection).ToArray();
				if (defaultColorImages != null)
					images.AddRange(defaultColorImages);

				return images.ToArray();
			}
			return new RDMImage[] { };
		}

		#region Actions
		[Export("overrideClipboard")]
		public bool OverrideClipboard
		{
			get { return _overrideClipboard; }
			private set
			{
				WillChangeValue("overrideClipboard");
				this._overrideClipboard = value;
				DidChangeValue("overrideClipboard");
			}
		}

		[Export("overrideDisplay")]
		public bool OverrideDisplay
		{
			get { return _overrideDisplay; }
			private set
			{
				WillChangeValue("overrideDisplay");
				this._overrideDisplay = value;
				DidChangeValue("overrideDisplay");
			}
		}

		[Export("overrideGroup")]
		public bool OverrideGroup
		{
			get { return _overrideGroup; }
			private set
			{
				WillChangeValue("overrideGroup");
				this._overrideGroup = value;
				DidChangeValue("overrideGroup");
			}
		}

		[Export("overrideImage")]
		public bool OverrideImage
		{
			get { return _overrideImage; }
			private set
			{
				WillChangeValue("overrideImage");
				this._overrideImage = value;
				DidChangeValue("overrideImage");
			}
		}

		[Action("butBrowseClick:")]
		void butBrowseClick(NSObject sender)
		{
			var ctrl = new SelectGroupController()
			{
				ShowSessionGroup = true,
				AllowsMultipleSelection = true
			};

			// Lists the private connections when that service is current, and the regular
			// connections otherwise.
			if (Kernel.PrivateConnectionService.IsCurrent)
				ctrl.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
			else
				ctrl.LoadConnectionList(Kernel.ConnectionService.Connections);

			// A cancelled sheet or an empty selection returns early and leaves the current Group
			// untouched.
			if (DialogHelper.RunSheetForController(ctrl) == System.Windows.Forms.DialogResult.Cancel
				|| ArrayUtils.IsNullOrEmpty(ctrl.SelectedNodes))
				return;

			string finalStr = string.Empty;
			foreach (var node in ctrl.SelectedNodes)
			{
				// Nodes with no parent are skipped, so a selected root adds nothing. The tags of
				// the other nodes are joined with ";", so tags "A\B" and "C" give "A\B;C". If only
				// roots are picked, Group becomes empty.
				if (node.ParentNode != null)
				{
					if (!string.IsNullOrEmpty(finalStr))
						finalStr += ";";
					finalStr += node.Tag.ToString();
				}
			}

			ConnectionOverride.Group = finalStr;
		}
		#endregion

		#region Properties

		public new BatchEditGeneralGeneralView View => (BatchEditGeneralGeneralView)base.View;
		#endregion
	}
	#endregion
}
