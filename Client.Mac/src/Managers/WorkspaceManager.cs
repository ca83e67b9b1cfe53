/*
 * Manages saved workspaces, which are serialized layout trees of split panes and session tabs
 * stored one file per workspace in the current workspaces directory. The save, load, list, rename
 * and delete methods map a workspace name to its file path. Launching runs in a fixed order: first
 * the tree is walked depth-first and every session is opened, building a mirror tree of private
 * info objects that holds the opened results and saved sizes. Next the target form is split once
 * per boundary between siblings. Last, each pane is resized by the ratio between the form's real
 * size and the saved root size.
 */
#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.Managers {
	
	
	public static class WorkspaceManager {
		
		/// <summary>
		/// Deleting a name that has no file does nothing, so callers such as rename need not check
		/// first.
		/// </summary>
		public static void DeleteWorkspace(string name) {
			string filePath = GetWorkspacePath(name);
			if (!global::System.IO.File.Exists(filePath))
			{
				return;
			}
			
			global::System.IO.File.Delete(filePath);
		}
		
		/// <summary>
		/// Launches a workspace. Null input, a null root or a failed load all end silently, while
		/// an invalid root shows an error.
		/// </summary>
		public static void ExecuteWorkspace(global::Daldevel.RemoteDesktopManager.Business.Workspace workspace) {
			if ((((workspace == null) 
						|| (workspace.Root == null)))) {
				return;
			}
			
			if ((workspace.Root.IsValid() == false)) {
				global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheWorkspaceIsInvalid);
				return;
			}

			// Stays false when the launch location matches no listed case, so the workspace then
			// opens in a new window.
			bool isInMainWindow = false;
			switch (workspace.LaunchLocation) {
			case global::Daldevel.RemoteDesktopManager.Business.Workspace.WorkspaceLaunchLocation.InMainWindow:
				isInMainWindow = true;
				break;
			case global::Daldevel.RemoteDesktopManager.Business.Workspace.WorkspaceLaunchLocation.InNewWindow:
				isInMainWindow = false;
				break;
			case global::Daldevel.RemoteDesktopManager.Business.Workspace.WorkspaceLaunchLocation.AlwaysAsk:
				// The dialog's buttons read new window, cancel and main window, in that order.
				global::System.Windows.Forms.DialogResult choice = global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowYesNoCancelMessage(ImageResources.RibbonLayoutLarge, global::Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouWantToLaunchTheWorkspaceInANewWindowOrInTheMainWindow, global::Daldevel.RemoteDesktopManager.Properties.BusinessResources.WorkspaceLaunchLocation_NewWindow, global::Daldevel.RemoteDesktopManager.Properties.UIResources.butCancel, global::Daldevel.RemoteDesktopManager.Properties.BusinessResources.WorkspaceLaunchLocation_MainWindow, string.Empty);
				// No ends the launch. Yes picks a new window, and any other result picks the main
				// window.
				if (choice == global::System.Windows.Forms.DialogResult.No) {
					return;
				}
				
				isInMainWindow = choice != global::System.Windows.Forms.DialogResult.Yes;
				break;
			}
			
			global::Daldevel.RemoteDesktopManager.Forms.ISplitableForm mainForm;
			if (isInMainWindow) {
				mainForm = (object)GlobalManager.MainForm as global::Daldevel.RemoteDesktopManager.Forms.ISplitableForm;
				if (mainForm == null)
				{
					return;
				}
				// More than one child means the main window is already split. Opening the
				// workspace there would mix its panes with the existing ones, so it is refused.
				if (mainForm.SplitableTabContainer.Children.Length > 1)
				{
					global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.CantOpenAWorkspaceInTheMainWindowIfItIsAlreadySplit);
					return;
				}
			}
			
			// Filled through the ref parameter while sessions open outside the main window. It
			// stays null for a main-window launch.
			global::Daldevel.RemoteDesktopManager.UndockedContainerWindowController container = null;
			// Opens every session in the tree as a side effect. A non-split root, or any failure
			// below it, gives null and stops the launch here, but sessions already opened stay
			// open.
			SplitItemInfo rootInfo = CreateItemInfo(workspace.Root, isInMainWindow, ref container) as SplitItemInfo;
			if (rootInfo == null) {
				return;
			}
			
			global::Daldevel.RemoteDesktopManager.Forms.ISplitableForm splitableForm;
			if (container != null) {
				splitableForm = container;
			}
			else {
				splitableForm = (object)GlobalManager.MainForm as global::Daldevel.RemoteDesktopManager.Forms.ISplitableForm;
			}
			
			global::Daldevel.RemoteDesktopManager.Forms.ISplitableForm targetForm = splitableForm;
			// Splitting must come before resizing, because ResizeItems looks up pane controllers
			// by index and needs them to exist.
			SplitItems(rootInfo, targetForm);
			if (container != null) {
				// The window is sized from the saved root size here, so the container's own
				// preferred-size resize on show is turned off to keep it from replacing this size.
				container.ShouldResizeToPreferredSizeOnShown = false;
				container.Window.SetContentSize(new global::CoreGraphics.CGSize(workspace.Root.Width, workspace.Root.Height));
				container.Window.Center();
			}
			
			if (targetForm != null) {
				// Every pane is scaled by the real container size over the saved root size. For
				// example, a 1200-wide view with a 600-wide saved root gives a width ratio of 2,
				// so a child saved 300 wide is set to 600.
				ResizeItems(rootInfo, targetForm.SplitableTabContainer, ((global::AppKit.NSView)((global::Client.BaseViewController)targetForm.SplitableTabContainer).View).Frame.Width / rootInfo.Size.Width, ((global::AppKit.NSView)((global::Client.BaseViewController)targetForm.SplitableTabContainer).View).Frame.Height / rootInfo.Size.Height);
			}
			
			if (container != null) {
				// After a 300 ms delay, ThreadManager.Invoke is used to bring the new window to
				// the front and make it key.
				System.Threading.Tasks.Task.Delay(300).ContinueWith(new System.Action<System.Threading.Tasks.Task>(delegate(global::System.Threading.Tasks.Task x) {
					ThreadManager.Invoke(delegate() {
						container.Window.MakeKeyAndOrderFront(container);
					});
				}));
			}
		}
		
		public static void ExecuteWorkspace(string name) {
			ExecuteWorkspace(GetWorkspace(name));
		}
		
		/// <summary>
		/// Returns null when the file is missing or cannot be read. The exception is only logged at
		/// debug level.
		/// </summary>
		public static global::Daldevel.RemoteDesktopManager.Business.Workspace GetWorkspace(string name) {
			try {
				return global::Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromFile<global::Daldevel.RemoteDesktopManager.Business.Workspace>(GetWorkspacePath(name));
			} catch (global::System.Exception e) {
				global::Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug(e);
				return null;
			}
		}
		
		/// <summary>
		/// Lists every file in the directory, whatever its extension, by its name without the
		/// extension. For example, a file named ".x" gives an empty name and is skipped.
		/// </summary>
		public static string[] GetWorkspaceNames() {
			global::System.Collections.Generic.List<string> result = new global::System.Collections.Generic.List<string>();
			string[] files = global::System.IO.Directory.GetFiles(global::Daldevel.RemoteDesktopManager.Managers.FileManager.CurrentWorkspacesDirectory);
			foreach (string file in files) {
				string workspaceName = global::System.IO.Path.GetFileNameWithoutExtension(file);
				if (!string.IsNullOrEmpty(workspaceName)) {
					result.Add(workspaceName);
				}
			}
			
			return result.ToArray();
		}
		
		/// <summary>
		/// Loads every file in the directory. A file that fails to load is logged and left out, so
		/// the result can be shorter than the name list.
		/// </summary>
		public static global::Daldevel.RemoteDesktopManager.Business.Workspace[] GetWorkspaces() {
			global::System.Collections.Generic.List<global::Daldevel.RemoteDesktopManager.Business.Workspace> result = new global::System.Collections.Generic.List<global::Daldevel.RemoteDesktopManager.Business.Workspace>();
			string[] files = global::System.IO.Directory.GetFiles(global::Daldevel.RemoteDesktopManager.Managers.FileManager.CurrentWorkspacesDirectory);
			foreach (string file in files) {
				string workspaceName = global::System.IO.Path.GetFileNameWithoutExtension(file);
				if (!string.IsNullOrEmpty(workspaceName)) {
					global::Daldevel.RemoteDesktopManager.Business.Workspace workspace = null;
					try {
						workspace = global::Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromFile<global::Daldevel.RemoteDesktopManager.Business.Workspace>(file);
					} catch (global::System.Exception e) {
						global::Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug(e);
					}
					if (workspace != null) {
						result.Add(workspace);
					}
				}
			}
			
			return result.ToArray();
		}
		
		/// <summary>
		/// Returns true without touching any file when both names are equal. Empty names return
		/// false.
		/// </summary>
		public static bool RenameWorkspace(string oldName, string newName) {
			if ((string.IsNullOrEmpty(oldName) 
						|| string.IsNullOrEmpty(newName))) {
				return false;
			}
			
			if (oldName == newName) {
				return true;
			}
			
			try {
				global::Daldevel.RemoteDesktopManager.Business.Workspace workspace = GetWorkspace(oldName);
				if (workspace == null) {
					return false;
				}
				
				// The name must be set before saving, because the save path is built from it.
				workspace.Name = newName;
				// Saving without overwrite asks the user before replacing an existing file of the
				// new name. The old file is deleted only after the new one is written, so a failed
				// or declined save keeps the original.
				if (SaveWorkspace(workspace, false)) {
					DeleteWorkspace(oldName);
					return true;
				}
				
				return false;
			} catch (global::System.Exception e) {
				global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToRenameXWorkspace, oldName));
				global::Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(e);
				return false;
			}
		}
		
		/// <summary>
		/// Returns false for a null workspace, a missing name, a declined overwrite prompt or a
		/// failed write. A failed write also shows an error and logs it.
		/// </summary>
		public static bool SaveWorkspace(global::Daldevel.RemoteDesktopManager.Business.Workspace workspace, bool overwrite = true) {
			if (((workspace == null) 
						|| string.IsNullOrEmpty(workspace.Name))) {
				return false;
			}
			
			string path = GetWorkspacePath(workspace.Name);
			try {
				// When overwrite is false, the user must confirm before an existing file is
				// replaced.
				if (overwrite == false) {
					if (global::System.IO.File.Exists(path)) {
						if (global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowConfirmationMessage(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.ThisWorkspaceNameAlreadyExistsOverwriteIt) == false) {
							return false;
						}
					}
				}
				
				global::Daldevel.RemoteDesktopManager.Managers.SerializationManager.SaveObjectToFile(path, workspace);
				return true;
			} catch (global::System.Exception e) {
				global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToSaveXWorkspace, workspace.Name));
				global::Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(e);
				return false;
			}
		}
		
		/// <summary>
		/// The path is the workspace name plus a fixed extension string, placed in the current
		/// workspaces directory.
		/// </summary>
		private static string GetWorkspacePath(string name) {
			return global::Daldevel.Hub.Interoperability.Common.FileUtils.Combine(global::Daldevel.RemoteDesktopManager.Managers.FileManager.CurrentWorkspacesDirectory, name + "." + "'#{{module}}");
		}
		
		/// <summary>
		/// Dispatches on the runtime type of the item. Any type other than split or tab gives null,
		/// which makes the whole launch fail.
		/// </summary>
		private static WorkspaceItemInfo CreateItemInfo(global::Daldevel.RemoteDesktopManager.Business.BaseWorkspaceItem item, bool isInMainWindow, ref global::Daldevel.RemoteDesktopManager.UndockedContainerWindowController container) {
			if ((item == null)) {
				return null;
			}
			
			if ((item is global::Daldevel.RemoteDesktopManager.Business.WorkspaceSplitItem)) {
				return CreateItemInfo(((global::Daldevel.RemoteDesktopManager.Business.WorkspaceSplitItem)(item)), isInMainWindow, ref container);
			}
			
			if ((item is global::Daldevel.RemoteDesktopManager.Business.WorkspaceTabItem)) {
				return CreateItemInfo(((global::Daldevel.RemoteDesktopManager.Business.WorkspaceTabItem)(item)), isInMainWindow, ref container);
			}
			
			return null;
		}
		
		/// <summary>
		/// Builds children in order, depth-first. The container reference is passed to each child
		/// in turn, so a window created by an earlier session is used by later sessions.
		/// </summary>
		private static SplitItemInfo CreateItemInfo(global::Daldevel.RemoteDesktopManager.Business.WorkspaceSplitItem splitItem, bool isInMainWindow, ref global::Daldevel.RemoteDesktopManager.UndockedContainerWindowController container) {
			if (((splitItem.Children == null) 
						|| (splitItem.Children.Length < 1))) {
				return null;
			}
			
			global::System.Collections.Generic.List<WorkspaceItemInfo> list = new global::System.Collections.Generic.List<WorkspaceItemInfo>();
			foreach (global::Daldevel.RemoteDesktopManager.Business.BaseWorkspaceItem baseWorkspaceItem in splitItem.Children) {
				// A single null or failed child makes the whole split null.
				if (baseWorkspaceItem == null) {
					return null;
				}
				
				global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo item = CreateItemInfo(baseWorkspaceItem, isInMainWindow, ref container);
				if (item == null) {
					return null;
				}
				
				list.Add(item);
			}
			
			if ((list.Count < 1)) {
				return null;
			}
			
			return new global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.SplitItemInfo(list.ToArray(), splitItem.IsVertical, new global::CoreGraphics.CGSize(splitItem.Width, splitItem.Height));
		}
		
		/// <summary>
		/// Opens each session of the tab in order. A session must be found by ID, must open as an
		/// embedded result and must have an embedded container controller. Otherwise an error is
		/// shown and null is returned.
		/// </summary>
		private static TabItemInfo CreateItemInfo(global::Daldevel.RemoteDesktopManager.Business.WorkspaceTabItem tabItem, bool isInMainWindow, ref global::Daldevel.RemoteDesktopManager.UndockedContainerWindowController container) {
			if (((tabItem.Sessions == null) 
						|| (tabItem.Sessions.Length < 1))) {
				return null;
			}
			
			global::System.Collections.Generic.List<global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult> list = new global::System.Collections.Generic.List<global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult>();
			foreach (global::Daldevel.RemoteDesktopManager.Business.WorkspaceSessionItem workspaceSessionItem in tabItem.Sessions) {
				global::Daldevel.RemoteDesktopManager.Business.Connection connection = global::Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine.FindConnection(workspaceSessionItem.ID);
				if (connection == null) {
					global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheWorkspaceSessionWithIDXCouldNotBeFound, workspaceSessionItem.ID));
					return null;
				}
				
				// In a new-window launch, the first session opens undocked and so creates the
				// container window. The container is then set, so every later session opens
				// embedded in that window, which is passed as the form.
				global::Daldevel.RemoteDesktopManager.Business.OpenConnectionParameter openConnectionParameter = new global::Daldevel.RemoteDesktopManager.Business.OpenConnectionParameter((((isInMainWindow 
								|| (container != null))) ? global::Daldevel.RemoteDesktopManager.OpenConnectionMode.Embedded : global::Daldevel.RemoteDesktopManager.OpenConnectionMode.Undocked));
				openConnectionParameter.FocusApplication = false;
				global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult embeddedConnectionResult = global::Daldevel.RemoteDesktopManager.Kernel.ConnectionService.OpenConnection(connection, openConnectionParameter, (global::Daldevel.RemoteDesktopManager.Forms.IForm)container) as global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult;
				if (embeddedConnectionResult == null) {
					global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, workspaceSessionItem.ID));
					return null;
				}
				
				global::Daldevel.RemoteDesktopManager.EmbeddedContainerViewController embeddedContainerViewController = embeddedConnectionResult.EmbeddedContainer as global::Daldevel.RemoteDesktopManager.EmbeddedContainerViewController;
				if (embeddedContainerViewController == null) {
					global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, workspaceSessionItem.ID));
					return null;
				}
				
				// Outside the main window, the container is taken from each session's tab host, so
				// later sessions follow the window the last one landed in.
				if (!isInMainWindow) {
					global::Daldevel.RemoteDesktopManager.UndockedContainerWindowController undockedContainerWindowController = embeddedContainerViewController.TabHost as global::Daldevel.RemoteDesktopManager.UndockedContainerWindowController;
					if (undockedContainerWindowController == null) {
						global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(string.Format(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, workspaceSessionItem.ID));
						return null;
					}
					
					container = undockedContainerWindowController;
				}
				
				// Broadcasting starts as soon as each session opens, before the panes are split or
				// resized.
				if (workspaceSessionItem.IsBroadcasting) {
					TerminalBroadcastManager.StartBroadcasting(embeddedContainerViewController);
				}
				
				list.Add(embeddedConnectionResult);
			}
			
			return new global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.TabItemInfo(list.ToArray(), new global::CoreGraphics.CGSize(tabItem.Width, tabItem.Height));
		}
		
		/// <summary>
		/// Pairs the i-th info child with the i-th controller child by index. This relies on
		/// SplitItems having created panes in the same order as the info tree. It recurses only
		/// where both sides are split types, using one pair of ratios for the whole tree.
		/// </summary>
		private static void ResizeItems(SplitItemInfo splitInfo, global::Daldevel.RemoteDesktopManager.SplitableTabContainerViewController tabContainer, nfloat widthRatio, nfloat heightRatio) {
			if (((splitInfo == null) 
						|| (tabContainer == null))) {
				return;
			}
			
			for (int i = 0; i < splitInfo.Children.Length; i++) {
				global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo itemInfo = splitInfo.Children[i];
				global::Client.BaseViewController baseViewController = tabContainer.Children[i];
				((global::AppKit.NSView)(baseViewController.View)).SetFrameSize(new global::CoreGraphics.CGSize(itemInfo.Size.Width * widthRatio, itemInfo.Size.Height * heightRatio));
				if ((((itemInfo is global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.SplitItemInfo)) 
							&& (baseViewController is global::Daldevel.RemoteDesktopManager.SplitableTabContainerViewController))) {
					ResizeItems(((global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.SplitItemInfo)(itemInfo)), ((global::Daldevel.RemoteDesktopManager.SplitableTabContainerViewController)(baseViewController)), widthRatio, heightRatio);
				}
			}
		}
		
		/// <summary>
		/// For n children it makes n-1 splits. Each split is taken at the last opened session of
		/// the child before the boundary and uses the parent's orientation. Nested splits are
		/// handled only after all siblings at this level exist.
		/// </summary>
		private static bool SplitItems(SplitItemInfo splitInfo, global::Daldevel.RemoteDesktopManager.Forms.ISplitableForm form) {
			if ((form == null)) {
				return false;
			}
			
			if (((splitInfo.Children == null) 
						|| (splitInfo.Children.Length < 1))) {
				return false;
			}
			
			global::System.Collections.Generic.List<SplitItemInfo> list = new global::System.Collections.Generic.List<SplitItemInfo>();
			for (int i = 0; i < splitInfo.Children.Length; i++) {
				global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo itemInfo = splitInfo.Children[i];
				// The last child needs no split of its own, because the preceding split already
				// made room for it.
				if (i < (splitInfo.Children.Length - 1)) {
					global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult lastResult = itemInfo.LastResult;
					if (lastResult == null) {
						return false;
					}
					
					global::Daldevel.RemoteDesktopManager.EmbeddedContainerViewController embeddedContainerViewController = lastResult.EmbeddedContainer as global::Daldevel.RemoteDesktopManager.EmbeddedContainerViewController;
					if (embeddedContainerViewController == null) {
						return false;
					}
					
					form.SplitTabView(embeddedContainerViewController, splitInfo.IsVertical);
				}
				
				// Nested splits are collected and processed afterwards, so the split at this level
				// is complete first.
				if ((itemInfo is global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.SplitItemInfo)) {
					list.Add(((global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.SplitItemInfo)(itemInfo)));
				}
			}
			
			foreach (global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.SplitItemInfo childSplitInfo in list) {
				SplitItems(childSplitInfo, form);
			}
			
			return false;
		}
		
		/// <summary>
		/// Mirror node of the saved layout. Size holds the saved, unscaled size from the workspace
		/// file.
		/// </summary>
		private abstract class WorkspaceItemInfo {
			
			private global::CoreGraphics.CGSize size;
			
			/// <summary>
			/// The session whose view marks where a split after this node is made.
			/// </summary>
			public abstract global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult LastResult {
				get;
			}
			
			public global::CoreGraphics.CGSize Size {
				get {
					return this.size;
				}
				set {
					this.size = value;
				}
			}
		}
		
		/// <summary>
		/// Split node whose children keep the saved order, which SplitItems and ResizeItems both
		/// rely on.
		/// </summary>
		private class SplitItemInfo : global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo {
			
			private readonly global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo[] children;
			
			private readonly bool isVertical;
			
			public SplitItemInfo(global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo[] children, bool isVertical, global::CoreGraphics.CGSize size) {
				this.children = children;
				this.isVertical = isVertical;
				this.Size = size;
			}
			
			public global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo[] Children {
				get {
					return this.children;
				}
			}
			
			public bool IsVertical {
				get {
					return this.isVertical;
				}
			}
			
			/// <summary>
			/// Follows the last child down the tree. For example, a split whose last child is a tab
			/// with sessions A and B gives B.
			/// </summary>
			public override global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult LastResult {
				get {
					if (((this.children == null) 
								|| (this.children.Length < 1))) {
						return null;
					}
					
					global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo lastChild = this.children[(this.children.Length - 1)];
					if (lastChild == null) {
						return null;
					}
					
					return lastChild.LastResult;
				}
			}
		}
		
		/// <summary>
		/// Tab node that holds the opened results in the order of the saved sessions.
		/// </summary>
		private class TabItemInfo : global::Daldevel.RemoteDesktopManager.Managers.WorkspaceManager.WorkspaceItemInfo {
			
			private readonly global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult[] results;
			
			public TabItemInfo(global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult[] results, global::CoreGraphics.CGSize size) {
				this.results = results;
				this.Size = size;
			}
			
			/// <summary>
			/// The most recently opened session of the tab, or null when there is none.
			/// </summary>
			public override global::Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult LastResult {
				get {
					if (((this.results == null) 
								|| (this.results.Length < 1))) {
						return null;
					}
					
					return this.results[(this.results.Length - 1)];
				}
			}
		}
	}
}
