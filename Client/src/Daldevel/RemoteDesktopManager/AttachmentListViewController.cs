/*
 * Lists the attachments of the current connection in an AppKit collection view whose content comes
 * from an NSArrayController, with an action bar for adding, editing, replacing, viewing, saving,
 * deleting, browsing history, toggling details and refreshing. Selection changes reach
 * ObserveValue through key-value observing and are copied into CurrentAttachmentItem. A binding
 * pushes that item into an embedded details controller shown in the split view's first pane.
 * RefreshData reloads the list through the attachment manager, rebuilds the array controller's
 * content and reselects an item by ID. LoadView registers the observers and the double-click
 * handler, and Release removes them.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using AppKit;
	using ObjCRuntime;
	using CoreGraphics;
	using Foundation;
	using System.Windows.Forms;
	using Client;
	using Business;
	using Properties;
	using Client.Scaffolds;

	[Register("AttachmentListViewController")]
	public partial class AttachmentListViewController : ConnectionModelViewController
	{
		public AttachmentListViewController(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public AttachmentListViewController(NSCoder coder) : base(coder)
		{

		}

		/// <summary>
		/// Loads the nib named after this class and stores the editable flag given by the caller.
		/// </summary>
		public AttachmentListViewController(bool isEditable) : base(nameof(AttachmentListViewController))
		{
			this.IsEditable = isEditable;
		}

		[Outlet]
		private NSArrayController acAttachments { get; set; }

		[Outlet]
		private global::Client.Controls.ActionBar actionBar { get; set; }

		[Outlet]
		private global::Client.AttachmentCollectionItem ciCollectionItem { get; set; }

		[Outlet]
		private global::Client.AttachmentCollectionView cvAttachments { get; set; }

		[Outlet]
		private NSView freAttachmentDetails { get; set; }

		[Outlet]
		private NSSplitView splitContainer { get; set; }

		/// <summary>
		/// Created with the controller. LoadView embeds its view in the first split pane, and
		/// Release releases it with this controller.
		/// </summary>
		private readonly AttachmentDetailsViewController attViewController = new AttachmentDetailsViewController(false);

		/// <summary>
		/// Height of the details view as designed, read in LoadView. ShowAttachmentDetails gives
		/// the first pane this height each time it opens.
		/// </summary>
		private nfloat attachmentHeight;

		/// <summary>
		/// False when no data source is set, so the attachment property is never read on null.
		/// </summary>
		[ExportAttribute("attachmentSupported")]
		public bool AttachmentSupported => Managers.ConnectionManager.DataSource != null && Managers.ConnectionManager.DataSource.Attachment.IsSupported;

		[ExportAttribute("attachmentHistorySupported")]
		public bool AttachmentHistorySupported => Managers.ConnectionManager.DataSource?.AttachmentHistorySupported ?? false;

		[ExportAttribute("canEditAttachments")]
		public bool CanEditAttachments
		{
			get
			{
				// Without a connection nothing can be edited. The security check is awaited
				// synchronously through Result, which blocks this thread until it completes.
				if (this.ConnectionModel?.Connection == null)
					return false;

				if (!Managers.SecurityManager.CanEdit(this.ConnectionModel.Connection).Result)
					return false;

				return Managers.AttachmentManager.CanAddEditDelete(this.ConnectionModel.Connection);
			}
		}

		private AttachmentItemModel currentAttachmentItem;
		[ExportAttribute("currentAttachmentItem")]
		public AttachmentItemModel CurrentAttachmentItem
		{
			get { return this.currentAttachmentItem; }
			set
			{
				// The will/did pair raises key-value notifications, so the details controller
				// bound in LoadView receives each new item.
				this.WillChangeValue("currentAttachmentItem");
				this.currentAttachmentItem = value;
				this.DidChangeValue("currentAttachmentItem");
			}
		}

		private bool isEditable;
		[ExportAttribute("isEditable")]
		public bool IsEditable
		{
			get { return this.isEditable; }
			// The setter raises no key-value notification, so bound views pick up a change only
			// when they next read the value.
			set { this.isEditable = value; }
		}

		public AttachmentListView View => (AttachmentListView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// One transformer instance serves all five bindings below. Each button's enabled state
			// follows the array controller's selectionIndexes through it, while the add button is
			// left unbound.
			var selectionTransformer = new HasSelectionTransformer();

			this.actionBar.AddActionButton(this, new Selector(nameof(butAddAttachmentClick)), NSImage.ImageNamed("NSAddTemplate"), UIResources.lblAddAttachment);
			this.actionBar.AddActionButton(this, new Selector(nameof(butEditAttachmentClick)), NSImage.ImageNamed("NSActionTemplate"), UIResources.lblEditAttachment).Bind(new NSString("enabled"), this.acAttachments, "selectionIndexes", NSDictionary.FromObjectAndKey(selectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			this.actionBar.AddActionButton(this, new Selector(nameof(butUpdateDocumentClick)), Properties.Resources.UpdateDocumentTemplate, UIResources.lblUpdateDocument).Bind(new NSString("enabled"), this.acAttachments, "selectionIndexes", NSDictionary.FromObjectAndKey(selectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			this.actionBar.AddActionButton(this, new Selector(nameof(butViewAttachmentClick)), Properties.Resources.ViewTemplate, UIResources.lblViewAttachment).Bind(new NSString("enabled"), this.acAttachments, "selectionIndexes", NSDictionary.FromObjectAndKey(selectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			this.actionBar.AddActionButton(this, new Selector(nameof(butSaveAsAttachmentClick)), Properties.Resources.SaveTemplate, UIResources.lblSaveAsAttachment).Bind(new NSString("enabled"), this.acAttachments, "selectionIndexes", NSDictionary.FromObjectAndKey(selectionTransformer, AppkitConstants.NSValueTransformerBindingOption));
			this.actionBar.AddActionButton(this, new Selector(nameof(butDeleteAttachmentClick)), NSImage.ImageNamed("NSRemoveTemplate"), UIResources.lblDeleteAttachment).Bind(new NSString("enabled"), this.acAttachments, "selectionIndexes", NSDictionary.FromObjectAndKey(selectionTransformer, AppkitConstants.NSValueTransformerBindingOption));

			// Checked once, when the nib wakes, so the history button exists only if the data
			// source supported history at that moment.
			if (this.AttachmentHistorySupported)
			{
				this.actionBar.AddActionButton((sender, e) =>
				{
					this.ViewAttachmentHistoryAsync();
				}, Properties.Resources.DeleteTemplate, UIResources.lblViewDeletedAttachments);
			}

			this.actionBar.AddActionButton((sender, e) =>
			{
				this.ToggleAttachmentDetails();
			}, Properties.Resources.OptionsTemplate, UIResources.lblViewAttachment);

			this.actionBar.AddActionButton((sender, e) =>
			{
				this.RefreshData();
			}, NSImage.ImageNamed("NSRefreshTemplate"), UIResources.lblRefresh);
		}

		public override void LoadView()
		{
			base.LoadView();

			// Reading View makes the details controller load its view, so its designed height is
			// captured before the view is resized or embedded.
			this.attachmentHeight = this.attViewController.View.Frame.Height;

			// Runs before the observers below are registered, so the first fill and selection do
			// not reach ObserveValue.
			this.RefreshData();

			// The first pane takes the details height before the details view is added, then
			// HideAttachmentDetails collapses it so the panel starts closed.
			this.splitContainer.Subviews[0].SetFrameSize(new CGSize(this.splitContainer.Subviews[0].Frame.Width, attachmentHeight));
			this.splitContainer.Subviews[0].AddSubview(this.attViewController.View);

			this.HideAttachmentDetails();

			this.splitContainer.Delegate = new SplitViewDelegate();
			// Binds the details controller's attachmentItemModel to currentAttachmentItem, which
			// is how a selection change reaches the details panel.
			this.attViewController.Bind("attachmentItemModel".ToNSString(), this, "currentAttachmentItem", ObjectHelper.NSDictionaryEmpty);

			// On estd abonn <20> deux <20>v<EFBFBD>nements

			// - 1) Lorsque l'utilisateur change de s<>lection axtive
			this.acAttachments.AddObserver(this, nameof(acAttachments), NSKeyValueObservingOptions.New, IntPtr.Zero);

			// - 2) Lorsque le user clic sur le s<>parateur pour r<>afficher l'espace du viewer
			this.splitContainer.AddObserver(this, "position", NSKeyValueObservingOptions.New, IntPtr.Zero);

			this.cvAttachments.OnDoubleClick += this.CvAttachments_DoubleClick;
		}

		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			// 1)
			if (keyPath == nameof(acAttachments) && control == this.acAttachments)
			{
				// With several items selected, only the first becomes current. An empty selection
				// sets it to null, which also empties the details panel through the binding.
				if (this.acAttachments.SelectedObjects.Length > 0)
					this.CurrentAttachmentItem = (AttachmentItemModel)this.acAttachments.SelectedObjects[0];
				else
					this.CurrentAttachmentItem = null;
			}
			// 2)
			else if (keyPath == "position" && control == this.splitContainer)
			{
				this.UpdateAttachmentDetailsVisibility();
			}
			else
			{
				// Notifications that match neither registration go to the base class.
				base.ObserveValue(keyPath, control, change, context);
			}
		}

		/// <summary>
		/// An explicit ID wins. Otherwise the current item's ID is kept, so a reload restores the
		/// same selection. When the connection model is null, the list is emptied and no selection
		/// is attempted.
		/// </summary>
		public void RefreshData(Guid? currentAttachmentID = null)
		{
			if (this.ConnectionModel == null)
			{
				this.RemoveAllAttachment();
				return;
			}

			var attachmentID = currentAttachmentID;

			using (Managers.DebugStopwatchManager.Create("RefreshData", true))
			{
				try
				{
					// The ID is read before RefreshView empties the controller, because emptying
					// it can change the selection and so the current item.
					if (!currentAttachmentID.HasValue && this.CurrentAttachmentItem != null)
						attachmentID = this.CurrentAttachmentItem.AttachmentItem.ID;

					var attachments = Managers.AttachmentManager.GetAttachments(this.ConnectionModel.Connection, this.ConnectionModel.Engine);

					this.RefreshView(attachments);
				}
				catch (Exception e)
				{
					// A failed load is logged without a message to the user and shows an empty
					// list.
					Managers.LogManager.LogSilentError(e);

					var attachments = new SortableBindingList<AttachmentItem>();
					this.RefreshView(attachments);
				}
			}

			// Runs after both the success and the failure path, outside the stopwatch scope.
			this.SelectCurrentAttachmentItem(attachmentID);
		}

		public override bool Release()
		{
			// If the base release declines, nothing is detached here and false is returned.
			if (!base.Release())
				return false;

			// The key paths must match the strings used in LoadView, or the observers stay
			// registered.
			if (this.acAttachments != null)
				this.acAttachments.RemoveObserver(this, nameof(this.acAttachments));

			if (this.splitContainer != null)
				this.splitContainer.RemoveObserver(this, "position");

			if (this.cvAttachments != null)
				this.cvAttachments.OnDoubleClick -= this.CvAttachments_DoubleClick;

			var vc = this.attViewController;
			if (vc != null)
				vc.Release();

			return true;
		}

		public void ToggleAttachmentDetails()
		{
			// Check for detail section collapse
			if (this.splitContainer.IsSubviewCollapsed(this.splitContainer.Subviews[0]))
				this.ShowAttachmentDetails();
			else
				this.HideAttachmentDetails();
		}

		[Action("butAddAttachmentClick:")]
		private void butAddAttachmentClick(NSObject sender)
		{
			var id = Managers.AttachmentManager.AddAttachment(this.ConnectionModel.Connection);

			// A null ID means nothing was added, so no reload takes place. Otherwise the new
			// attachment is selected after the reload.
			if (!id.HasValue)
				return;

			this.RefreshData(id);
		}

		private void UpdateAttachmentDetailsVisibility()
		{
			// Called when the split view's position changes, so the pane frames follow its
			// collapsed state.
			if (this.splitContainer.IsSubviewCollapsed(this.splitContainer.Subviews[0]))
				this.HideAttachmentDetails();
			else
				this.ShowAttachmentDetails();
		}

		private void CvAttachments_DoubleClick(object sender, EventArgs e)
		{
			this.ViewAttachmentAsync();
		}

		[Action("butDeleteAttachmentClick:")]
		private void butDeleteAttachmentClick(NSObject sender)
		{
			if (this.CurrentAttachmentItem == null)
				return;

			var result = Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteThisAttachmentX, this.CurrentAttachmentItem.Filename));

			if (result)
			{
				// After deletion, RefreshData tries to reselect the deleted item's ID, finds no
				// match and leaves the selection as it is.
				Managers.ConnectionManager.DataSource.Attachment.DeleteAttachment(this.CurrentAttachmentItem.AttachmentItem);
				this.RefreshData();
			}

		}

		[Action("butEditAttachmentClick:")]
		private void butEditAttachmentClick(NSObject sender)
		{
			if (this.CurrentAttachmentItem == null)
				return;

			using (var vc = new AttachmentViewController(this.CurrentAttachmentItem.AttachmentItem, false, ""))
			{
				// Anything but OK leaves without saving. The sheet's controller is disposed before
				// the save below runs.
				if (DialogHelper.RunSheetForController(vc) != DialogResult.OK)
					return;
			}

			Managers.GroupConnectionTypeManager.EnsureNonVirtualGroup(this.ConnectionModel.Connection);
			// The group goes through EnsureNonVirtualGroup before the attachment is saved, and the
			// list is then reloaded.
			Managers.ConnectionManager.DataSource.Attachment.SaveAttachment(this.CurrentAttachmentItem.AttachmentItem);
			this.RefreshData();
		}

		private void RefreshView(SortableBindingList<AttachmentItem> attachments)
		{
			// Every item is wrapped in a new model, so earlier model instances are dropped and
			// selection must be restored by ID, not by reference.
			this.RemoveAllAttachment();

			foreach (var item in attachments)
			{
				this.acAttachments.AddObject(new AttachmentItemModel(item));
			}
		}

		private void RemoveAllAttachment()
		{
			// The range covers all arranged objects. For an empty controller its length is zero
			// and nothing is removed.
			NSRange r = new NSRange(0, this.acAttachments.ArrangedObjects().Length);
			this.acAttachments.Remove(NSIndexSet.FromNSRange(r));
		}

		private void SelectCurrentAttachmentItem(Guid? attachmentID)
		{
			// With no ID the selection is cleared.
			if (!attachmentID.HasValue)
			{
				this.acAttachments.SelectionIndexes = new NSIndexSet();
				return;
			}

			// A linear scan by ID selects the first match. Without a match, the selection is left
			// unchanged.
			for (int arrIndex = 0; arrIndex < this.acAttachments.ArrangedObjects().Length; arrIndex++)
			{
				var model = (AttachmentItemModel)this.acAttachments.ArrangedObjects()[arrIndex];

				if (model != null && model.AttachmentItem.ID == attachmentID)
				{
					this.acAttachments.SelectionIndexes = new NSIndexSet((uint)arrIndex);
					break;
				}
			}
		}

		private void HideAttachmentDetails()
		{
			NSView detailView = (NSView)this.splitContainer.Subviews[0];
			NSView attachmentList = (NSView)this.splitContainer.Subviews[1];

			CGRect splitFrame = ((NSView)this.splitContainer).Frame;

			detailView.Hidden = true;
			// The details pane is hidden at zero height, and the list takes the split view's whole
			// frame.
			detailView.SetFrameSize(new CGSize(splitFrame.Width, 0));
			detailView.SetFrameOrigin(new CGPoint(0, 0));

			attachmentList.SetFrameSize(new CGSize(splitFrame.Width, splitFrame.Height));
			attachmentList.SetFrameOrigin(new CGPoint(0, 0));
		}

		private void ShowAttachmentDetails()
		{
			NSView setailView = (NSView)this.splitContainer.Subviews[0];
			NSView attachmentList = (NSView)this.splitContainer.Subviews[1];

			nfloat dividerWidth = this.splitContainer.DividerThickness;

			setailView.Hidden = false;
			setailView.SetFrameSize(new CGSize(attachmentList.Frame.Width, attachmentHeight));
			setailView.SetFrameOrigin(new CGPoint(0, 0));

			// The list gets what remains after the details pane and the divider. For example, a
			// split view 500 high with a divider of 1 and a details height of 120 gives a list 379
			// high at y 121.
			attachmentList.SetFrameSize(new CGSize(attachmentList.Frame.Width, ((NSView)this.splitContainer).Frame.Height - dividerWidth - attachmentHeight));
			attachmentList.SetFrameOrigin(new CGPoint(0, attachmentHeight + 1));
		}

		private void ViewAttachmentAsync()
		{
			// Without a selection, double-click and the view button do nothing.
			if (this.CurrentAttachmentItem == null)
				return;

			Managers.AttachmentManager.View(this.CurrentAttachmentItem.AttachmentItem);
		}

		[Action("butUpdateDocumentClick:")]
		private void butUpdateDocumentClick(NSObject sender)
		{
			if (this.CurrentAttachmentItem == null)
				return;

			var document = this.CurrentAttachmentItem.AttachmentItem.Document;
			var docType = document.DocumentType;
			var docFilename = document.ConnectionSubType;
			// The open panel's filter comes from the document's type together with its
			// ConnectionSubType value.
			var filter = Kernel.DocumentTypeService.GetFilter(document.DocumentType, docFilename);

			DialogHelper.ShowOpenPanel(filter, false, files =>
			{
				// Only the first picked file is used. An empty or cancelled pick changes nothing.
				if (files.Length > 0 && !string.IsNullOrEmpty(files[0]))
				{
					Kernel.UIService.ShowWaitProgress(MsgResources.SavingAttachment, () =>
					{
						// The file name is taken from the picked path, so /tmp/report.pdf is
						// stored as report.pdf, and the file is read from the full path while the
						// progress indicator shows.
						Managers.ConnectionManager.DataSource.Attachment.UpdateAttachment(this.CurrentAttachmentItem.AttachmentItem, Path.GetFileName(files[0]), null, files[0]);
					});

					this.RefreshData();
				}
			});
		}

		[Action("butViewAttachmentClick:")]
		private void butViewAttachmentClick(NSObject sender)
		{
			this.ViewAttachmentAsync();
		}

		private void ViewAttachmentHistoryAsync()
		{
			// Shows the history of the whole connection. The sheet's result is ignored and the
			// list reloads whatever the user did.
			var vc = new AttachmentViewHistoryViewController(this.ConnectionModel.Connection);
			var result = DialogHelper.RunSheetForController(vc);

			this.RefreshData();
		}

		[Action("butViewAttachmentHistoryClick:")]
		private void butViewAttachmentHistoryClick(NSObject sender)
		{
			// Unlike ViewAttachmentHistoryAsync, this passes the current item instead of the
			// connection.
			var vc = new AttachmentViewHistoryViewController(this.CurrentAttachmentItem);
			var result = DialogHelper.RunSheetForController(vc);

			this.RefreshData();
		}

		private void SaveToFile(string filename)
		{
			Managers.AttachmentManager.SaveToFile(this.CurrentAttachmentItem.AttachmentItem, filename, false);
		}

		/// <summary>
		/// Saves the selected attachment to the file the user picks, its own name offered.
		/// </summary>
		private void SaveAsAttachment()
		{
			var item = this.CurrentAttachmentItem?.AttachmentItem;
			if (item == null)
				return;

			// The panel opens as a sheet on this view's window and offers the attachment's own
			// file name. An empty returned name saves nothing.
			DialogHelper.ShowSavePanel(null, Path.GetFileName(item.Filename), true, true, fileName =>
			{
				if (!string.IsNullOrEmpty(fileName))
					this.SaveToFile(fileName);
			}, true, this.View.Window);
		}

		[Action("butSaveAsAttachmentClick:")]
		private void butSaveAsAttachmentClick(NSObject sender)
		{
			this.SaveAsAttachment();
		}

		/// <summary>
		/// Disposes each outlet that is still set and clears it, so it is never disposed twice.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.acAttachments != null)
			{
				this.acAttachments.Dispose();
				this.acAttachments = null;
			}

			if (this.actionBar != null)
			{
				this.actionBar.Dispose();
				this.actionBar = null;
			}

			if (this.ciCollectionItem != null)
			{
				this.ciCollectionItem.Dispose();
				this.ciCollectionItem = null;
			}

			if (this.cvAttachments != null)
			{
				this.cvAttachments.Dispose();
				this.cvAttachments = null;
			}

			if (this.freAttachmentDetails != null)
			{
				this.freAttachmentDetails.Dispose();
				this.freAttachmentDetails = null;
			}

			if (this.splitContainer != null)
			{
				this.splitContainer.Dispose();
				this.splitContainer = null;
			}
		}

		private class SplitViewDelegate : NSSplitViewDelegate
		{
			/// <summary>
			/// An empty effective rectangle gives the divider no area for mouse tracking, so the
			/// user cannot drag it.
			/// </summary>
			public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex)
			{
				return CGRect.Empty;
			}
		}
	}
}
