/*
 * Loads, lists, saves, renames and deletes serialized Workspace files in
 * FileManager.CurrentWorkspacesDirectory, and replays a workspace as a layout of open connections.
 * Replay runs in three passes. CreateWorkspaceWindowsHierarchy walks the saved split/tab tree,
 * opens each session as an embedded connection, and builds a private mirror tree of
 * WorkspaceWindowItem nodes that carry the recorded sizes. ApplyWorkspaceWindowsHierarchyToWindow
 * then splits the target window's tab view along that tree, and ApplyWorkspaceLayoutSizingToWindow
 * scales each recorded size onto the resulting containers. The target is either the main form or
 * an undocked window that the first opened session yields, handed back through a ref parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class WorkspaceManager
    {
        /// <summary>
        /// Deleting a name that has no file does nothing, so callers such as RenameWorkspace need
        /// not check first.
        /// </summary>
        public static void DeleteWorkspace(string name)
        {
            var path = GetWorkspaceFilePath(name);
            if (!File.Exists(path))
                return;

            File.Delete(path);
        }

        public static void ExecuteWorkspace(Workspace workspace)
        {
		    // A null workspace or one without a Root ends quietly with no message; this includes a
		    // failed load from GetWorkspace.
		    if (workspace?.Root == null)
			    return;
            
		    if (!workspace.Root.IsValid())
		    {
			    UIService.ShowErrorMessage(MsgResources.TheWorkspaceIsInvalid);
                return;
            }
            
	        bool launchInNewWindow = false;
    	    
            // ForceNewWindow and ForceMainWindow skip the prompt; any other launch location asks
            // the user.
            switch (workspace.LaunchLocation)
            {
                case Workspace.WorkspaceLaunchLocation.ForceNewWindow:
                    launchInNewWindow = true;
                    break;
                case Workspace.WorkspaceLaunchLocation.ForceMainWindow:
                    launchInNewWindow = false;
                    break;
                default:
                    {
                        var result = UIService.ShowYesNoCancelMessage(ImageResources.RibbonLayoutLarge, MsgResources.DoYouWantToLaunchTheWorkspaceInANewWindowOrInTheMainWindow, BusinessResources.WorkspaceLaunchLocation_NewWindow, UIResources.butCancel, BusinessResources.WorkspaceLaunchLocation_MainWindow);
                        // A No result cancels the launch, Yes picks a new window, and any other
                        // result falls through to the main window.
                        if (result == System.Windows.Forms.DialogResult.No)
                            return;
                        
                        launchInNewWindow = result == System.Windows.Forms.DialogResult.Yes;
                        break;
                    }
            }

            if (!launchInNewWindow)
            {
                var mainForm = UIManager.FrmMain as ISplitableForm;
                if (mainForm == null)
                    return;

                // Replay into the main window requires its container to hold a single child. An
                // already split layout is rejected with a message before any connection is opened.
                if (mainForm.SplitableTabContainer.Children.Length > 1)
                {
                    UIService.ShowErrorMessage(MsgResources.CantOpenAWorkspaceInTheMainWindowIfItIsAlreadySplit);
                    return;
                }
            }

            // This stays null for main-window launches. In new-window mode the tab-item builder
            // sets it to the undocked window that hosts the opened sessions.
            UndockedContainerWindowController wasCreatedForm = null;
            // A missing session, a failed embedded open or an unknown node makes the builder
            // return null, and the launch stops here. Connections opened before the failure are
            // not closed by this method.
            var windowHierarchy = CreateWorkspaceWindowsHierarchy(workspace.Root, !launchInNewWindow, ref wasCreatedForm);

            if (windowHierarchy == null)
                return;

            // Splits go to the created window when there is one, otherwise to the main form.
            var parentForm = wasCreatedForm ?? UIManager.FrmMain as ISplitableForm;
            var success = ApplyWorkspaceWindowsHierarchyToWindow(windowHierarchy, parentForm);

            if (wasCreatedForm != null)
            {
                // Preferred-size resizing on show is turned off, the content size is set from the
                // size recorded on Root, and then the window is centered.
                wasCreatedForm.ShouldResizeToPreferredSizeOnShown = false;
                wasCreatedForm.Window.SetContentSize(new CGSize(workspace.Root.Width, workspace.Root.Height));
                wasCreatedForm.Window.Center();
            }

            // The ratios map recorded sizes onto the real container. Example: a container of
            // 1200×800 with a root recorded as 600×400 gives ratios 2 and 2, so a child recorded
            // as 300×400 is set to 600×800.
            if (parentForm != null)
                ApplyWorkspaceLayoutSizingToWindow(windowHierarchy, parentForm.SplitableTabContainer, parentForm.SplitableTabContainer.View.Frame.Width / windowHierarchy.Size.Width, parentForm.SplitableTabContainer.View.Frame.Height / windowHierarchy.Size.Height);

            if (wasCreatedForm != null)
                Task.Delay(300).ContinueWith(t => ThreadManager.Invoke(() => { wasCreatedForm.Window.MakeKeyAndOrderFront(wasCreatedForm); }));
        }

	    public static void ExecuteWorkspace(string name)
        {
            ExecuteWorkspace(GetWorkspace(name));
        }
        
        /// <summary>
        /// Any load error, including a missing file, is logged at debug level and becomes null.
        /// </summary>
        public static Workspace GetWorkspace(string name)
        {
            try
            {
                return SerializationManager.LoadObjectFromFile<Workspace>(GetWorkspaceFilePath(name));
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        /// <summary>
        /// Every file in the directory counts, whatever its extension; files whose name is empty
        /// once the extension is removed are skipped.
        /// </summary>
        public static string[] GetWorkspaceNames()
        {
            var files = Directory.GetFiles(FileManager.CurrentWorkspacesDirectory);
            var names = new List<string>();
            
            foreach(var file in files)
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (!string.IsNullOrEmpty(name))
                    names.Add(name);
            }

            return names.ToArray();
        }

        /// <summary>
        /// Unlike GetWorkspaceNames, each file is deserialized here. Unreadable files are logged
        /// and left out, so this result may be shorter than the name list.
        /// </summary>
        public static Workspace[] GetWorkspaces()
        {
            var files = Directory.GetFiles(FileManager.CurrentWorkspacesDirectory);
            var workspaces = new List<Workspace>();

            foreach (var file in files)
            {
                if (!string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(file)))
                {
                    Workspace workspace = null;
                    try
                    {
                        workspace = SerializationManager.LoadObjectFromFile<Workspace>(file);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }

                    if (workspace != null)
                        workspaces.Add(workspace);
                }
            }

            return workspaces.ToArray();
        }

        public static bool RenameWorkspace(string oldName, string newName)
        {
            // Empty names fail, and an unchanged name counts as success without touching the disk.
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName))
                return false;
            
            if (oldName == newName)
                return true;

            try
            {
                var workspace = GetWorkspace(oldName);
                if (workspace == null)
                    return false;

                workspace.Name = newName;
                // A rename that changes only letter case may address the same file, so it is saved
                // in place and the old file is deleted only when it is a separate entry.
                var caseOnly = string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase);
                // For a case-only change, overwrite is true, so the in-place save does not prompt.
                // Otherwise an existing target file triggers a confirmation, and declining returns
                // false with the old file kept.
                if(SaveWorkspace(workspace, caseOnly))
                {
                    if (!caseOnly || Array.FindAll(Directory.GetFiles(FileManager.CurrentWorkspacesDirectory), f => string.Equals(Path.GetFileNameWithoutExtension(f), oldName, StringComparison.OrdinalIgnoreCase)).Length > 1)
                        DeleteWorkspace(oldName);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Failures while listing the directory or deleting the old file end up here,
                // possibly after the new file has already been written.
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToRenameXWorkspace, oldName));
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// Passing overwrite as false only asks before replacing an existing file; a new name is
        /// saved directly. A null workspace or an empty name returns false with no message, while
        /// serialization failures show an error and are logged.
        /// </summary>
        public static bool SaveWorkspace(Workspace workspace, bool overwrite = true)
        {
            if (workspace == null || string.IsNullOrEmpty(workspace.Name))
                return false;

            var path = GetWorkspaceFilePath(workspace.Name);
            try
            {
                if (!overwrite)
                {
                    if (File.Exists(path) && !UIService.ShowConfirmationMessage(MsgResources.ThisWorkspaceNameAlreadyExistsOverwriteIt))
                        return false;
                }

                SerializationManager.SaveObjectToFile(path, workspace);
                return true;
            }
            catch(Exception ex)
            {
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToSaveXWorkspace, workspace.Name));
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// The path is the workspaces directory plus the name plus a suffix that
        /// CryptographyManager decrypts on every call.
        /// </summary>
        private static string GetWorkspaceFilePath(string name) => FileUtils.Combine(FileManager.CurrentWorkspacesDirectory, name + CryptographyManager.DecryptStringFromHex("306Af1dCdc6351A2322d16078a7bfF57f32991a8Dd8Ed796d96956Fc697009B20b19b1a910200A0bBd6B187b42e1E84Da5d7840E10b1592aa32Ed8F13466Cb4315d00b"));

        /// <summary>
        /// Dispatches on the runtime node type. Null and any type other than split or tab yield
        /// null, which aborts the whole build.
        /// </summary>
        private static WorkspaceWindowItem CreateWorkspaceWindowsHierarchy(BaseWorkspaceItem workspaceItem, bool inMainWindow, ref UndockedContainerWindowController wasCreatedForm)
	    {
		    if (workspaceItem == null)
			    return null;

            if (workspaceItem is WorkspaceSplitItem)
                return CreateWorkspaceWindowsHierarchy((WorkspaceSplitItem)workspaceItem, inMainWindow, ref wasCreatedForm);
            if (workspaceItem is WorkspaceTabItem)
		        return CreateWorkspaceWindowsHierarchy((WorkspaceTabItem)workspaceItem, inMainWindow, ref wasCreatedForm);

            return null;
	    }

        /// <summary>
        /// Children are built depth-first in order, and one null or failed child discards the
        /// entire split. wasCreatedForm is passed along so every leaf uses the window recorded by
        /// the first session.
        /// </summary>
        private static WorkspaceWindowTreeItem CreateWorkspaceWindowsHierarchy(WorkspaceSplitItem workspaceSplitItem, bool inMainWindow, ref UndockedContainerWindowController wasCreatedForm)
        {
	        if (workspaceSplitItem.Children == null || workspaceSplitItem.Children.Length < 1)
		        return null;

            var windowHierarchyChildren = new List<WorkspaceWindowItem>();

            foreach (var child in workspaceSplitItem.Children)
            {
                if (child == null)
                    return null;

                var windowHierarchyChild = CreateWorkspaceWindowsHierarchy(child, inMainWindow, ref wasCreatedForm);

                if (windowHierarchyChild == null)
                    return null;

                windowHierarchyChildren.Add(windowHierarchyChild);
            }

            if (windowHierarchyChildren.Count < 1)
                return null;

		    return new WorkspaceWindowTreeItem(windowHierarchyChildren.ToArray(), workspaceSplitItem.IsVertical, new CGSize(workspaceSplitItem.Width, workspaceSplitItem.Height));
        }

        private static WorkspaceWindowTabItem CreateWorkspaceWindowsHierarchy(WorkspaceTabItem item, bool inMainWindow, ref UndockedContainerWindowController wasCreatedForm)
        {
	        if (item.Sessions == null || item.Sessions.Length < 1)
		        return null;

	        var embededConnections = new List<EmbeddedConnectionResult>();

	        foreach (var session in item.Sessions)
	        {
		        var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(session.ID);
		        if (connection == null)
		        {
			        UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionWithIDXCouldNotBeFound, session.ID));
			        return null;
		        }

		        // In the main window every session opens as Tab. In new-window mode the first
		        // session opens as NativeTab; once its host window is stored in wasCreatedForm,
		        // later sessions open as Tab into it.
		        var openParameters = new OpenConnectionParameter(inMainWindow || wasCreatedForm != null ? OpenConnectionMode.Tab : OpenConnectionMode.NativeTab);
			    openParameters.FocusApplication = false;
			    var result = ConnectionService.OpenConnection(connection, openParameters, wasCreatedForm) as EmbeddedConnectionResult;

		        if (result == null)
		        {
			        UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, session.ID));
			        return null;
		        }

		        var embeddedContainer = result.EmbeddedContainer as EmbeddedContainerViewController;
                if (embeddedContainer == null)
		        {
			        UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, session.ID));
			        return null;
		        }

                // In new-window mode the embedded container's host must be an undocked window. It
                // is stored so the next OpenConnection call targets it and so ExecuteWorkspace can
                // size and show it.
                if (!inMainWindow)
			    {
				    var tabHost = embeddedContainer.TabHost as UndockedContainerWindowController;
				    if (tabHost == null)
				    {
					    UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, session.ID));
					    return null;
				    }

				    wasCreatedForm = tabHost;
			    }
                
                // Broadcasting starts as each session opens, before the layout is applied.
                if (session.IsBroadcasting)
				    TerminalBroadcastManager.StartBroadcasting(embeddedContainer);

			    embededConnections.Add(result);
            }

		    return new WorkspaceWindowTabItem(embededConnections.ToArray(), new CGSize(item.Width, item.Height));
        }

        /// <summary>
        /// Walks the mirror tree alongside the container's children by index, so tree child i is
        /// applied to container child i. Recursion happens only where both sides are nested splits,
        /// and the same root ratios apply at every depth.
        /// </summary>
        private static void ApplyWorkspaceLayoutSizingToWindow(WorkspaceWindowTreeItem workspaceItem, SplitableTabContainerViewController parentContainer, nfloat ratioX, nfloat ratioY)
        {
            if (workspaceItem == null || parentContainer == null)
                return;

            for (var i = 0; i < workspaceItem.LayoutSizes.Length; i++)
            {
                var child = workspaceItem.LayoutSizes[i];
                var containerChild = parentContainer.Children[i];
                containerChild.View.SetFrameSize(new CGSize(child.Size.Width * ratioX, child.Size.Height * ratioY));
                if (child is WorkspaceWindowTreeItem)
                {
                    if (containerChild is SplitableTabContainerViewController)
                        ApplyWorkspaceLayoutSizingToWindow((WorkspaceWindowTreeItem)child, (SplitableTabContainerViewController)containerChild, ratioX, ratioY);
                }
            }
        }

        /// <summary>
        /// For a split with n children, each of the first n−1 calls SplitTabView with the
        /// connection that child reports, which is the last connection found by following last
        /// children down nested splits. The final child gets no split of its own. A child with no
        /// connection or no embedded container stops the walk with false.
        /// </summary>
        private static bool ApplyWorkspaceWindowsHierarchyToWindow(WorkspaceWindowTreeItem workspaceItem, ISplitableForm parentSplitableForm)
        {
            if (parentSplitableForm == null)
                return false;

            if (workspaceItem.LayoutSizes == null || workspaceItem.LayoutSizes.Length < 1)
                return false;

            // Nested splits are collected and handled only after every split of this level is
            // made, all against the same form.
            var treeChildrenItems = new List<WorkspaceWindowTreeItem>();

            for (var i = 0; i < workspaceItem.LayoutSizes.Length; i++)
            {
                var child = workspaceItem.LayoutSizes[i];
                if (i < workspaceItem.LayoutSizes.Length - 1)
                {
                    var firstItem = child.EmbeddedConnectionResult;
                    if (firstItem == null)
                        return false;

                    var embedded = firstItem.EmbeddedContainer as EmbeddedContainerViewController;
                    if (embedded == null)
                        return false;

                    parentSplitableForm.SplitTabView(embedded, workspaceItem.IsVertical);
                }

                if (child is WorkspaceWindowTreeItem)
                    treeChildrenItems.Add((WorkspaceWindowTreeItem)child);
            }

            foreach (var treeChildrenItem in treeChildrenItems)
                ApplyWorkspaceWindowsHierarchyToWindow(treeChildrenItem, parentSplitableForm);
            
            return false;
        }

        /// <summary>
        /// Mirror node that holds the size recorded in the workspace for a split or a tab group.
        /// </summary>
        private abstract class WorkspaceWindowItem
        {
            private CGSize _size;
            public CGSize Size { get => _size; set => _size = value; }
            /// <summary>
            /// Connection that stands for this node when its parent splits the view.
            /// </summary>
            public abstract EmbeddedConnectionResult EmbeddedConnectionResult { get; }
        }

        private class WorkspaceWindowTreeItem : WorkspaceWindowItem
        {
            private readonly WorkspaceWindowItem[] _children;
            private readonly bool _isVertical;

            public WorkspaceWindowTreeItem(WorkspaceWindowItem[] children, bool isVertical, CGSize size)
            {
                _children = children;
                _isVertical = isVertical;
                Size = size;
            }

            /// <summary>
            /// Returns the child nodes themselves; each child's Size holds its recorded size, which
            /// the sizing pass reads.
            /// </summary>
            public WorkspaceWindowItem[] LayoutSizes => _children;
            public bool IsVertical => _isVertical;

            public override EmbeddedConnectionResult EmbeddedConnectionResult
            {
                get
                {
                    if (_children == null || _children.Length < 1)
                        return null;
                    
                    // A split is represented by its last child, recursively, so the value is the
                    // last connection of the rightmost leaf. A null last child gives null.
                    var lastChild = _children[_children.Length - 1];
                    if (lastChild == null)
                        return null;

                    return lastChild.EmbeddedConnectionResult;
                }
            }
        }

        private class WorkspaceWindowTabItem : WorkspaceWindowItem
        {
            private readonly EmbeddedConnectionResult[] _embeddedConnections;
            
            public WorkspaceWindowTabItem(EmbeddedConnectionResult[] embeddedConnections, CGSize size)
            {
                _embeddedConnections = embeddedConnections;
                Size = size;
            }

            public override EmbeddedConnectionResult EmbeddedConnectionResult
            {
                get
                {
                    if (_embeddedConnections == null || _embeddedConnections.Length < 1)
                        return null;

                    // A tab group is represented by its last opened connection; for sessions A, B
                    // and C that is C.
                    return _embeddedConnections[_embeddedConnections.Length - 1];
                }
            }
        }
	}
}
