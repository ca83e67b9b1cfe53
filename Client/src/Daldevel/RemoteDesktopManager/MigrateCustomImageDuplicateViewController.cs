/*
 * Asks the user what to do with one custom image that already exists in the system vault during
 * migration. The image is shown beside a notice, followed by three 420-wide buttons. Each button
 * stores its matching ImageMigrationHelper.EImageDuplicateAction value in Result and closes the
 * dialog through DialogHost. The standard OK and Cancel buttons are hidden, so these three buttons
 * are the only actions offered. An apply-to-all checkbox is bound to ApplyToAll.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class MigrateCustomImageDuplicateViewController : BaseViewController
	{
		private readonly string destinationFolder;
		private readonly Image image;
		private bool applyToAll;
		private HeaderView headerView;
		private readonly NSButton chkApplyToAll = new NSButton();
		/// <summary>
		/// Stays -1 if the dialog closes without one of the three buttons being pressed; otherwise
		/// it holds the enum value cast to int.
		/// </summary>
		public int Result { get; set; } = -1;

		public override IEnumerable<NSControl> AdditionalDialogControls => new[]
		{
			this.chkApplyToAll
		};

		[Export("applyToAll")]
		public bool ApplyToAll
		{
			get => this.applyToAll;
			set
			{
				this.WillChangeValue("applyToAll");
				this.applyToAll = value;
				this.DidChangeValue("applyToAll");
			}
		}

		public MigrateCustomImageDuplicateViewController(Image image, string destinationFolder)
			: base()
		{
			this.image = image;
			this.destinationFolder = destinationFolder;
		}

		public override void LoadView()
		{
			base.LoadView();

			// Kept in a field because BuildUIGrid embeds the grid beneath it, so the header must
			// be created and embedded before the grid is built.
			this.headerView = new HeaderView();
			this.headerView.TranslatesAutoresizingMaskIntoConstraints = false;
			this.headerView.Title = UIResources.gbMigrateCustomImages;
			this.headerView.Image = ImageResources.DashboardMigrateCustomImagesLarge;
			this.headerView.EmbedUnder(this.View);

			var grid = this.BuildUIGrid();
			var size = grid.GetMinimumSize();
			// Height gets 75 points beyond the grid's minimum, leaving room for the header above
			// it.
			this.View.PreferredSize = new CoreGraphics.CGSize(size.Width, size.Height + 75);

			this.chkApplyToAll.SetButtonType(NSButtonType.Switch);
			this.chkApplyToAll.Title = UIResources.lblApplyToAllDuplicates;
			// Binding keeps ApplyToAll in step with the checkbox through the exported key.
			this.chkApplyToAll.Bind("value", this, "applyToAll", null);

			if (this.DialogHost != null)
			{
				// With both standard buttons hidden, the dialog is closed only through the action
				// buttons' handlers.
				this.DialogHost.OKButton.Hidden = true;
				this.DialogHost.CancelButton.Hidden = true;
			}
		}

		private UIGrid.UIGrid BuildUIGrid()
		{
			var grid = new Daldevel.UIGrid.UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);

			// The image is cast to NSImage and drawn at 95 inside a 100-high row; the label's
			// 38-point top padding pushes it down beside the image.
			var customImageFiledCell = new UIImageCell((NSImage)this.image, 95);
			customImageFiledCell.TopPadding = 1;
			var customImageLabelCell = new UILabelCell(MsgResources.TheFollowingImageAlreadyExistsInTheSystemVault, false);
			customImageLabelCell.TopPadding = 38;
			box.CreateRow(100, customImageFiledCell, customImageLabelCell);

			var butUseInSystemVault = new UIButtonCell(MsgResources.UseImageAlreadyInTheSystemVault, 420, false);
			EventSubscriptionHandler.RegisterEventHandler(this.ButUseImage_Click, eventHandler => butUseInSystemVault.NativeButton.Activated += eventHandler, eventHandler => butUseInSystemVault.NativeButton.Activated -= eventHandler);
			box.CreateStandardRow(butUseInSystemVault);

			var butCreateCopyDuplicate = new UIButtonCell(string.Format(MsgResources.CreateCopyIn, this.destinationFolder), 420, false);
			EventSubscriptionHandler.RegisterEventHandler(this.ButCreateCopy_Click, eventHandler => butCreateCopyDuplicate.NativeButton.Activated += eventHandler, eventHandler => butCreateCopyDuplicate.NativeButton.Activated -= eventHandler);
			box.CreateStandardRow(butCreateCopyDuplicate);

			var butIgnore = new UIButtonCell(MsgResources.IgnoreThisImage, 420, false);
			EventSubscriptionHandler.RegisterEventHandler(this.ButIgnore_Click, eventHandler => butIgnore.NativeButton.Activated += eventHandler, eventHandler => butIgnore.NativeButton.Activated -= eventHandler);
			box.CreateStandardRow(butIgnore);

			grid.EmbedUnder(this.View, this.headerView);

			return grid;
		}

		/// <summary>
		/// Result is set before Close so the chosen value is already in place when the dialog
		/// closes.
		/// </summary>
		private void ButCreateCopy_Click(object sender, EventArgs e)
		{
			this.Result = (int)ImageMigrationHelper.EImageDuplicateAction.CreateCopy;
			this.DialogHost.Close();
		}

		private void ButIgnore_Click(object sender, EventArgs e)
		{
			this.Result = (int)ImageMigrationHelper.EImageDuplicateAction.Ignore;
			this.DialogHost.Close();
		}

		private void ButUseImage_Click(object sender, EventArgs e)
		{
			this.Result = (int)ImageMigrationHelper.EImageDuplicateAction.UseImageAlreadyInTheSystemVault;
			this.DialogHost.Close();
		}
	}
}
