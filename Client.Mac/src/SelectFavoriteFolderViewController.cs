/*
 * Lets the user pick a favorite folder from a tree. FavoritesFoldersInit turns each stored folder
 * path into a chain of FavoritesFolder nodes under one root and hands the root to an
 * NSTreeController, which reads the exported children, count and leaf keys. It then expands
 * everything and selects the root. FolderName reports the selected node's full path, and a
 * double-click accepts the dialog. Expand-all and collapse-all buttons are built in code and
 * offered to the dialog host through AdditionalDialogControls.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectFavoriteFolderView")]
	public class SelectFavoriteFolderView : BaseView
	{
		public SelectFavoriteFolderView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectFavoriteFolderView (NSCoder coder) : base (coder)
		{
		}
    }

	[Register ("SelectFavoriteFolderViewController")]
	public class SelectFavoriteFolderViewController : BaseViewController
	{
		/// <summary>
		/// Tree node whose exported keys are read by the tree controller. Lookups match nodes by
		/// FullPath, not by Name.
		/// </summary>
		private class FavoritesFolder : NSObject
		{
			readonly string _name;
			string _fullPath;
			readonly System.Collections.Generic.List<FavoritesFolder> _children = new System.Collections.Generic.List<FavoritesFolder> ();

			public FavoritesFolder (string name)
			{
				_name = name;
			}

			[Export("children")]
			public FavoritesFolder[] Children
			{
				// Returns a new array on each read, so adding to it does not change the node;
				// AddChildren is the only way to grow the list.
				get { return _children.ToArray (); }
			}

			[Export("count")]
			public int Count
			{
				get { return _children.Count; }
			}

			public string FullPath
			{
				get { return _fullPath; }
				set
				{ _fullPath = value; }
			}

			[Export("leaf")]
			public bool Leaf
			{
				get { return _children.Count < 1; }
			}

			[Export("name")]
			public string Name
			{
				get { return _name; }
			}

			public void AddChildren (FavoritesFolder newChild)
			{
				_children.Add (newChild);
			}
		}


		public SelectFavoriteFolderViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectFavoriteFolderViewController (NSCoder coder) : base (coder)
		{
		}

		public SelectFavoriteFolderViewController () : base ("SelectFavoriteFolderView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Created in code rather than in the nib; AwakeFromNib gives them style, title and
		/// handlers.
		/// </summary>
		readonly NSButton _buttonCollapseAll = new NSButton();
		readonly NSButton _buttonExpandAll = new NSButton();
		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Outlet]
		NSOutlineView ovFolders { get; set; }

		[Outlet]
		NSTreeController tcFolders { get; set; }

		public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new NSButton[] { _buttonExpandAll, _buttonCollapseAll };
			}
		}

		public string FolderName
		{
			get
			{
                // No selection and the root both mean no folder, so both return an empty string.
                // The root is matched by reference with _rootFolder.
                if (tcFolders.SelectedObjects == null || tcFolders.SelectedObjects.Length == 0 || tcFolders.SelectedObjects[0] == _rootFolder) {
					return string.Empty;
				}

				var ln = tcFolders.SelectedObjects [0] as FavoritesFolder;
				var params_favorites = ln.FullPath;
				if (string.IsNullOrEmpty (params_favorites)) {
					return string.Empty;
				}
				return params_favorites;
			}
		}

		public new SelectFavoriteFolderView View {
			get {
				return (SelectFavoriteFolderView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeaderView.Image = ImageResources.RibbonFavoritesLarge;
			hvHeaderView.Title = UIResources.FrmSelectFavoriteFolder_WizardTitle;

			_buttonExpandAll.BezelStyle = NSBezelStyle.Rounded;
			_buttonExpandAll.SetButtonType (NSButtonType.MomentaryPushIn);
			_buttonExpandAll.Title = UIResources.butExpandAll;
			_buttonExpandAll.Activated += ExpandAll_Click;

			_buttonCollapseAll.BezelStyle = NSBezelStyle.Rounded;
			_buttonCollapseAll.SetButtonType (NSButtonType.MomentaryPushIn);
			_buttonCollapseAll.Title = UIResources.butCollapseAll;
			_buttonCollapseAll.Activated += CollapseAll_Click;

			this.ovFolders.DoubleClick += Ov_Folders_DoubleClick;

			FavoritesFoldersInit ();
		}

		void CollapseAll_Click (object sender, EventArgs args)
		{
			NSOutlineView view = ovFolders;
			view.CollapseAll ();
		}

		void ExpandAll_Click (object sender, EventArgs args)
		{
			NSOutlineView view = ovFolders;
			view.ExpandAll ();
		}

        FavoritesFolder RecursiveData (FavoritesFolder parentFolder, string folderPath)
		{
			// An empty path is replaced by the favorites label, which then becomes a child folder
			// of that name.
			if (string.IsNullOrEmpty(folderPath)) {
				folderPath = UIResources.lblFavorites;
			}

		    // Trailing backslashes are removed so the last segment is not empty. For example, A\B\
		    // becomes A\B and splits into A and B.
		    folderPath = folderPath.TrimEnd('\\');

            string[] currFolders = folderPath.Split('\\'); //step 1 split the qn by the char '\'
			string currPath = string.Empty;

			// Each step extends the cumulative path (A, then A\B) and descends into the found or
			// new node, so the loop ends on the deepest folder, which is returned.
			foreach (string currFolder in currFolders)
			{
                if (!string.IsNullOrEmpty(currPath))
                {
                    currPath += @"\" + currFolder;
                }
                else
                {
                    currPath = currFolder; // first passage in loop only
                }

				parentFolder = FindOrAddFolder (parentFolder, currPath, currFolder);
			}

			return parentFolder;
		}

		FavoritesFolder FindOrAddFolder (FavoritesFolder parentFolder, string folderPath, string folderName)
		{
			// A null parent yields null, and RecursiveData then passes that null on through every
			// later segment.
			if (parentFolder == null) {
				return null;
			}

			// Children are matched by full path, so shared prefixes, like A from both A\B and A\C,
			// reuse one node.
			foreach (var cFolder in parentFolder.Children) {
				if (cFolder.FullPath == folderPath) {
					return cFolder;
				}
			}

			var por = new FavoritesFolder (folderName);
			por.FullPath = folderPath;

			parentFolder.AddChildren (por);
			return por;
		}

		void FavoritesFoldersInit ()
		{
			tcFolders.Content = new NSMutableArray ();

			_rootFolder = new FavoritesFolder (UIResources.lblFavorites);

            // The root exists before the loop and stands for the unnamed folder, so every named folder
            // in the list is added under it.
            foreach (var file in FavoriteManager.Folders) {
                if (!string.IsNullOrEmpty (file.Name)) {
					var sel = RecursiveData (_rootFolder, file.Name);
				}
			}
			// The root goes in at index 0 only after all children are built. The tree is then
			// fully expanded and the root selected, which FolderName reports as empty.
			tcFolders.InsertObject (_rootFolder, NSIndexPath.FromIndex (0));
			ovFolders.ExpandAll ();
			tcFolders.SelectionIndexPath = NSIndexPath.FromIndex (0);
		}

		void Ov_Folders_DoubleClick (object sender, System.EventArgs e)
		{
            // With nothing selected the double-click is ignored. Otherwise it closes the dialog
            // with an OK result, when a host exists.
            if (tcFolders.SelectedObjects == null || tcFolders.SelectedObjects.Length == 0)
			{
				return;
			}

			if (DialogHost != null)
			{
				DialogHost.Close (System.Windows.Forms.DialogResult.OK);
			}
		}

        private FavoritesFolder _rootFolder;
	}
}
