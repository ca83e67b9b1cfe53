using System;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// The password server entries' tree of the entry selection dialog: one root node, under which the
    /// entries matching Filter are listed.
    /// </summary>
    public class AuthAnvilTreeViewModel
    {
        private ImageList _imageList;
        private string _filter;
        private readonly ITreeList _treeView = new TreeList();

        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        /// <summary>
        /// Built once, on first access: 0 is an entry, 1 is the root.
        /// </summary>
        public ImageList ImageList
        {
            get
            {
                if (_imageList == null)
                {
                    _imageList = new ImageList();
                    _imageList.Images.Add(Daldevel.RemoteDesktopManager.Kernel.ImageUtilsService.GetImageFromBytes(Convert.FromBase64String(ImageManager.VaultOpen16)));
                    _imageList.Images.Add(ImageResources.CredentialAuthAnvilPasswordServerLarge);
                }

                return _imageList;
            }
        }

        public ITreeList TreeView
        {
            get { return _treeView; }
        }

        /// <summary>
        /// Rebuilds the tree from scratch with its root; nothing gives this dialog the server's entries,
        /// so the root is all it holds.
        /// </summary>
        public void FilterEntries()
        {
            _treeView.Clear();
            _treeView.AppendNode(new[] { "AuthAnvil" }).ImageIndex = 1;
        }
    }
}
