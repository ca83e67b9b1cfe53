/*
 * Shows thumbnails of open embedded connections in a collection view and lets the user focus,
 * disconnect or log off those connections. ThumbnailCollectionView links each item's view back to
 * its item so that a right-click selects it, and it raises OnDoubleClick, which the controller
 * turns into focusing that connection. The controller fills acThumbnail with ThumbnailInfoModel
 * wrappers built from ThumbnailManager, and a 5-second timer then updates only the images of the
 * existing models, which keeps the selection. Each model's IsSelected setter calls back into the
 * controller to recompute CanUseBatchLogOff, which is bound to the log-off button. Nothing loads
 * while IsOpened is false; SetupThumbnailsView sets it and Close clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ThumbnailCollectionItem")]
	public class ThumbnailCollectionItem : NSCollectionViewItem
	{
		#region Fields

		private string identifier;

		#endregion

		#region Override
		public ThumbnailCollectionItem(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ThumbnailCollectionItem(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Identifier is held in a plain field, so it returns whatever was last set, or null before
		/// any set.
		/// </summary>
		[Export("identifier")]
		public override string Identifier
		{
			get
			{
				return this.identifier;
			}

			set
			{
				this.identifier = value;
			}
		}

		#endregion

		#region Methods

		private ThumbnailCollectionItemView ThumbnailCollectionItemView
		{
			get
			{
				return this.View as ThumbnailCollectionItemView;
			}
		}

		/// <summary>
		/// The item's view must be a ThumbnailCollectionItemView. Each call adds the handler again,
		/// so calling this twice on one item makes a right-click report that item twice.
		/// </summary>
		public void SetRightClickEvent(Action<ThumbnailCollectionItem> rightClick)
		{
			this.ThumbnailCollectionItemView.RepresentedObject = this;
			this.ThumbnailCollectionItemView.OnRightClick += rightClick;
		}


		#endregion
	}

	[Register("ThumbnailCollectionItemView")]
	public class ThumbnailCollectionItemView : NSView
	{
		#region Properties

		public event Action<ThumbnailCollectionItem> OnRightClick;

		public ThumbnailCollectionItem RepresentedObject { get; set; }

		#endregion

		#region Override

		public ThumbnailCollectionItemView(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithFrame:")]
		public ThumbnailCollectionItemView(CGRect frameRect) : base(frameRect)
		{
		}

		[Export("initWithCoder:")]
		public ThumbnailCollectionItemView(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The handler is raised before the base handling, and only when both a handler and an
		/// owning item are attached.
		/// </summary>
		public override void RightMouseDown(NSEvent theEvent)
		{
			if (this.OnRightClick != null && this.RepresentedObject != null)
			{
				this.OnRightClick(this.RepresentedObject);
			}
			base.RightMouseDown(theEvent);
		}

		#endregion
	}

	[Register("ThumbnailCollectionView")]
	public class ThumbnailCollectionView : NSCollectionView
	{
		#region Properties

		public event EventHandler OnDoubleClick;

		#endregion

		#region Override

		public ThumbnailCollectionView(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithFrame:")]
		public ThumbnailCollectionView(CGRect frameRect) : base(frameRect)
		{
		}

		[Export("initWithCoder:")]
		public ThumbnailCollectionView(NSCoder coder) : base(coder)
		{
		}

		public override void MouseDown(NSEvent theEvent)
		{
			// The base runs first, so the click has updated the selection before OnDoubleClick
			// handlers read it.
			base.MouseDown(theEvent);

			if (theEvent.ClickCount > 1)
			{
				if (this.OnDoubleClick != null)
					this.OnDoubleClick(this, EventArgs.Empty);
			}
		}

		public override NSCollectionViewItem NewItemForRepresentedObject(NSObject obj)
		{
			// The base creates the item from the prototype, so the prototype must be a
			// ThumbnailCollectionItem for SetRightClickEvent to be reachable.
			ThumbnailCollectionItem item = base.NewItemForRepresentedObject(obj) as ThumbnailCollectionItem;
			item.SetRightClickEvent(this.OnCollectionItemRightClick);
			return item;
		}

		/// <summary>
		/// Replaces the selection with the index of the first Content entry that equals the item's
		/// represented object; for example, right-clicking the third thumbnail sets
		/// SelectionIndexes to {2}. If nothing matches, the selection is left unchanged.
		/// </summary>
		private void OnCollectionItemRightClick(ThumbnailCollectionItem item)
		{
			if (item == null)
				return;

			for (int i = 0; i < this.Content.Length; i++)
			{
				if (this.Content[i] == item.RepresentedObject)
				{
					this.SelectionIndexes = new NSIndexSet((nuint)i);
					break;
				}
			}
		}

		#endregion
	}

	[Register("EmbeddedThumbnailView")]
	public class EmbeddedThumbnailView : BaseView
	{
		public EmbeddedThumbnailView(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedThumbnailView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("EmbeddedThumbnailViewController")]
	public class EmbeddedThumbnailViewController : BaseEmbeddedViewController
	{
		#region Fields

		private bool canUseBatchLogOff;

		private System.Timers.Timer refreshTimer;

		#endregion

		#region Properties

		public bool IsOpened { get; set; } = false;

		#endregion

		#region Override

		public EmbeddedThumbnailViewController(ConnectionEngine engine) : base(engine, null, "EmbeddedThumbnailView")
		{
		}

		public new EmbeddedThumbnailView View
		{
			get
			{
				return (EmbeddedThumbnailView)base.View;
			}
		}

		/// <summary>
		/// The Will/DidChangeValue pair notifies KVO, which is what lets the bound log-off button's
		/// enabled state follow this value.
		/// </summary>
		[Export("canUseBatchLogOff")]
		private bool CanUseBatchLogOff
		{
			get
			{
				return this.canUseBatchLogOff;
			}

			set
			{
				this.WillChangeValue("canUseBatchLogOff");
				this.canUseBatchLogOff = value;
				this.DidChangeValue("canUseBatchLogOff");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// System.Timers.Timer raises Elapsed off the main thread, which is why TimerElapsed
			// marshals its UI work through Kernel.UIService.
			this.refreshTimer = new System.Timers.Timer(5000);

			var buttonDisconnect = this.bar.AddActionButton(this.butLogOffAll_Click, Resources.LogOffTemplate, UIResources.lblLogOff);
			this.bar.AddActionButton(this.butRefresh_Click, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.lblRefresh);

			buttonDisconnect.Bind("enabled", this, "self.canUseBatchLogOff", null);
			this.cViewThumbnails.OnDoubleClick += this.CViewThumbnails_OnDoubleClick;

			// This returns at once unless IsOpened is already true; in practice the list is filled
			// by SetupThumbnailsView.
			this.RefreshThumbnails();

			this.refreshTimer.Elapsed += this.TimerElapsed;
			// The timer starts even while the view is closed; TimerElapsed then runs once and does
			// not restart it until SetupThumbnailsView does.
			this.refreshTimer.Start();
		}

		public void CheckForBatchLogOff()
		{
			var objects = this.acThumbnail.ArrangedObjects();

			List<ThumbnailInfoModel> list = new List<ThumbnailInfoModel>();

			foreach (var item in objects)
			{
				if (item is ThumbnailInfoModel model)
				{
					list.Add(model);
				}
			}

			// Looks only at IsSelected, so the button can be enabled by selected non-RDP items
			// that butLogOffAll_Click will later skip.
			this.CanUseBatchLogOff = list.Any(m => m.IsSelected);
		}

		public override void Close()
		{
			base.Close();

			this.IsOpened = false;
			this.refreshTimer.Stop();
			UIManager.FrmMain.SetThumbnailState();
		}

		[Export("menuWillOpen:")]
		new public void MenuWillOpen(NSMenu menu)
		{
		}

		public new void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
		{
		}

		/// <summary>
		/// Builds new model objects on every call, so each item's IsSelected flag and the array
		/// controller's selection start over. CanLogOff is true only for items shown by an
		/// EmbeddedFreeRDPAPIViewController.
		/// </summary>
		public void RefreshThumbnails()
		{
			if (this.View == null)
				return;

			if (!this.IsOpened)
				return;

			var data = ThumbnailManager.GetThumbnails(325, 256);
			var items = new NSMutableArray();

			foreach (var item in data)
			{
				var isRdp = item.Controller is EmbeddedFreeRDPAPIViewController;
				items.Add(new ThumbnailInfoModel(item, isRdp, this));
			}

			this.acThumbnail.Content = items;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			this.refreshTimer.Stop();
			this.refreshTimer.Elapsed -= this.TimerElapsed;

			this.cViewThumbnails.OnDoubleClick -= this.CViewThumbnails_OnDoubleClick;

			return true;
		}

		public void SetupThumbnailsView()
		{
			// IsOpened must be set before RefreshThumbnails, which returns early otherwise; the
			// timer is then restarted.
			this.IsOpened = true;
			this.RefreshThumbnails();
			SetTimer();
		}

		#endregion

		#region Outlets

		[Outlet]
		private NSArrayController acThumbnail { get; set; }

		[Outlet]
		private Client.Controls.ActionBar bar { get; set; }

		[Outlet]
		private ThumbnailCollectionView cViewThumbnails { get; set; }

		#endregion

		#region Actions

		[Action("butDisconnect_Click:")]
		private void butDisconnect_Click(NSObject sender)
		{
			// Acts on the first selected thumbnail only, then rebuilds the whole list.
			if (ArrayUtils.IsNullOrEmpty(this.acThumbnail.SelectedObjects))
				return;

			var item = this.acThumbnail.SelectedObjects[0];
			if (!(item is ThumbnailInfoModel model))
				return;

			var container = EmbeddedViewManager.GetFormConnectionContainer(model.View.Connection);
			if (container == null)
				return;

			EmbeddedViewManager.Close(container);
			this.RefreshThumbnails();
		}

		[Action("butLogOff_Click:")]
		private void butLogOff_Click(NSObject sender)
		{
			if (ArrayUtils.IsNullOrEmpty(this.acThumbnail.SelectedObjects))
				return;

			var item = this.acThumbnail.SelectedObjects[0];
			if (!(item is ThumbnailInfoModel model))
				return;

			LogOffManager.LogOffConnection(model.View.Connection);
			this.RefreshThumbnails();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Collects the models that are both flagged IsSelected and CanLogOff; for example, three
		/// thumbnails with two flagged, one of them non-RDP, pass a single controller. An empty
		/// array is still handed to LogOff when none qualify.
		/// </summary>
		private void butLogOffAll_Click(object sender, EventArgs args)
		{
			var list = new List<BaseEmbeddedViewController>();

			var objects = this.acThumbnail.ArrangedObjects();
			if (ArrayUtils.IsNullOrEmpty(objects))
				return;

			foreach (var item in objects)
			{
				if (!(item is ThumbnailInfoModel model))
					continue;

				if (!model.CanLogOff || !model.IsSelected)
					continue;

				list.Add(model.View);
			}

			LogOffManager.LogOff(list.ToArray());

			this.RefreshThumbnails();
		}

		private void butRefresh_Click(object sender, EventArgs args)
		{
			this.RefreshThumbnailsImage();
		}

		private void CViewThumbnails_OnDoubleClick(object sender, EventArgs e)
		{
			if (ArrayUtils.IsNullOrEmpty(this.acThumbnail.SelectedObjects))
				return;

			var item = this.acThumbnail.SelectedObjects[0];
			if (!(item is ThumbnailInfoModel model))
				return;

			// Looks up the selected connection's container, then focuses the embedded view that
			// belongs to that container.
			var container = EmbeddedViewManager.GetFormConnectionContainer(model.View.Connection);
			if (container == null)
				return;

			EmbeddedViewManager.FocusEmbeddedView(c => ((IFormConnectionContainer)c).EmbeddedView == container.EmbeddedView);
		}

		/// <summary>
		/// We can't just reload our NSCollectionView because we loose our selected index. We have to update the images only.
		/// </summary>
		private void RefreshThumbnailsImage()
		{
			if (!this.IsOpened)
				return;

			var info = ThumbnailManager.GetThumbnails(325, 256);
			var thumbnailInfoModels = new List<ThumbnailInfoModel>();

			var objects = this.acThumbnail.ArrangedObjects();
			foreach (var item in objects)
			{
				if (item is ThumbnailInfoModel model)
				{
					thumbnailInfoModels.Add(model);
				}
			}

			// Models are matched to fresh thumbnails by connection ID. Thumbnails without a model
			// are skipped, so new connections appear only after a full RefreshThumbnails, and
			// models without a thumbnail keep their old image.
			foreach (var thumbnail in info)
			{
				var model = thumbnailInfoModels.FirstOrDefault(m => m.View.Connection.ID == thumbnail.Controller.ConnectionResult.Connection.ID);
				if (model == null)
					continue;

				// The CGImage is disposed once the NSImage has been built from it.
				using (var cgImage = thumbnail.Image.ToImage())
				{
					model.ThumbnailImage = new NSImage(cgImage, new CGSize(425f, 256f));
				}
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (this.acThumbnail != null)
			{
				this.acThumbnail.Dispose();
				this.acThumbnail = null;
			}

			if (this.bar != null)
			{
				this.bar.Dispose();
				this.bar = null;
			}

			if (this.cViewThumbnails != null)
			{
				this.cViewThumbnails.Dispose();
				this.cViewThumbnails = null;
			}
		}

		private void SetTimer()
		{
			this.refreshTimer.Start();
		}

		/// <summary>
		/// The timer is stopped first so a slow refresh cannot overlap the next tick, and it is
		/// restarted only while the view stays open.
		/// </summary>
		private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			this.refreshTimer.Stop();
			Kernel.UIService.Invoke(() => this.RefreshThumbnailsImage());
			if (this.IsOpened)
				this.refreshTimer.Start();
		}
		#endregion

		#region ThumbnailInfoModel

		/// <summary>
		/// Expose to the NSCollectionView. We can't use the ThumbnailInfo model.
		/// </summary>
		private class ThumbnailInfoModel : NSObject
		{
			private readonly EmbeddedThumbnailViewController controller;
			private readonly ThumbnailInfo info;
			private readonly bool isRDP;
			/// <summary>
			/// The model's own check flag, separate from the array controller's selection and read
			/// by the batch log-off logic.
			/// </summary>
			private bool isSelected;
			private NSImage thumbnailImage;

			public ThumbnailInfoModel(ThumbnailInfo info, bool isRDP, EmbeddedThumbnailViewController controller)
			{
				this.info = info;
				this.isRDP = isRDP;
				this.controller = controller;

				using (var cgImage = this.info.Image.ToImage())
				{
					this.ThumbnailImage = new NSImage(cgImage, new CGSize(425f, 256f));
				}
			}

			[Export("canLogOff")]
			public bool CanLogOff
			{
				get { return this.isRDP; }
			}

			[Export("isSelected")]
			public bool IsSelected
			{
				get
				{
					return this.isSelected;
				}

				set
				{
					this.WillChangeValue("isSelected");
					this.isSelected = value;
					this.DidChangeValue("isSelected");
					// Every change rescans all arranged objects to refresh the batch log-off
					// button's state.
					this.controller.CheckForBatchLogOff();
				}
			}

			[Export("thumbnailImage")]
			public NSImage ThumbnailImage
			{
				get
				{
					return this.thumbnailImage;
				}

				set
				{
					this.WillChangeValue("thumbnailImage");
					this.thumbnailImage = value;
					this.DidChangeValue("thumbnailImage");
				}
			}

			public BaseEmbeddedViewController View
			{
				// Returns null when the controller is not a BaseEmbeddedViewController, yet
				// callers read View.Connection directly.
				get { return this.info.Controller as BaseEmbeddedViewController; }
			}

			[Export("title")]
			private string Title
			{
				// Falls back to an empty string when any link in the chain is null.
				get { return this.info?.Controller?.ConnectionResult?.Connection?.Name ?? string.Empty; }
			}
		}
		#endregion
	}
}
