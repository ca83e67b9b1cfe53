/*
 * Lets the user pick reports from a dialog. On loading from the nib, the view model fills a
 * category tree model and a type array model, with types sorted by Text. The types array
 * controller shows only the types that the view model says can be displayed under the selected
 * category. Each change to the category tree's arranged objects makes it filter again and select
 * the first entry. Double-clicking a type presses the dialog's OK button. CurrentReport turns the
 * selected types into report descriptors.
 */
#region NamespaceDirectives

using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(ReportListViewController))]
	public class ReportListViewController : BaseViewController
	{
		#region Fields

		private string type;

		private readonly SimpleTreeModel categoriesModel = new SimpleTreeModel();

		private readonly ReportItemTypeListViewModel viewModel = new ReportItemTypeListViewModel();

		private readonly BaseArrayModel typesModel = new SimpleArrayModel();

		#endregion

		#region Construction

		public ReportListViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ReportListViewController(NSCoder coder)
			: base(coder)
		{
		}

		public ReportListViewController()
			: base(String.Empty, NSBundle.MainBundle)
		{
		}

		public ReportListViewController(string type)
		{
			this.type = type;
		}

		#endregion

		#region Base Class Override

		public new ReportListView View => (ReportListView)base.View;

		public override void AwakeFromNib()
		{
			// Load must come first, since the images, categories and types used below all come
			// from the view model.
			this.viewModel.Load();

			#region Types

			// ArrangeObjects reads the category selection and the view model through Container, so
			// it must be set before the type list is arranged.
			this.acTypes.Container = this;

			this.cvTypes.Images = this.viewModel.TypeImages;

			#endregion

			#region Categories

			this.ovCategories.Delegate = new CategoriesOutlineViewDelegate(this.viewModel.CategoryImages);

			#endregion

			this.cvTypes.OnDoubleClick += (_, __) => { this.ConfirmSelection(); };

			#region Populate models

			this.CategoriesModel.InsertObjects(this.viewModel.Categories.ToArray());

			var types = this.viewModel.Types.ToArray();

			// Orders types by ascending Text before they reach the array model, so the collection
			// view lists them in that order.
			Array.Sort(types, (x, y) => (int)x.Text.Compare(y.Text));

			this.TypesModel.InsertObjects(types);

			#endregion

			// Observing starts only after both models are filled, so ObserveValue reacts to later
			// changes of the category tree's arranged objects.
			this.CategoriesModel.AddObserver(this, (NSString)"arrangedObjects", 0, IntPtr.Zero);

			base.AwakeFromNib();

			// Performing with zero delay defers expanding and selecting to a later run-loop pass
			// instead of doing it during nib loading.
			this.PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0d);
		}

		#endregion

		#region Outlets

		[Outlet]
		private ReportTypesArrayController acTypes { get; set; }

		[Outlet]
		private SimpleCollectionView cvTypes { get; set; }

		[Outlet]
		private NSOutlineView ovCategories { get; set; }

		[Outlet]
		private NSTreeController tcCategories { get; set; }

		#endregion

		/// <summary>
		/// Each outlet is disposed only if set and then nulled, so a repeated call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (null != this.acTypes)
			{
				this.acTypes.Dispose();
				this.acTypes = null;
			}

			if (null != this.cvTypes)
			{
				this.cvTypes.Dispose();
				this.cvTypes = null;
			}

			if (null != this.ovCategories)
			{
				this.ovCategories.Dispose();
				this.ovCategories = null;
			}

			if (null != this.tcCategories)
			{
				this.tcCategories.Dispose();
				this.tcCategories = null;
			}
		}

		[Export("categoriesModel")]
		public SimpleTreeModel CategoriesModel => this.categoriesModel;

		public ReportDescriptor[] CurrentReport
		{
			get
			{
				// With nothing selected the result is an empty array, never null.
				if (!this.acTypes.SelectedObjects.Any())
				{
					return new ReportDescriptor[0];
				}

				var selection = new List<ReportDescriptor>();

				// Selected nodes without a ReportItem or without a descriptor are skipped, so the
				// result can be shorter than the selection.
				foreach (BindingNode currentNode in this.acTypes.SelectedObjects)
				{
					var reportItem = currentNode.GetContentObject<ReportItem>();

					if (null != reportItem)
					{
						if (null != reportItem.ReportDescriptor)
						{
							selection.Add(reportItem.ReportDescriptor);
						}
					}
				}

				return selection.ToArray();
			}
		}

		[Export("typesModel")]
		public BaseArrayModel TypesModel => this.typesModel;

		#region Methods

		[Export("initializeTree")]
		public void InitializeTree()
		{
			// Expanding every category first makes all of them visible as rows before row 0 is
			// selected.
			this.ovCategories.ExpandAll();

			// Selects the first row whenever at least one row exists.
			if (this.ovCategories.RowCount > 0)
			{
				this.ovCategories.SelectRow(0, false);
			}
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			// Only arrangedObjects changes of the category model are handled; other notifications
			// are ignored and not passed to the base class.
			if (ofObject == this.CategoriesModel && (string)keyPath == "arrangedObjects")
			{
				// Re-runs ArrangeObjects so the type list follows the current category.
				this.acTypes.RearrangeObjects();

				// -1 means no row is selected; the first row is then used so a category is always
				// chosen.
				if (this.ovCategories.SelectedRow == -1)
				{
					this.ovCategories.SelectRow(0, false);
				}

				// After each rearrangement, the first filtered type is selected, whatever was
				// selected before.
				this.acTypes.SelectionIndex = 0;
			}
		}

		public override bool Release()
		{
			// The observer is removed only when the base Release succeeds; otherwise false is
			// returned and observation continues.
			var result = base.Release();

			if (!result)
			{
				return false;
			}

			this.CategoriesModel.RemoveObserver(this, "arrangedObjects", IntPtr.Zero);

			return true;
		}

		private void ConfirmSelection()
		{
			this.DialogHost.OKButton.PerformClick(this);
		}

		#endregion

		#region Inner class
		private class CategoriesOutlineViewDelegate : NSOutlineViewDelegate
		{
			readonly ImageListIndexToImageTransformer transformer;

			public CategoriesOutlineViewDelegate(Daldevel.RemoteDesktopManager.Core.Graphics.ImageList il)
			{
				this.transformer = new ImageListIndexToImageTransformer(il);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// "TableCellIdentifier" must match a cell view identifier defined in the nib.
				var view = (NSTableCellView)outlineView.MakeView("TableCellIdentifier", this);
				view.TextField.Bind("value".ToNSString(), item, "Name", ObjectHelper.NSDictionaryEmpty);
				// The image binding passes the item's Image value through the transformer built
				// from the category image list.
				view.ImageView.Bind("value".ToNSString(), item, "Image", NSDictionary.FromObjectAndKey(this.transformer, AppkitConstants.NSValueTransformerBindingOption));
				return view;
			}
		}

		[Register(nameof(ReportTypesArrayController))]
		private class ReportTypesArrayController : NSArrayController
		{
			#region Construction

			public ReportTypesArrayController(IntPtr handle)
				: base(handle)
			{
			}

			#endregion

			#region Base Class Override

			public override NSObject[] ArrangeObjects(NSObject[] objects)
			{
				var compatibles = new List<BindingNode>();

				// With no category selected, an empty array is arranged, so no types are shown.
				var treeNode = (TreeNode)this.Container.CategoriesModel.SelectedObject;

				if (null == treeNode)
				{
					return base.ArrangeObjects(compatibles.ToArray());
				}

				var category = treeNode.GetContentObject<ReportItem>();

				foreach (BindingNode currentNode in objects)
				{
					var report = currentNode.GetContentObject<ReportItem>();

					// The view model decides for each type whether it belongs under the selected
					// category; rejected nodes are left out.
					if (this.Container.viewModel.CanDisplay(report, category))
					{
						compatibles.Add(currentNode);
					}
				}

				return base.ArrangeObjects(compatibles.ToArray());
			}

			#endregion

			#region Properties

			internal ReportListViewController Container { get; set; }

			#endregion
		}

		#endregion
	}
}
