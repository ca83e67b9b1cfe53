/*
 * Lets the user pick one batch or refactoring action, with a category outline filtering an action
 * collection. AwakeFromNib fills both models from the loaded list model and observes the category
 * selection. Each selection change re-arranges the actions controller, which keeps only actions
 * that CanDisplay allows for that category; refactorings are also checked against the connection
 * source. OK stays disabled until an action is chosen, and Release must remove the observer that
 * AwakeFromNib added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Mac;
using Client.Scaffolds;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	public partial class BatchActionSelectionViewController : BaseViewController
	{
		//constructors
		public BatchActionSelectionViewController (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public BatchActionSelectionViewController (NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The source is wrapped in ConnectionControlStates, and ArrangeObjects passes that wrapper
		/// when deciding whether a refactoring action may be shown.
		/// </summary>
		public BatchActionSelectionViewController (IConnectionSource source) : base ("BatchActionSelectionView", NSBundle.MainBundle)
		{
			this.source = new ConnectionControlStates (source);
		}
		//end constructors

		readonly BatchActionsListViewModel actionsListViewModel = new BatchActionsListViewModel ();
		/// <summary>
		/// Backs the action collection through the key actionsModel; ActionsArrayController decides
		/// which of its items are visible.
		/// </summary>
		readonly SimpleArrayModel actionsModel = new SimpleArrayModel ();
		readonly SimpleTreeModel categoriesModel = new SimpleTreeModel ();
		readonly ConnectionControlStates source;

		[Outlet]
		ActionsArrayController acActions {
			get;
			set;
		}

		[Outlet]
		SimpleCollectionView cvActions {
			get;
			set;
		}

		[Outlet]
		HeaderView headerView {
			get;
			set;
		}

		[Outlet]
		NSOutlineView ovCategories {
			get;
			set;
		}

		[Outlet]
		NSTreeController tcCategories {
			get;
			set;
		}

		[Export ("actionsModel")]
		public BaseArrayModel ActionsModel => actionsModel;

		/// <summary>
		/// Reads only the first selected item. A BaseBatchActionModel yields its BaseBatchAction
		/// and a RefactoringActionModel yields its RefactoringAction. No selection, a
		/// non-BindingNode item or any other content yields null, which disables OK and blocks both
		/// OK and double-click.
		/// </summary>
		public object Action {
			get {
				if (!acActions.SelectedObjects.Any ())
					return null;

				BindingNode node = acActions.SelectedObjects [0] as BindingNode;
				if (node == null)
					return null;

				BaseBatchActionModel action = node.ContentObject as BaseBatchActionModel;
				if (action != null)
					return action.BaseBatchAction;

				BatchActionsListViewModel.RefactoringActionModel refactoringction = node.ContentObject as BatchActionsListViewModel.RefactoringActionModel;
				return refactoringction?.RefactoringAction;
			}
		}

		[Export ("categoriesModel")]
		public SimpleTreeModel CategoriesModel => categoriesModel;

		public new BatchActionSelectionView View => (BatchActionSelectionView) base.View;

		public override void AwakeFromNib ()
		{
			// Loaded first because the images, categories and actions used below all come from the
			// list model.
			actionsListViewModel.Load ();

			headerView.Title = UIResources.FrmBatchActionSelection_WizardTitle;
			headerView.Image = ImageResources.RibbonEditBatchActionLarge;

			// ArrangeObjects and CanOk reach the category selection, the list model and the source
			// through this back reference, so it must be set before any rearrangement.
			acActions.Container = this;
			cvActions.Images = actionsListViewModel.ActionImages;
			ovCategories.Delegate = new BatchActionCategoriesOutlineViewDelegate (actionsListViewModel.CategoryImages);
			cvActions.OnDoubleClick += CvActions_OnDoubleClick;

			// OK is enabled only while canOk is true, and canOk is re-evaluated whenever
			// selectionIndexes changes.
			DialogHost.OKButton.Bind (new NSString ("enabled"), acActions, "canOk", new NSDictionary());


			CategoriesModel.InsertObjects (actionsListViewModel.Categories.ToArray ());

			var actions = actionsListViewModel.Actions.ToArray ();
			// Actions are listed by their text, compared literally as NSString compares.
			Array.Sort (actions, (c, cc) => string.CompareOrdinal (c.Text, cc.Text));
			ActionsModel.InsertObjects (actions);

			CategoriesModel.AddObserver (this, new NSString ("selectedObjects"), (NSKeyValueObservingOptions)0, IntPtr.Zero);
			base.AwakeFromNib ();

			// Runs InitializeTree on a later run loop pass with zero delay instead of inline,
			// after the base wake-up has run.
			PerformSelector (new ObjCRuntime.Selector ("initializeTree"), null, 0);
		}

		[Export ("initializeTree")]
		public void InitializeTree ()
		{
			ovCategories.ExpandAll ();
		}

		/// <summary>
		/// On a category selection change, the actions are filtered again. If no category row is
		/// selected (-1), the first row is selected, and then the first visible action is selected
		/// so that OK can enable without a click.
		/// </summary>
		public override void ObserveValue (NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			if (control == CategoriesModel) {
				if ((string)keyPath == "selectedObjects") {
					acActions.RearrangeObjects ();

					if (ovCategories.SelectedRow == -1) {
						ovCategories.SelectRow (0, false);
					}

					acActions.SelectionIndex = 0;
				}
			}
		}

		//begin dialog override
		public override bool OnBeforeOKClick ()
		{
			if (!base.OnBeforeOKClick ())
				return false;

			// Base validation runs first; a missing or unrecognised selection shows an error and
			// keeps the dialog open.
			if (Action == null) {
				Kernel.UIService.ShowErrorMessage (MsgResources.PleaseSelectASpecialAction);
				return false;
			}

			return true;
		}

		public override bool Release ()
		{
			if (!base.Release ())
				return false;

			// Balances the AddObserver in AwakeFromNib; it is skipped when the base refuses to
			// release.
			CategoriesModel.RemoveObserver (this, "selectedObjects", IntPtr.Zero);
			return true;
		}
		//end dialog override

		void ButApply ()
		{
			if (Action != null)
				DialogHost.Close (System.Windows.Forms.DialogResult.OK);
		}

		void CvActions_OnDoubleClick (object sender, EventArgs e)
		{
			ButApply ();
		}

		[Register ("ActionsArrayController")]
		class ActionsArrayController : NSArrayController
		{
			public ActionsArrayController (IntPtr handle) : base (handle)
			{
			}

			internal BatchActionSelectionViewController Container {
				get;
				set;
			}

			/// <summary>
			/// Whether OK has an action to take: the selected item is a batch or refactoring action, as OK and a
			/// double-click require; it changes with the selection.
			/// </summary>
			[Export ("canOk")]
			public bool CanOk => Container.Action != null;

			/// <summary>
			/// Tells key-value observing that canOk depends on selectionIndexes, which keeps the OK
			/// button binding current.
			/// </summary>
			[Export ("keyPathsForValuesAffectingCanOk")]
			public static NSSet KeyPathsForValuesAffectingCanOk () => new NSSet ("selectionIndexes");

			/// <summary>
			/// Reads the selected category, which is null when nothing is selected. Each node whose
			/// content is a batch action or refactoring is kept when CanDisplay accepts it for that
			/// category; all other nodes are dropped. Base arrangement then runs on the filtered
			/// array only.
			/// </summary>
			public override NSObject[] ArrangeObjects (NSObject[] objects)
			{
				List<BindingNode> list = new List<BindingNode> ();

				TreeNode node = (TreeNode) Container.CategoriesModel.SelectedObject;
				BaseBatchActionModel category = null;
				if (node != null)
					category = node.GetContentObject<BaseBatchActionModel> ();

				foreach (BindingNode action in objects) {
					BaseBatchActionModel actionToDisplay = action.GetContentObject<BaseBatchActionModel> ();
					if (actionToDisplay != null) {
						if (Container.actionsListViewModel.CanDisplay (actionToDisplay, category))
							list.Add (action);
					}

					var refactoringToDisplay = action.GetContentObject<BatchActionsListViewModel.RefactoringActionModel> ();
					if (refactoringToDisplay != null) {
						if (Container.actionsListViewModel.CanDisplay (refactoringToDisplay, category, Container.source))
							list.Add (action);
					}
				}

				var result = list.ToArray ();
				
				return base.ArrangeObjects (result);
			}
		}

		class BatchActionCategoriesOutlineViewDelegate : NSOutlineViewDelegate
		{
			readonly ImageListIndexToImageTransformer imageTransformer;

			public BatchActionCategoriesOutlineViewDelegate (Core.Graphics.ImageList imageList)
			{
				imageTransformer = new ImageListIndexToImageTransformer (imageList);
			}

			public override NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Every row reuses the CategoriesCell view. Its text is bound to the item's Text,
				// and its image to the item's Image passed through the transformer built from the
				// category image list.
				var cell = (NSTableCellView) outlineView.MakeView("CategoriesCell", this);
				cell.TextField.Bind (new NSString("value"), item, "Text", ObjectHelper.NSDictionaryEmpty);
				cell.ImageView.Bind(new NSString("value"), item, "Image", NSDictionary.FromObjectAndKey(imageTransformer, AppkitConstants.NSValueTransformerBindingOption));
				return cell;
			}
		}
	}
}
