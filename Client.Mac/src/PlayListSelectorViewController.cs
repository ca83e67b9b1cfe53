/*
 * Builds a list of connection play lists for the user to pick from. AwakeFromNib sets the header
 * and calls UpdateList. That wraps each play list from Kernel.PlayList in a
 * ConnectionPlayListModel inside a BindingNode and gives the node its own image in TypeImages. The
 * nodes are then added to TypesModel in ordinal order by their text, and TypesModel is exported
 * for Cocoa bindings. SelectedPlayList reads the model back from the first selected node, or
 * returns null when nothing is selected.
 */
using System;
using System.Collections.Generic;
using Core;
using Client;
using Foundation;
using AppKit;
using System.Linq;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PlayListSelectorViewController")]
	public partial class PlayListSelectorViewController : BaseViewController
	{
		[Export("initWithCoder:")]
		public PlayListSelectorViewController(Foundation.NSCoder coder) : base(coder)
		{

		}

		#region Constructors

		// Called when created from unmanaged code
		public PlayListSelectorViewController(IntPtr handle) : base(handle)
		{

		}

		// Called when created directly from a XIB file
		public PlayListSelectorViewController()
			: base(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12576), NSBundle.MainBundle)
		{

		}
		
		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acTypes { get; set; }

		[Outlet]
		Client.SimpleCollectionView cvTypes { get; set; }

		[Outlet]
		Client.HeaderView headerView { get; set; }
		#endregion

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (acTypes != null)
			{
				acTypes.Dispose();
				acTypes = null;
			}

			if (cvTypes != null)
			{
				cvTypes.Dispose();
				cvTypes = null;
			}
		}

		public Client.Scaffolds.ConnectionPlayListModel SelectedPlayList
		{
			get
			{
				// An empty selection returns null here instead of indexing into an empty array.
				if (!acTypes.SelectedObjects.Any())
				{
					return null;
				}

				// With several items selected, only the first one counts. The cast relies on every
				// arranged object being a BindingNode, as UpdateList inserts.
				return ((BindingNode)acTypes.SelectedObjects[0]).GetContentObject<Client.Scaffolds.ConnectionPlayListModel>();
			}
		}

		public Core.Graphics.ImageList TypeImages { get; private set; }

		readonly BaseArrayModel typesModel = new SimpleArrayModel();
		[Export("typesModel")]
		public BaseArrayModel TypesModel
		{
			get
			{
				return typesModel;
			}
		}

		public new PlayListSelectorView View
		{
			get { return (PlayListSelectorView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this.headerView.Title = UIResources.FrmPlayListManager_WizardTitle;
			this.headerView.Image = ImageResources.RibbonPlayListLarge;
			
			UpdateList();
		}

		private void UpdateList()
		{
			// Clearing the model and starting a fresh ImageList lets repeated calls rebuild the
			// list without duplicates, and image indices start again at 0.
			this.TypesModel.RemoveAllObjects();
			this.TypeImages = new ImageList();

			var managers = Kernel.PlayList.GetPlayLists();
			var items = new List<BindingNode>();
			foreach (var info in managers)
			{
				ConnectionPlayListModel model = new ConnectionPlayListModel(info);

				BindingNode node = new BindingNode(model.Name);
				node.ContentObject = model;

				// A play list with no image falls back to the stock ribbon image, so every node
				// still gets an image slot.
				if (info.Image == null)
					TypeImages.Images.Add(Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonPlayListLarge);
				else
					TypeImages.Images.Add(model.Image.ToImage());

				// Each node points at the image just added, so the third play list gets index 2.
				// Later sorting moves the nodes, but each one keeps its own index.
				node.ImageIndex = TypeImages.Images.Count - 1;

				items.Add(node);
			}

			// The collection view gets the image list before the nodes are inserted, so every
			// index already resolves.
			cvTypes.Images = TypeImages;

			var sortedItems = items.ToArray();
			// An ordinal comparison sorts by character code, so "Zeta" comes before "alpha".
			Array.Sort(sortedItems, (x, y) => (int)string.CompareOrdinal(x.Text, y.Text));

			TypesModel.InsertObjects(sortedItems);
		}
	}
}
