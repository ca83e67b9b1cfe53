using System;
using System.Collections.Generic;
using System.Linq;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client
{
    /// <summary>
    /// The Password Manager Pro picker's tree: one node per resource the entry's token sees, holding one node per
    /// account of that resource, filtered by account name. The server is read once, when loaded.
    /// </summary>
    public class PMProServerTreeViewModel
    {
        private readonly TreeList _treeView = new TreeList();

        private PMProCredentialInfo[] _credentials;
        private ImageList _imageList;

        public string Filter { get; set; }

        public ImageList ImageList
        {
            get
            {
                if (_imageList == null)
                {
                    // 0 is the folder of a resource, 1 the credential of an account.
                    _imageList = new ImageList();
                    _imageList.Images.Add(ImageResources.GroupFolderSmall);
                    _imageList.Images.Add(ImageResources.CredentialDefaultSmall);
                }
                return _imageList;
            }
        }

        public TreeList TreeView => _treeView;

        /// <summary>
        /// Rebuilds the tree from the accounts read; a case-insensitive substring test on the account name, no filter
        /// keeping every account. A resource shows only when one of its accounts does.
        /// </summary>
        public void FilterEntries()
        {
            _treeView.Clear();

            if (_credentials == null)
            {
                return;
            }

            var resourceNodes = new Dictionary<string, ITreeListNode>();

            foreach (var credential in _credentials)
            {
                if (!string.IsNullOrEmpty(Filter) && (credential.AccountName ?? string.Empty).IndexOf(Filter, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }

                if (!resourceNodes.TryGetValue(credential.ResourcesID ?? string.Empty, out var resourceNode))
                {
                    resourceNode = _treeView.AppendNode(new object[] { credential.ResourcesName });
                    resourceNode.Tag = new PMProResourceInfo(credential.ResourcesID, credential.ResourcesName);
                    resourceNode.ImageIndex = 0;
                    resourceNodes[credential.ResourcesID ?? string.Empty] = resourceNode;
                }

                var node = _treeView.AppendNode(new object[] { credential.AccountName }, resourceNode);
                node.Tag = credential;
                node.ImageIndex = 1;
            }
        }

        /// <summary>
        /// Reads the resources the entry's token sees and the accounts of each from the entry's server.
        /// </summary>
        public void LoadItemsInTreeView(CredentialsConnection connection)
        {
            var url = StringUtils.AddPortToURL(connection.PMProWebUrl, connection.PMProPort);
            _credentials = (PMProManager.GetResources(connection) ?? Array.Empty<KeyValuePair<string, string>>())
                .SelectMany(resource => PMProManager.GetAccounts(url, resource.Key, connection.PMProAuthToken)
                    .Select(account => new PMProCredentialInfo(resource.Key, resource.Value, account.Key, account.Value)))
                .ToArray();

            Filter = string.Empty;
            FilterEntries();
        }
    }
}
