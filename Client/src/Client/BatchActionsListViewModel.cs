/*
 * Builds the data behind a batch action picker: a category tree and a flat list of action nodes,
 * each holding an index into an image list. Load clears and rebuilds everything, adding a single
 * All root with one child per BatchActionCategory, then one node per batch action and per
 * refactoring action taken from their managers. The CanDisplay overloads then filter action models
 * against the model of the selected category, and refactoring actions must also be visible and
 * enabled in the given control states.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client
{
	using Daldevel.RemoteDesktopManager.Business;
	using Client.Scaffolds;
	using Controls;
	using Core.Graphics;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;

	public class BatchActionsListViewModel
	{
		public BatchActionsListViewModel()
		{
			// Both image lists are created once here, and Load only clears and refills them, so
			// references already handed out stay valid.
			this.CategoryImages = new ImageList();
			this.ActionImages = new ImageList();
		}

		private readonly List<BindingNode> actions = new List<BindingNode>();
		/// <summary>
		/// The All root; AddBatchActionCategories hangs the categories under it and adds nothing
		/// while it is null.
		/// </summary>
		private TreeNode all;
		private ImageList actionImages;
		private readonly List<TreeNode> batchActionCategories = new List<TreeNode>();
		private ImageList categoryImages;

		public ImageList ActionImages
		{
			get
			{
				return this.actionImages;
			}
			private set
			{
				this.actionImages = value;
			}
		}

		public List<BindingNode> Actions
		{
			get
			{
				return this.actions;
			}
		}

		public List<TreeNode> Categories
		{
			get
			{
				return this.batchActionCategories;
			}
		}

		public ImageList CategoryImages
		{
			get
			{
				return this.categoryImages;
			}
			private set
			{
				this.categoryImages = value;
			}
		}

		/// <summary>
		/// A null current category means All is selected, so every item passes, even a null one;
		/// otherwise the categories must match and a null item fails.
		/// </summary>
		public bool CanDisplay(BaseBatchActionModel item, BaseBatchActionModel currentCategoryItem)
		{
			if (currentCategoryItem == null)
			{
				return true;
			}

			if (item != null)
			{
				if (item.Category == currentCategoryItem.Category)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Unlike the other overload, a null item fails even when All is selected, and the action
		/// must be both visible and enabled for the given states.
		/// </summary>
		public bool CanDisplay(RefactoringActionModel item, BaseBatchActionModel currentCategoryItem, ConnectionControlStates states)
		{
			if (item != null)
			{
				if (currentCategoryItem == null || item.Category == currentCategoryItem.Category)
				{
					if (item.RefactoringAction.IsVisible(states))
					{
						if (item.RefactoringAction.IsEnabled(states))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public void Load()
		{
			// Images are cleared along with the nodes because every ImageIndex is a position in
			// these lists.
			this.CategoryImages.Images.Clear();
			this.ActionImages.Images.Clear();
			this.actions.Clear();
			this.batchActionCategories.Clear();

			// Add specific images
			this.CategoryImages.Images.Add(ImageResources.NavAllSmall);
			// These two must be added first and in this order, since AddCategory uses index 0 and
			// the category children use index 1.
			this.CategoryImages.Images.Add(ImageResources.NavGroupSmall);

			// Add specific categories
			this.all = this.AddCategory(UIResources.lblAll);

			// Must run after all is assigned, or no category children are added.
			this.AddBatchActionCategories();

			foreach (BaseBatchAction action in BatchActionManager.Actions)
			{
				this.ActionImages.Images.Add(action.LargeImage);

				BaseBatchActionModel batchActionModel = new BaseBatchActionModel(action);
				batchActionModel.Category = action.Category;

				BindingNode node = new BindingNode(batchActionModel.Name);
				node.ContentObject = batchActionModel;
				// Count - 1 is the index of the image just added; for example, the third action
				// added gets index 2.
				node.ImageIndex = this.ActionImages.Images.Count - 1;
				this.actions.Add(node);
			}

			// Add refactoring methods
			foreach (RefactoringAction action in RefactoringManager.Actions)
			{
				this.ActionImages.Images.Add(action.LargeImage);

				RefactoringActionModel refactoringActionModel = new RefactoringActionModel(action);
				refactoringActionModel.Category = action.Category;

				BindingNode node = new BindingNode(refactoringActionModel.RefactoringAction.Text);
				node.ContentObject = refactoringActionModel;
				node.ImageIndex = this.ActionImages.Images.Count - 1;
				this.actions.Add(node);
			}
		}

		private TreeNode AddCategory(string text)
		{
			TreeNode category = new TreeNode(text);
			category.ImageIndex = 0;
			category.ContentObject = null;
			this.batchActionCategories.Add(category);

			return category;
		}

		private void AddBatchActionCategories()
		{
			if (this.all != null)
			{
				// Sorting uses the enum member names, not the localized text shown on the nodes.
				var categories = Enum.GetValues(typeof(BatchActionCategory)).OfType<BatchActionCategory>().OrderBy(c => c.ToString()).ToArray();

				foreach (BatchActionCategory category in categories)
				{
					var tag = new BaseBatchActionModel(category);
					TreeNode treeCategory = new TreeNode(LocalizationManager.GetEnumText(category));
					treeCategory.ImageIndex = 1;
					// The All node keeps a null content object, which the CanDisplay overloads
					// read as no filter.
					treeCategory.ContentObject = tag;

					this.all.Children.Add(treeCategory);
				}
			}
		}

		/// <summary>
		/// Wraps a refactoring action in an NSObject so bindings can read its text through the
		/// exported name key; Load copies Category in.
		/// </summary>
		public class RefactoringActionModel : Foundation.NSObject
		{
			public RefactoringActionModel(RefactoringAction refactoringAction)
			{
				this.refactoringAction = refactoringAction;
			}

			private RefactoringAction refactoringAction;
			private BatchActionCategory category;

			public BatchActionCategory Category
			{
				get
				{
					return this.category;
				}
				set
				{
					this.category = value;
				}
			}

			public RefactoringAction RefactoringAction
			{
				get
				{
					return this.refactoringAction;
				}
			}

			[Foundation.Export("name")]
			public string Name
			{
				get
				{
					return this.refactoringAction.Text;
				}
			}
		}
	}
}
