/*
 * Lets the user pick a play list from a collection view. AwakeFromNib sets the header, then
 * LoadControlValues rebuilds TypesModel from Kernel.PlayList with one BindingNode per play list,
 * each holding a ConnectionPlayListModel and an index into TypeImages, sorted by name.
 * SelectedPlayList reads the first selected object of acTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListSelectorViewController")]
    public class PlayListSelectorViewController : BaseViewController
    {
        #region Variables

        /// <summary>
        /// Backing store for TypesModel; emptied and refilled on each LoadControlValues call.
        /// </summary>
        private readonly BaseArrayModel typesModel = new SimpleArrayModel();
        public ImageList TypeImages { get; private set; }

        #endregion

        #region Constructors

        public PlayListSelectorViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PlayListSelectorViewController(NSCoder coder) : base(coder)
        {
        }

        public PlayListSelectorViewController() : base("PlayListSelectorView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Content of the first selected node, or null when nothing is selected; with several
        /// selected only the first counts.
        /// </summary>
        public ConnectionPlayListModel SelectedPlayList => this.acTypes.SelectedObjects.Any() ? ((BindingNode)this.acTypes.SelectedObjects[0]).GetContentObject<ConnectionPlayListModel>() : null;

        [Export("typesModel")]
		public BaseArrayModel TypesModel => this.typesModel;

		public new PlayListSelectorView View => (PlayListSelectorView) base.View;

		#endregion

		#region AwakeFromNib

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.FrmPlayListManager_WizardTitle;
			this.headerView.Image = ImageResources.RibbonPlayListLarge;

			this.LoadControlValues();
		}

		#endregion

		#region Private Methods

		private void LoadControlValues()
		{
			// Clearing nodes and making a fresh ImageList keeps repeated calls from duplicating
			// entries.
			this.TypesModel.RemoveAllObjects();
			this.TypeImages = new ImageList();

		    var playLists = Kernel.PlayList.GetPlayLists();
		    var nodes = new List<BindingNode>();

            foreach (var playList in playLists)
			{
				var playListModel = new ConnectionPlayListModel(playList);
				var typeNode = new BindingNode(playListModel.Name);
				typeNode.ContentObject = playListModel;

                // A play list without an image gets the ribbon icon.
                if (playList.Image == null)
                {
                    TypeImages.Images.Add(ImageResources.RibbonPlayListLarge);
                }
                else
                {
                    TypeImages.Images.Add(playListModel.Image);
				}
				// Index of the image just added; images go in one per play list in loop order, so
				// the third play list gets index 2.
				typeNode.ImageIndex = this.TypeImages.Images.Count - 1;

				nodes.Add(typeNode);
			}

			this.cvTypes.Images = this.TypeImages;

		    var array = nodes.ToArray();
            // Sorting happens after indexes are set; each index stays with its node, so images
            // still match after reordering.
            Array.Sort(array, (node1, node2) => node1.Text.Compare(node2.Text));
			this.TypesModel.InsertObjects(array);
		}

		#endregion

		#region Outlets

		[Outlet]
		private NSArrayController acTypes { get; set; }

		[Outlet]
		private SimpleCollectionView cvTypes { get; set; }

		[Outlet]
		private HeaderView headerView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (this.headerView != null)
			{
				this.headerView.Dispose();
				this.headerView = null;
			}

			if (this.acTypes != null)
			{
				this.acTypes.Dispose();
				this.acTypes = null;
			}

			if (this.cvTypes != null)
			{
				this.cvTypes.Dispose();
				this.cvTypes = null;
			}
		}

		#endregion
	}
}
