using System.Linq;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using PassMan.Client.ServiceModels;

namespace Client
{
    /// <summary>
    /// The Pleasant Password Server picker's tree: the server's folders (credential groups) with their
    /// credentials, read through the entry's PleasantPasswordServerReader and filtered by credential name.
    /// </summary>
    public class PleasantPasswordServerTreeViewModel
    {
        #region Properties
        private readonly ITreeList _treeView = new TreeList();

        private SCredentialGroup _root;
        private ImageList _imageList;

        public string Filter { get; set; }

        public ImageList ImageList
        {
            get
            {
                if (_imageList == null)
                {
                    // 0 is the folder of a group node, 1 the credential of each entry.
                    _imageList = new ImageList();
                    _imageList.Images.Add(ImageResources.GroupFolderSmall);
                    _imageList.Images.Add(ImageResources.CredentialDefaultSmall);
                }
                return _imageList;
            }
        }

        public ITreeList TreeView => _treeView;
        #endregion

        #region Public Methods
        /// <summary>
        /// Rebuilds the tree from the hierarchy read last; with a filter, only the credentials whose
        /// name holds it (case-insensitive) and the folders leading to them are shown.
        /// </summary>
        public void FilterEntries()
        {
            _treeView.Clear();

            if (_root != null)
            {
                AddGroup(_root, null);
            }
        }

        /// <summary>
        /// Reads the server's folder hierarchy with the entry's credentials (nothing when the server
        /// can't be read) and shows it whole.
        /// </summary>
        public void LoadItemsInTreeView(CredentialsConnection credentialsConnection)
        {
            using (var reader = new PleasantPasswordServerReader(credentialsConnection))
            {
                _root = reader.GetDatabaseHierarchy();
            }

            Filter = string.Empty;
            FilterEntries();
        }
        #endregion

        #region Private Methods
        private bool AddGroup(SCredentialGroup group, ITreeListNode parent)
        {
            if (!HasMatch(group))
            {
                return false;
            }

            ITreeListNode groupNode = _treeView.AppendNode(new object[] { group.Name }, parent);
            groupNode.Tag = group;
            groupNode.ImageIndex = 0;

            foreach (var child in group.Children ?? Enumerable.Empty<SCredentialGroup>())
            {
                AddGroup(child, groupNode);
            }

            foreach (var credential in (group.Credentials ?? Enumerable.Empty<SCredential>()).Where(Matches))
            {
                ITreeListNode node = _treeView.AppendNode(new object[] { credential.Name }, groupNode);
                node.Tag = credential;
                node.ImageIndex = 1;
            }

            return true;
        }

        private bool HasMatch(SCredentialGroup group)
        {
            return string.IsNullOrEmpty(Filter)
                || (group.Credentials ?? Enumerable.Empty<SCredential>()).Any(Matches)
                || (group.Children ?? Enumerable.Empty<SCredentialGroup>()).Any(HasMatch);
        }

        private bool Matches(SCredential credential)
        {
            return string.IsNullOrEmpty(Filter) || (credential.Name ?? string.Empty).ToUpper().Contains(Filter.ToUpper());
        }
        #endregion
    }
}
