/*
 * Lets the user pick one credential entry from a tree loaded through a connection. The tree model
 * reaches the tree controller through the treeItems binding. A filter change refilters the model
 * and re-expands the outline, and the selected node's tag supplies the account and resource IDs
 * and names. AwakeFromNib configures the extra expand and collapse buttons, installs the cell
 * delegate and sort order, and defers tree loading. It also ties the OK button to having a
 * selection, through a binding and a selection observer that Release removes.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Clients;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectPMProEntryViewController")]
	public class SelectPMProEntryViewController : BaseViewController
	{
		readonly CredentialsConnection _connection;
		/// <summary>
		/// Created with the controller but configured in AwakeFromNib; AdditionalDialogControls
		/// hands both buttons to the dialog host.
		/// </summary>
		readonly NSButton _butCollapseAll = new NSButton();
		readonly NSButton _butExpendAll = new NSButton();

		readonly PMProServerTreeViewModel _model = new PMProServerTreeViewModel();

		public SelectPMProEntryViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectPMProEntryViewController(NSCoder coder) : base(coder)
		{
		}

		public SelectPMProEntryViewController(CredentialsConnection connection) : base("SelectPMProEntryViewController", NSBundle.MainBundle)
		{
			_connection = connection;
		}

		[Outlet]
		NSOutlineView ovEntryTree { get; set; }

		[Outlet]
		NSTreeController tcEntryTree { get; set; }

		[Export("treeItems")]
		public TreeList TreeItems => _model.TreeView;

		/// <summary>
		/// The setter refilters the model and expands every node so the matches are visible.
		/// Together with keyPathsForValuesAffectingTreeItems, the change notification also makes
		/// bindings on treeItems refresh.
		/// </summary>
		[Export("filter")]
		public string Filter
		{
			get => _model.Filter;
			set
			{
				WillChangeValue(nameof(Filter));
				_model.Filter = value;
				_model.FilterEntries();
				ovEntryTree.ExpandAll();
				DidChangeValue(nameof(Filter));
			}
		}
		
		/// <summary>
		/// These four properties return null when nothing is selected or the selected node's tag is
		/// not a credential.
		/// </summary>
		public string AccountID => SelectedPMCredential?.AccountID;
		
		public string AccountName => SelectedPMCredential?.AccountName;

		public string ResourceID => SelectedPMCredential?.ResourcesID;
		
		public string ResourceName => SelectedPMCredential?.ResourcesName;


		public new SelectPMProEntryView View => (SelectPMProEntryView) base.View;

		public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _butExpendAll, _butCollapseAll };

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_butExpendAll.Title = UIResources.butExpandAll;
			_butExpendAll.BezelStyle = NSBezelStyle.Rounded;
			_butExpendAll.Bordered = true;
			_butExpendAll.Font = NSFont.SystemFontOfSize(13);
			_butExpendAll.SetButtonType(NSButtonType.MomentaryPushIn);
			_butExpendAll.Activated += (s, e) => ovEntryTree.ExpandAll();

			_butCollapseAll.Title = UIResources.butCollapseAll;
			_butCollapseAll.BezelStyle = NSBezelStyle.Rounded;
			_butCollapseAll.Bordered = true;
			_butCollapseAll.Font = NSFont.SystemFontOfSize(13);
			_butCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
			_butCollapseAll.Activated += (s, e) => ovEntryTree.CollapseAll();

			ovEntryTree.Delegate = new ItemsTreeDataDelegate(_model.ImageList);

			// Sorts sibling nodes by the tag's sortOrder, using a localized, case-insensitive
			// comparison.
			tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("Tag.sortOrder", true, new Selector("localizedCaseInsensitiveCompare:")) };

			// A zero delay still defers InitializeTree to a later run loop pass, after this nib
			// setup has finished.
			PerformSelector(new Selector("initializeTree"), null, 0);
			
			// The not-nil transformer enables OK whenever the tree controller has any selection;
			// there is no dialog host when it is null.
			DialogHost?.OKButton.Bind("enabled", tcEntryTree, "selection", NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			// The observer narrows that rule: OK stays enabled only when the selected node's tag
			// is a credential.
			tcEntryTree.AddObserver(this, "selection", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		[Export("initializeTree")]
		public void InitializeTree()
		{
			// Without a connection the tree stays empty, but it is still expanded.
			if (_connection != null)
			{
                _model.LoadItemsInTreeView(_connection);
            }
			
			ovEntryTree.ExpandAll();
		}

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selection" && observedObject == tcEntryTree)
			{
				if (DialogHost != null)
				{
					DialogHost.OKButton.Enabled = SelectedPMCredential != null;
				}
			}
			else
			{
				base.ObserveValue(keyPath, observedObject, change, context);
			}
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			tcEntryTree.RemoveObserver(this, "selection");
		
			return true;
		}

		/// <summary>
		/// Tells key-value observing that treeItems depends on Filter, so a Filter change also
		/// notifies observers of treeItems.
		/// </summary>
		[Export("keyPathsForValuesAffectingTreeItems")]
		public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
		{
			return new NSSet("Filter");
		}

		public PMProCredentialInfo SelectedPMCredential
		{
			get
			{
				// Only the first selected object counts, even if several are selected.
				if (tcEntryTree.SelectedObjects.Length > 0)
				{
					if (tcEntryTree.SelectedObjects[0] is ITreeListNode item)
					{
						return item.Tag as PMProCredentialInfo;
					}
				}

				return null;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (tcEntryTree != null)
			{
				tcEntryTree.Dispose();
				tcEntryTree = null;
			}

			if (ovEntryTree != null)
			{
				ovEntryTree.Dispose();
				ovEntryTree = null;
			}
		}

		#region ItemsTreeDataDelegate

		/// <summary>
		/// Supplies outline cells whose text and icon are bound to each node's tag.
		/// </summary>
		sealed class ItemsTreeDataDelegate : NSOutlineViewDelegate
		{
			readonly ImageListIndexToImageTransformer _imageListIndexToImageTransformer;
			
			public ItemsTreeDataDelegate(ImageList imageList)
			{
				_imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			/// <summary>
			/// Reuses the "ItemView" cell from the outline and binds its text to Tag.Name. It binds
			/// the icon to Tag.ImageIndex, with the transformer turning that index into an image
			/// from the model's image list.
			/// </summary>
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				var view = (NSTableCellView) outlineView.MakeView("ItemView", this);
				
				view.TextField.Bind("objectValue", item, "Tag.Name", ObjectHelper.NSDictionaryEmpty);
				view.ImageView.Bind("objectValue", item, "Tag.ImageIndex", NSDictionary.FromObjectAndKey(_imageListIndexToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));

				return view;
			}
		}

		#endregion
	}
}
