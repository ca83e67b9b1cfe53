/*
 * Saves workspace layouts as XML files in the current workspaces directory, one file per name, and
 * reopens them as split, tabbed session views. ExecuteLayout picks the main window or a new
 * window, then the Launch overloads walk the saved WorkspaceSplitItem/WorkspaceTabItem tree,
 * opening every session and building a parallel SplitItem/TabItem tree of opened controllers.
 * Split then splits the target form following that tree, and RestoreSize scales each pane by the
 * ratio of the container's frame to the saved root size. The undocked window is passed by ref
 * through Launch, so the window hosting the first session becomes the host for all later sessions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using CoreGraphics;
using Daldevel.Telemetry.Enums;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class WindowLayoutManager
    {
        /// <summary>
        /// The file path is derived from the name alone; when no such file exists the call does
        /// nothing and reports nothing.
        /// </summary>
        public static void DeleteLayout(ConnectionEngine engine, string name)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            string filePath = GetLayoutFileName(name);

            if (!File.Exists(filePath))
            {
                return;
            }

            File.Delete(filePath);
        }

        public static void ExecuteLayout(ConnectionEngine engine, Workspace workspace)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // A null workspace or root ends silently, while a root that fails IsValid shows an
            // error first.
            if (workspace?.Root == null)
            {
                return;
            }

            if (!workspace.Root.IsValid())
            {
                UIService.ShowErrorMessage(MsgResources.TheWorkspaceIsInvalid, false);
                return;
            }

            // Any launch location not matched below leaves this false, so the workspace opens in a
            // new window.
            bool inMainWindow = false;
            switch (workspace.LaunchLocation)
            {
                case Workspace.WorkspaceLaunchLocation.MainWindow:
                    inMainWindow = true;
                    break;

                case Workspace.WorkspaceLaunchLocation.NewWindow:
                    inMainWindow = false;
                    break;

                case Workspace.WorkspaceLaunchLocation.AskAtLaunch:

                    var choice = UIService.ShowYesNoCancelMessage(
                        ImageResources.RibbonLayoutLarge,
                        MsgResources.DoYouWantToLaunchTheWorkspaceInANewWindowOrInTheMainWindow,
                        BusinessResources.WorkspaceLaunchLocation_NewWindow,
                        UIResources.lblCancel,
                        BusinessResources.WorkspaceLaunchLocation_MainWindow,
                        string.Empty
                    );

                    // The dialog's No button is the one labelled Cancel, so this result aborts the
                    // launch.
                    if (choice == DialogResult.No)
                    {
                        return;
                    }

                    // Yes is the new-window button; any other result besides No is taken as the
                    // main-window choice.
                    inMainWindow = choice != DialogResult.Yes;
                    break;
            }

            if (inMainWindow)
            {
                // A main window that is not splitable cannot host the layout, so the launch ends
                // without a message.
                if (UIManager.FrmMain is not ISplitableForm frmMain)
                {
                    return;
                }

                // More than one child means the main window is already split, and the saved tree
                // could not be laid over it.
                if (frmMain.SplitableTabContainer.Children.Length > 1)
                {
                    UIService.ShowErrorMessage(MsgResources.CantOpenAWorkspaceInTheMainWindowIfItIsAlreadySplit);
                    return;
                }
            }

            // Stays null for a main-window launch; otherwise Launch fills it with the window that
            // hosts the first opened session.
            UndockedContainerWindowController undockedWindow = null;
            var item = Launch(engine, workspace.Root, inMainWindow, ref undockedWindow);

            // The analytics event is recorded before the null check, so it is also logged when
            // Launch fails.
            AnalyticsManager.AddFeatureEvent(EngineCurrencyManager.CurrentUIEngine, FeatureType.WindowLayout, "Open", inMainWindow ? "MainWindow" : "NewWindow");
            
            // Null means some session could not be opened or some tab or split held nothing, and
            // Launch abandoned the whole tree.
            if (item == null)
            {
                return;
            }

            // The new undocked window takes precedence; without one, the main form is used and may
            // be null if it is not splitable, in which case Split and RestoreSize do nothing.
            ISplitableForm splitableForm = undockedWindow ?? UIManager.FrmMain as ISplitableForm;
            Split(item, splitableForm);

            if (undockedWindow != null)
            {
                // The window is sized to the saved root dimensions and centered before the ratios
                // below are read from the container frame.
                undockedWindow.ShouldResizeToPreferredSizeOnShown = false;
                undockedWindow.Window.SetContentSize(new CGSize(workspace.Root.Width, workspace.Root.Height));
                undockedWindow.Window.Center();
            }
            

            if (splitableForm != null)
            {
                // Example: a container frame 1600 wide for a saved root 800 wide gives a width
                // ratio of 2, so a pane saved at 400 is set to 800.
                RestoreSize(item, splitableForm.SplitableTabContainer,
                    splitableForm.SplitableTabContainer.View.Frame.Width / item.Size.Width,
                    splitableForm.SplitableTabContainer.View.Frame.Height / item.Size.Height
                );
            }

            if (undockedWindow != null)
            {
                // After a 300 ms delay the continuation marshals back through ThreadManager.Invoke
                // to bring the undocked window to the front as key window.
                System.Threading.Tasks.Task.Delay(300).ContinueWith(_ => ThreadManager.Invoke(() => undockedWindow.Window.MakeKeyAndOrderFront(undockedWindow)));
            }
        }

        /// <summary>
        /// A layout that fails to load yields null, which the overload above ignores without a
        /// message.
        /// </summary>
        public static void ExecuteLayout(ConnectionEngine engine, string name)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            ExecuteLayout(engine, GetLayout(engine, name));
        }

        /// <summary>
        /// Any exception from resolving or deserializing the file is logged only at debug level,
        /// and null is returned instead.
        /// </summary>
        public static Workspace GetLayout(ConnectionEngine engine, string name)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            try
            {
                string filePath = GetLayoutFileName(name);
                return SerializationManager.LoadObjectFromFile<Workspace>(filePath);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return default;
            }
        }

        /// <summary>
        /// Names come from every file in the directory, whatever its extension, and no file is
        /// parsed; a file named ".xml" yields an empty name and is skipped.
        /// </summary>
        public static string[] GetLayoutNames(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var files = Directory.GetFiles(FileManager.CurrentWorkspacesDirectory);

            var names = new List<string>();

            foreach (var file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);

                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }

                names.Add(fileName);
            }

            return names.ToArray();
        }

        /// <summary>
        /// Each file is deserialized; files that throw or yield null are left out, so this array
        /// can be shorter than GetLayoutNames.
        /// </summary>
        public static Workspace[] GetLayouts(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var files = Directory.GetFiles(FileManager.CurrentWorkspacesDirectory);

            var layouts = new List<Workspace>();

            foreach (var file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);

                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }

                Workspace item = null;

                try
                {
                    item = SerializationManager.LoadObjectFromFile<Workspace>(file);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                if (item == null)
                {
                    continue;
                }

                layouts.Add(item);
            }

            return layouts.ToArray();
        }

        /// <summary>
        /// Same name returns true without touching disk. Otherwise the layout is loaded, renamed,
        /// and saved with overwrite off, so an existing target prompts and declining returns false
        /// while the old file stays.
        /// </summary>
        public static bool RenameLayout(ConnectionEngine engine, string oldName, string newName)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName))
            {
                return false;
            }

            if (oldName == newName)
            {
                return true;
            }

            try
            {
                var workspace = GetLayout(engine, oldName);

                if (workspace == null)
                {
                    return false;
                }

                workspace.Name = newName;

                // Example: renaming "Work" to "work" on a case-insensitive disk finds the old file
                // as the target, prompts, writes it in place, and counts one matching file, so
                // nothing is deleted.
                if (SaveLayout(engine, workspace, false))
                {
                    // A name differing only by case may map to the same file, which must be kept;
                    // the old file is deleted only when it is a separate entry.
                    if (!string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase) || Array.FindAll(Directory.GetFiles(FileManager.CurrentWorkspacesDirectory), f => string.Equals(Path.GetFileName(f), Path.GetFileName(GetLayoutFileName(oldName)), StringComparison.OrdinalIgnoreCase)).Length > 1)
                    {
                        // Runs only after a successful save, so a failed save never loses the
                        // original layout.
                        DeleteLayout(engine, oldName);
                    }
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Errors in GetLayout are already caught there, so this catches failures from
                // saving, listing or deleting.
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToRenameXWorkspace, oldName));
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// The file name is taken from workspace.Name. With overwrite off, an existing file
        /// triggers a confirmation; declining returns false without writing. The analytics event is
        /// sent only after a write that did not throw.
        /// </summary>
        public static bool SaveLayout(ConnectionEngine engine, Workspace workspace, bool overwrite = true)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (workspace == null || string.IsNullOrEmpty(workspace.Name))
            {
                return false;
            }

            string filePath = GetLayoutFileName(workspace.Name);

            try
            {
                if (!overwrite && File.Exists(filePath))
                {
                    if (!UIService.ShowConfirmationMessage(MsgResources.ThisWorkspaceNameAlreadyExistsOverwriteIt))
                    {
                        return false;
                    }
                }

                SerializationManager.SaveObjectToFile(filePath, workspace);

                AnalyticsManager.AddFeatureEvent(engine, FeatureType.WindowLayout, "Save");
                return true;
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToSaveXWorkspace, workspace.Name));
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// The name is used verbatim as the file name plus ".xml"; for example, "Dev" becomes
        /// Dev.xml inside the workspaces directory.
        /// </summary>
        private static string GetLayoutFileName(string name)
        {
            return FileUtils.Combine(FileManager.CurrentWorkspacesDirectory, name + ".xml");
        }

        /// <summary>
        /// Dispatches on the runtime type; null or any other subtype yields null, which aborts
        /// every enclosing level.
        /// </summary>
        private static BaseItem Launch(ConnectionEngine engine, BaseWorkspaceItem baseItem, bool inMainWindow, ref UndockedContainerWindowController undockedWindow)
        {
            if (baseItem == null)
            {
                return null;
            }

            if (baseItem is WorkspaceSplitItem splitItem)
            {
                return Launch(engine, splitItem, inMainWindow, ref undockedWindow);
            }

            if (baseItem is WorkspaceTabItem tabItem)
            {
                return Launch(engine, tabItem, inMainWindow, ref undockedWindow);
            }
            
            return null;
        }
        /// <summary>
        /// A single null child or failed child discards the whole split, so one unopenable session
        /// fails the entire layout.
        /// </summary>
        private static SplitItem Launch(ConnectionEngine engine, WorkspaceSplitItem splitItem, bool inMainWindow, ref UndockedContainerWindowController undockedWindow)
        {
            if (splitItem.Children == null || splitItem.Children.Length < 1)
            {
                return null;
            }

            var children = new List<BaseItem>();

            foreach (var child in splitItem.Children)
            {
                if (child == null)
                {
                    return null;
                }

                var childItem = Launch(engine, child, inMainWindow, ref undockedWindow);

                if (childItem == null)
                {
                    return null;
                }

                children.Add(childItem);
            }

            if (children.Count < 1)
            {
                return null;
            }

            // The saved width and height are kept so RestoreSize can scale them later.
            return new SplitItem(children.ToArray(), splitItem.IsVertical, new CGSize(splitItem.Width, splitItem.Height));
        }

        private static TabItem Launch(ConnectionEngine engine, WorkspaceTabItem tabItem, bool inMainWindow, ref UndockedContainerWindowController undockedWindow)
        {
            if (tabItem.Sessions == null || tabItem.Sessions.Length < 1)
            {
                return null;
            }

            OpenConnectionMode openMode;
            // In the main window, or once an undocked window exists, sessions open as plain tabs
            // in that host; otherwise the first session opens docked and forced into a tab, and
            // its TabHost becomes the undocked window.
            if (inMainWindow || undockedWindow != null)
            {
                openMode = OpenConnectionMode.Tab;
            }
            else
            {
                openMode = OpenConnectionMode.Docked | OpenConnectionMode.ForceOpenInTab;
            }

            List<EmbeddedContainerViewController> items = new List<EmbeddedContainerViewController>();

            foreach (var sessionItem in tabItem.Sessions)
            {
                // Quick-connect entries reopen as an empty terminal view rather than a stored
                // connection.
                if (sessionItem.ItemType == WorkspaceSessionItem.Type.QuickConnect)
                {
                    if (EmbeddedViewManager.Open(engine, null,
							new EmbeddedTerminalViewController(engine), false, new OpenConnectionParameter(openMode),
							false, ImageResources.SessionCommandLineSmall, true, undockedWindow) is not EmbeddedContainerViewController quickConnectItem)
					{
						return null;
					}

                    // Outside the main window the host must be an undocked window; unlike stored
                    // connections, failure here ends without an error message.
                    if (!inMainWindow)
                    {
                        if (quickConnectItem.TabHost is not UndockedContainerWindowController quickConnectUndockedWindow)
                        {
                            return null;
                        }

                        undockedWindow = quickConnectUndockedWindow;
                    }

                    items.Add(quickConnectItem);
                }
                else
                {
                    // Looks the session up by saved ID in the data source engine rather than the
                    // engine parameter; a deleted connection aborts the launch with an error.
                    var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(sessionItem.ID);

                    if (connection == null)
                    {
                        UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionWithIDXCouldNotBeFound, sessionItem.ID));
                        return null;
                    }

                    // FocusApplication is off so each opened session does not pull focus while the
                    // layout is being built.
                    var parameter = new OpenConnectionParameter(openMode) { FocusApplication = false };

                    // Only embedded results can be placed in the layout; any other kind of result
                    // aborts with an error.
                    if (ConnectionManager.OpenConnection(EngineCurrencyManager.DataSourceEngine, connection, parameter, undockedWindow) is not EmbeddedConnectionResult connectionResult)
                    {
                        UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, sessionItem.ID));
                        return null;
                    }

                    if (connectionResult.EmbeddedContainer is not EmbeddedContainerViewController containerViewController)
                    {
                        UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, sessionItem.ID));
                        return null;
                    }

                    if (!inMainWindow)
                    {
                        if (containerViewController.TabHost is not UndockedContainerWindowController containerUndockedWindow)
                        {
                            UIService.ShowErrorMessage(string.Format(MsgResources.TheWorkspaceSessionXWithIDXCouldNotOpenInEmbeddedMode, connection.Name, sessionItem.ID));
                            return null;
                        }

                        undockedWindow = containerUndockedWindow;
                    }

                    // The saved broadcasting flag is re-applied after the session has opened.
                    if (sessionItem.IsBroadcasting)
					{
						TerminalBroadcastManager.StartBroadcasting(containerViewController);
					}

					items.Add(containerViewController);
				}
            }

            // Controllers stay in session order, so the last one is what LastTabItem returns for
            // Split.
            return new TabItem(items.ToArray(), new CGSize(tabItem.Width, tabItem.Height));
        }

        /// <summary>
        /// Walks the saved tree and the container's children in parallel by index, which relies on
        /// Split having created the same number and order of children. Example: a child saved at
        /// 400x300 with ratios 2 and 1.5 gets a frame of 800x450.
        /// </summary>
        private static void RestoreSize(SplitItem splitItem, SplitableTabContainerViewController splitableTabContainer, NFloat widthRatio, NFloat heightRatio)
        {
            if (splitItem == null || splitableTabContainer == null)
            {
                return;
            }

            for (int i = 0; i < splitItem.Children.Length; i++)
            {
                var child = splitItem.Children[i];
                var view = splitableTabContainer.Children[i];

                view.View.SetFrameSize(new CGSize(child.Size.Width * widthRatio, child.Size.Height * heightRatio));

                // Recursion only happens when both sides are splits; the same root ratios apply at
                // every depth.
                if (child is SplitItem childSplitItem && view is SplitableTabContainerViewController splitableChild)
                {
                    RestoreSize(childSplitItem, splitableChild, widthRatio, heightRatio);
                }
            }
        }

        /// <summary>
        /// For a split with n children, SplitTabView is called n-1 times, each on the last tab of a
        /// child except the final one, in the split's orientation. A child without a last tab stops
        /// the remaining splits.
        /// </summary>
        private static bool Split(SplitItem item, ISplitableForm splitableForm)
        {
            if (splitableForm == null)
            {
                return false;
            }

            if (item.Children == null || item.Children.Length < 1)
            {
                return false;
            }

            List<SplitItem> splitItems = new List<SplitItem>();

            for (int i = 0; i < item.Children.Length; i++)
            {
                var child = item.Children[i];

                if (i < item.Children.Length - 1)
                {
                    var view = child.LastTabItem;

                    if (view == null)
                    {
                        return false;
                    }

                    splitableForm.SplitTabView(view, item.IsVertical);
                }

                if (child is SplitItem splitItem)
                {
                    splitItems.Add(splitItem);
                }
            }

            // Nested splits are processed only after all siblings at this level have been split.
            foreach (var splitItem in splitItems)
            {
                Split(splitItem, splitableForm);
            }

            return false;
        }

        /// <summary>
        /// Runtime counterpart of a saved layout node, holding its saved size and the controllers
        /// opened for it.
        /// </summary>
        private abstract class BaseItem
        {
            public CGSize Size { get; set; }

            public abstract EmbeddedContainerViewController LastTabItem { get; }
        }

        private class SplitItem : BaseItem
        {
            private readonly BaseItem[] children;
            private readonly bool isVertical;

            public SplitItem(BaseItem[] children, bool isVertical, CGSize size)
            {
                this.children = children;
                this.isVertical = isVertical;
                Size = size;
            }

            public BaseItem[] Children => children;

            public bool IsVertical => isVertical;

            /// <summary>
            /// Descends through the last child at each level, so it yields the last tab of the
            /// rightmost leaf, or null when any level is empty.
            /// </summary>
            public override EmbeddedContainerViewController LastTabItem
            {
                get
                {
                    if (children == null || children.Length < 1)
                    {
                        return null;
                    }

                    var child = children[children.Length - 1];

                    if (child == null)
                    {
                        return null;
                    }

                    return child.LastTabItem;
                }
            }
        }

        private class TabItem : BaseItem
        {
            private readonly EmbeddedContainerViewController[] tabItems;

            public TabItem(EmbeddedContainerViewController[] tabItems, CGSize size)
            {
                this.tabItems = tabItems;
                Size = size;
            }

            /// <summary>
            /// Null for an empty tab list; otherwise the last session opened in this tab.
            /// </summary>
            public override EmbeddedContainerViewController LastTabItem
            {
                get
                {
                    if (tabItems == null || tabItems.Length < 1)
                    {
                        return null;
                    }

                    return tabItems[tabItems.Length - 1];
                }
            }
        }
    }
}
