using System.Collections.Generic;
using System.Linq;

namespace Client
{
	using Core.Graphics;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;

	/// <summary>
	/// Builds the category tree and the flat list of report types for the report picker. Every
	/// node's ImageIndex points into CategoryImages or TypeImages, so nodes and images are added in
	/// step.
	/// </summary>
	public class ReportItemTypeListViewModel
	{
		private readonly List<TreeNode> categories = new List<TreeNode>();
		private readonly List<BindingNode> types = new List<BindingNode>();

		public ReportItemTypeListViewModel()
		{
			this.CategoryImages = new ImageList();
			this.TypeImages = new ImageList();
		}

		public List<TreeNode> Categories => this.categories;

		public ImageList CategoryImages { get; private set; }

		public ImageList TypeImages { get; private set; }

		public List<BindingNode> Types => this.types;

		/// <summary>
		/// No category or the All category shows every report; otherwise only the reports of the
		/// selected category pass, and a null item never does.
		/// </summary>
		public bool CanDisplay(ReportItem item, ReportItem currentCategoryItem)
		{
			if (item == null)
			{
				return false;
			}

			if (currentCategoryItem == null || currentCategoryItem.Category == ReportCategory.All)
			{
				return true;
			}

			return item.Category == currentCategoryItem.Category;
		}

		/// <summary>
		/// Lists the visible reports of a category other than None, leaving out those that need
		/// security when the data source has none. The All node comes first, with one child per
		/// category in the order the categories first occur.
		/// </summary>
		public void Load()
		{
			this.CategoryImages.Images.Clear();
			this.TypeImages.Images.Clear();

			// Index 0 is the "All" image and index 1 the category image.
			this.CategoryImages.Images.Add(ImageResources.NavAllSmall);
			this.CategoryImages.Images.Add(ImageResources.NavGroupSmall);

			var all = new TreeNode(UIResources.lblAll);
			all.ImageIndex = 0;
			all.ContentObject = new ReportItem(ReportCategory.All);
			this.categories.Add(all);

			var securitySupported = ConnectionManager.DataSource?.Security?.IsSupported ?? false;
			var uniqueCategories = new List<ReportCategory>();

			foreach (var report in ReportManager.Reports)
			{
				if (!report.IsVisible() || report.Category == ReportCategory.None)
				{
					continue;
				}

				if (!securitySupported && report.IsSecuritySupported)
				{
					continue;
				}

				if (!uniqueCategories.Contains(report.Category))
				{
					uniqueCategories.Add(report.Category);

					var category = new TreeNode(LocalizationManager.GetEnumText(report.Category));
					category.ImageIndex = 1;
					category.ContentObject = new ReportItem(report.Category);
					all.Children.Add(category);
				}

				// The image is added before the node is built, so Count - 1 is this report's image.
				this.TypeImages.Images.Add(report.ImageLarge);

				var node = new BindingNode(report.Name);
				node.ContentObject = new ReportItem(report);
				node.ImageIndex = this.TypeImages.Images.Count - 1;
				this.types.Add(node);
			}
		}
	}
}
