/*
 * Backs a table cell for a transfer entry. WaykCustomCellViewController wraps designer outlets in
 * plain properties for the icon, name, info text, type image, progress indicator and button, so
 * callers fill a cell without touching outlets. Path and TransferType are stored values tied to no
 * control. The default constructor loads the WaykCustomCellViewController nib from the main
 * bundle.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	public partial class WaykCustomCellView : NSTableCellView
	{
		public WaykCustomCellView (IntPtr handle) : base (handle)
		{

		}

		[Export("initWithCoder:")]
		public WaykCustomCellView (NSCoder coder) : base (coder)
		{

		}
	}

	public partial class WaykCustomCellViewController : NSViewController
	{
		public NSImage Icon {
			get {
				return imgTransfer.Image;
			}

			set {
				imgTransfer.Image = value;
			}
		}
		public string Info {
			get {
				return lblTransferInfo.StringValue;
			}

			set {
				lblTransferInfo.StringValue = value;
			}
		}
		public string Name {
			get {
				return lblTransferName.StringValue;
			}

			set {
				lblTransferName.StringValue = value;
			}
		}
		public string Path { get; set; }
		public NSProgressIndicator Progress {
			get {
				return progressTransfer;
			}

			set {
				progressTransfer = value;
			}
		}
		/// <summary>
		/// StopTransfer exposes btnTransferOpenFinder, the same button that AwakeFromNib gives a
		/// folder image.
		/// </summary>
		public NSButton StopTransfer {
			get {
				return btnTransferOpenFinder;
			}

			set {
				btnTransferOpenFinder = value;
			}
		}
		public NSImage Type {
			get {
				return imgTransferType.Image;
			}

			set {
				imgTransferType.Image = value;
			}
		}
		public int TransferType { get; set; }

		public WaykCustomCellViewController (IntPtr handle) : base (handle)
		{

		}

		[Export("initWithCoder:")]
		public WaykCustomCellViewController (NSCoder coder) : base (coder)
		{
		}

		public WaykCustomCellViewController () : base("WaykCustomCellViewController", NSBundle.MainBundle)
		{

		}

		public new WaykCustomCellView View
		{
			get {
				return (WaykCustomCellView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Outlets are connected only after the nib loads, so the image is set here rather than
			// in a constructor.
			btnTransferOpenFinder.Image = ImageResources.GroupFolderLarge.ToNSImage();
		}

	}
}
