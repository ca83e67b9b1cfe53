/*
 * Manages a tree of split panes that hold tab containers. Each node keeps an ordered child list of
 * leaf tab containers or nested nodes, and rebuilds its own split view's subviews from that list.
 * Splitting either adds a new leaf beside the current one in this node or wraps the leaf in a new
 * child node with a different orientation. Removing children collapses a node that is left with
 * one child back into its parent. Leaf focus, empty and previous-tab events travel up the
 * `_parent` links, and the root alone decides which leaf is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.MMTabBar;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// One node of the split tree. A node built with a parent is a nested split; a node with no
    /// parent is the root that owns the active-leaf state for the whole tree.
    /// </summary>
    public class SplitableTabContainerViewController : BaseViewController
    {
        /// <summary>
        /// Keeps the "frame" observer from being removed twice, since both `Release` and
        /// `RemoveEmptyContainer` call `RemoveObservers`.
        /// </summary>
        private bool _hasUnregisteredObservers;

        /// <summary>
        /// Null for the root. `RemoveEmptyContainer` clears it after the node hands its only child
        /// to the parent, and moving a nested node into a new parent reassigns it.
        /// </summary>
        private SplitableTabContainerViewController _parent;

        /// <summary>
        /// Created in `LoadView`; its subviews are rebuilt from `_containers` by `RefreshDisplay`.
        /// </summary>
        private NSSplitView _splitView;

        /// <summary>
        /// Ordered direct children. After `RefreshDisplay` the list order is the pane order, and
        /// indexes here drive insert positions and neighbour focus.
        /// </summary>
        private readonly List<BaseViewController> _containers = new List<BaseViewController>();

        /// <summary>
        /// Split view subclass that only changes the divider colour; each constructor forwards to
        /// the matching `NSSplitView` constructor.
        /// </summary>
        private class BaseSplitView : NSSplitView
        {
            public BaseSplitView(CGRect frameRect) : base(frameRect) { }
            public BaseSplitView() { }
            public BaseSplitView(NSCoder coder) : base(coder) { }
            public BaseSplitView(NSObjectFlag t) : base(t) { }
            public BaseSplitView(nint handle) : base(handle) { }

            public override NSColor DividerColor => NSColor.ControlShadow;
        }

        /// <summary>
        /// Limits divider dragging for stacked panes (non-vertical dividers) when tabs are shown on
        /// undocked windows; otherwise it keeps the proposed positions.
        /// </summary>
        private class InternalNSSplitViewDelegate : NSSplitViewDelegate
        {
            public InternalNSSplitViewDelegate()
            {
            }

            /// <summary>
            /// Returning true lets the split view resize every pane itself when its own size
            /// changes.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return true;
            }

            /// <summary>
            /// Raises the minimum divider position by 25 points in the limited case. For example, a
            /// proposed 0 becomes 25, so the pane before the divider keeps at least 25 points.
            /// </summary>
            public override nfloat SetMinCoordinateOfSubview(NSSplitView splitView, nfloat proposedMinimumPosition, nint subviewDividerIndex)
            {
                if (splitView.IsVertical)
                {
                    return proposedMinimumPosition;
                }

                if (!OptionManager.Options.ShowTabsOnUndockedWindows)
                {
                    return proposedMinimumPosition;
                }


                return proposedMinimumPosition + 25;
            }

            /// <summary>
            /// Lowers the maximum by 25 points only when the proposal exceeds 25, so the result is
            /// never below zero. For example, 300 becomes 275, while 20 stays 20.
            /// </summary>
            public override nfloat SetMaxCoordinateOfSubview(NSSplitView splitView, nfloat proposedMaximumPosition, nint subviewDividerIndex)
            {
                if (splitView.IsVertical)
                {
                    return proposedMaximumPosition;
                }

                if (!OptionManager.Options.ShowTabsOnUndockedWindows)
                {
                    return proposedMaximumPosition;
                }

                if (proposedMaximumPosition > 25)
                {
                    return proposedMaximumPosition - 25;
                }

                return proposedMaximumPosition;
            }
        }

        /// <summary>
        /// Builds a node around one leaf. Because the child list is empty, `AddTabContainer`
        /// appends the leaf and sizes it to the split view, then focus is moved onto it.
        /// </summary>
        public SplitableTabContainerViewController(TabContainerViewController tabContainer, SplitableTabContainerViewController parent = null)
        {
            _parent = parent;
            AddTabContainer(null, tabContainer);
            SetFocusOn(tabContainer);
        }

        /// <summary>
        /// Native-handle constructor; it adds no children.
        /// </summary>
        public SplitableTabContainerViewController(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Archive constructor; it adds no children.
        /// </summary>
        public SplitableTabContainerViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Searches every leaf in the subtree, not only direct children, and returns the first with
        /// `IsActive` set, or null if none is.
        /// </summary>
        public TabContainerViewController ActiveTabContainer => TabContainers.FirstOrDefault(tabContainer => tabContainer.IsActive);

        /// <summary>
        /// Returns a copy, so callers can iterate while the node changes its list.
        /// </summary>
        public BaseViewController[] Children => _containers.ToArray();

        public bool IsRoot => _parent == null;

        public NSSplitView SplitView => _splitView;

        /// <summary>
        /// Flattens the tabs of every leaf in the subtree, depth-first, in child order.
        /// </summary>
        public IEnumerable<NSViewController> TabViews
        {
            get
            {
                var returnViews = new List<NSViewController>();

                foreach (var container in _containers)
                {
                    if (container is TabContainerViewController tabContainerViewController)
                    {
                        returnViews.AddRange(tabContainerViewController.TabViews);
                    }
                    if (container is SplitableTabContainerViewController splitableTabContainerViewController)
                    {
                        returnViews.AddRange(splitableTabContainerViewController.TabViews);
                    }
                }

                return returnViews;
            }
        }

        /// <summary>
        /// Follows the `_parent` links up to the node with no parent.
        /// </summary>
        private SplitableTabContainerViewController Root
        {
            get
            {
                if (_parent == null) { return this; }
                return _parent.Root;
            }
        }

        /// <summary>
        /// Lists every leaf depth-first in child order; `SetActiveContainer` and
        /// `ActiveTabContainer` use it.
        /// </summary>
        private TabContainerViewController[] TabContainers
        {
            get
            {
                var returnContainer = new List<TabContainerViewController>();

                foreach (var container in _containers)
                {
                    if (container is TabContainerViewController tabContainerViewController)
                    {
                        returnContainer.Add(tabContainerViewController);
                    }
                    else if (container is SplitableTabContainerViewController splitableTabContainerViewController)
                    {
                        returnContainer.AddRange(splitableTabContainerViewController.TabContainers);
                    }
                }

                return returnContainer.ToArray();
            }
        }

        #region Handle Focus events from subViews

        /// <summary>
        /// Handles focus on a leaf. It ignores senders that are not leaves, are already active or
        /// are not direct children, so only the node that owns the leaf reacts. The active flag is
        /// set through the root, then the embedded content is focused and the window is updated.
        /// </summary>
        public void ContainerBecameFocusedContainer(object sender, EventArgs e)
        {
            if (!(sender is TabContainerViewController container))
            {
                return;
            }

            if (container.IsActive)
            {
                return;
            }

            if (!_containers.Contains(container))
            {
                return;
            }

            using (var disablerInstance = new SetControlStatesDisabler(true))
            {
                SetActiveContainer(container, container);

                if (container.ActiveTabView is EmbeddedContainerViewController embeddedContainerViewController)
                {
                    embeddedContainerViewController.EmbeddedViewContext.FocusContent();
                }

                EmbeddedViewManager.UpdateContainerWindow(container.View.Window, container.ActiveTabView as IEmbeddedContainerView);
            }
        }

        /// <summary>
        /// Drops a leaf whose last tab is gone. The root keeps its last remaining child, so the
        /// tree never becomes empty.
        /// </summary>
        public void ContainerRemovedLastTab(object sender, EventArgs e)
        {
            if (!(sender is TabContainerViewController container))
            {
                return;
            }

            if (_parent == null && Children.Length <= 1)
            {
                return;
            }

            RemoveTabContainer(container);
        }

        #endregion

        /// <summary>
        /// Depth-first search for the leaf whose `Contains` accepts the view. Returns the first
        /// match, or null.
        /// </summary>
        public TabContainerViewController FindContainer(NSViewController view)
        {
            foreach (var child in _containers)
            {
                if (child is TabContainerViewController childcontainer)
                {
                    if (childcontainer.Contains(view))
                    {
                        return childcontainer;
                    }
                }
                if (child is SplitableTabContainerViewController childsplit)
                {
                    var result = childsplit.FindContainer(view);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Handler for a leaf's previous-tab request; moves focus to a neighbour of the sender
        /// within this node.
        /// </summary>
        public void FocusPreviousTab(object sender, EventArgs e)
        {
            if (!(sender is TabContainerViewController container))
            {
                return;
            }

            FocusPreviousInContainer(container);
        }

        /// <summary>
        /// Depth-first list of all leaves, in child order.
        /// </summary>
        public TabContainerViewController[] GetAllTabContainers()
        {
            var returnValue = new List<TabContainerViewController>();

            foreach (var viewListChild in _containers)
            {
                if (viewListChild is TabContainerViewController container)
                {
                    returnValue.Add(container);
                }
                else if (viewListChild is SplitableTabContainerViewController splitableTabContainerViewController)
                {
                    returnValue.AddRange(splitableTabContainerViewController.GetAllTabContainers());
                }
            }

            return returnValue.ToArray();
        }

        /// <summary>
        /// Finds the leaf whose tab bar is this exact object (reference comparison), searching
        /// nested nodes too.
        /// </summary>
        public TabContainerViewController GetTabContainerFromTabBar(MMTabBarView tabBar)
        {
            foreach (var child in _containers)
            {
                if (child is TabContainerViewController tabContainer)
                {
                    if (tabContainer.TabBarView == tabBar)
                    {
                        return tabContainer;
                    }
                }
                if (child is SplitableTabContainerViewController childsplit)
                {
                    var result = childsplit.GetTabContainerFromTabBar(tabBar);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the root view and a thin-divider split view that fills it and resizes with it.
        /// The "frame" observer registered here is balanced by `RemoveObservers`.
        /// </summary>
        public override void LoadView()
        {
            View = new BaseView(new CGRect(0, 0, 100, 100));
            _splitView = new BaseSplitView();
            _splitView.Delegate = new InternalNSSplitViewDelegate();
            _splitView.DividerStyle = NSSplitViewDividerStyle.Thin;
            View.AddSubview(SplitView);
            SplitView.Frame = new CGRect(0, 0, View.Frame.Width, View.Frame.Height);
            SplitView.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable | NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MaxXMargin;
            SplitView.AddObserver(this, "frame", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Snaps the split view back to the full size and zero origin of the host view whenever its
        /// frame changes. Each correction changes the frame again and re-enters, but the second
        /// pass finds nothing to fix. Other key paths go to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context)
        {
            if (keyPath == "frame" && control == SplitView)
            {
                if (SplitView.Frame.Width != View.Frame.Width || SplitView.Frame.Height != View.Frame.Height)
                {
                    SplitView.SetFrameSize(new CGSize(View.Frame.Width, View.Frame.Height));
                }
                if (SplitView.Frame.X != 0 || SplitView.Frame.Y != 0)
                {
                    SplitView.SetFrameOrigin(new CGPoint(0, 0));
                }
            }
            else
            {
                base.ObserveValue(keyPath, control, change, context);
            }
        }

        /// <summary>
        /// Detaches every pane and re-adds the child views in list order. Nested nodes are rebuilt
        /// first, so the whole subtree matches the child lists.
        /// </summary>
        public void RefreshDisplay()
        {
            foreach (var sub in SplitView.Subviews)
            {
                sub.RemoveFromSuperview();
            }
            foreach (var child in _containers)
            {
                (child as SplitableTabContainerViewController)?.RefreshDisplay();

                SplitView.AddSubview(child.View);
            }
        }

        /// <summary>
        /// Splits inside the node that directly owns the leaf. A null `tabView` makes the split use
        /// the leaf's active tab.
        /// </summary>
        public void Split(TabContainerViewController tabContainer, NSViewController tabView, bool vertically = true)
        {
            if (tabContainer == null)
            {
                return;
            }

            var parentContainer = SplittableTabContainerGetSplittableTabContainer(tabContainer);

            if (parentContainer != null)
            {
                parentContainer.SplittableTabContainerSplitTab(tabContainer, tabView, vertically);
            }
        }

        /// <summary>
        /// Adds `newTab` to the leaf first, at index 0 when `previous` is set, otherwise at the
        /// end, and then splits that tab off into its own pane.
        /// </summary>
        public void Split(TabContainerViewController tabContainer, NSViewController newTab, bool previous, bool vertically)
        {
            if (tabContainer == null || newTab == null)
            {
                return;
            }

            var parentContainer = SplittableTabContainerGetSplittableTabContainer(tabContainer);

            if (parentContainer._containers.Contains(tabContainer))
            {
                if (newTab is EmbeddedContainerViewController embeddedContainerViewController)
                {
                    // An SSH terminal tab gets a 500 by 40 frame before it joins the leaf.
                    if (embeddedContainerViewController.EmbeddedView != null)
                    {
                        if (embeddedContainerViewController.EmbeddedView.IsSSHTerminal)
                        {
                            newTab.View.SetFrameSize(new CGSize(500, 40));
                        }
                    }
                }

                if (previous)
                {
                    tabContainer.InsertNewTab(newTab, 0);
                }
                else
                {
                    tabContainer.AddNewTab(newTab);
                }
                parentContainer.SplittableTabContainerSplitTab(tabContainer, newTab, vertically);
            }
        }

        /// <summary>
        /// Finds the leaf holding the view, then splits at that tab inside the leaf's owning node;
        /// it does nothing if no leaf holds the view.
        /// </summary>
        public void Split(NSViewController viewController, bool vertically = true)
        {
            if (viewController == null)
            {
                return;
            }
            var tabContainer = FindContainer(viewController);

            if (tabContainer == null)
            {
                return;
            }

            var parentContainer = SplittableTabContainerGetSplittableTabContainer(tabContainer);

            if (parentContainer != null)
            {
                parentContainer.SplittableTabContainerSplitTab(tabContainer, viewController, vertically);
            }
        }

        /// <summary>
        /// Splits the active leaf at its active tab; it does nothing when no leaf is active.
        /// </summary>
        public void SplitActive(bool vertically = true)
        {
            var tabContainer = ActiveTabContainer;

            if (tabContainer == null)
            {
                return;
            }

            var parentContainer = SplittableTabContainerGetSplittableTabContainer(tabContainer);

            if (parentContainer != null)
            {
                parentContainer.SplittableTabContainerSplitTab(tabContainer, null, vertically);
            }
        }

        /// <summary>
        /// Serialises this subtree recursively, recording this view's size, the split orientation
        /// and the children in pane order.
        /// </summary>
        public WorkspaceSplitItem ToWorkspaceSplitItem()
        {
            var size = View.Frame.Size;
            var vertical = SplitView.IsVertical;

            var workspaceItems = new List<BaseWorkspaceItem>();

            foreach (var viewListChild in _containers)
            {
                if (viewListChild is TabContainerViewController container)
                {
                    workspaceItems.Add(container.ToWorkspaceTabItem());
                }

                if (viewListChild is SplitableTabContainerViewController childview)
                {
                    workspaceItems.Add(childview.ToWorkspaceSplitItem());
                }
            }

            return new WorkspaceSplitItem((float)size.Width, (float)size.Height, vertical, workspaceItems.ToArray());
        }

        /// <summary>
        /// Adds the view to the active leaf, at the front when `atStart` is set; it does nothing if
        /// no leaf is active.
        /// </summary>
        public void AddNewTab(NSViewController viewToEmbed, bool atStart = false)
        {
            var activeContainer = ActiveTabContainer;

            if (activeContainer != null)
            {
                if (atStart)
                {
                    activeContainer.InsertNewTab(viewToEmbed, 0);
                }
                else
                {
                    activeContainer.AddNewTab(viewToEmbed);
                }
            }
        }

        /// <summary>
        /// Exported as the "performClose:" selector, so that action reaches the active leaf.
        /// </summary>
        [Export("performClose:")]
        public void PerformClose(NSObject sender)
        {
            var activeContainer = ActiveTabContainer;

            activeContainer?.PerformClose(sender);
        }

        /// <summary>
        /// Removes the frame observer only when the base release reports success.
        /// </summary>
        public override bool Release()
        {
            var ret = base.Release();

            if (!ret) { return false; }

            RemoveObservers();

            return true;
        }

        /// <summary>
        /// Outside batch mode, if the tab is the leaf's only tab, focus moves to the previous pane
        /// before the tab is removed. If the leaf is empty afterwards, it is told through
        /// `RemoveLastTab`.
        /// </summary>
        public void RemoveTab(NSViewController viewToRemove, bool batch = false)
        {
            var tabContainer = FindContainer(viewToRemove);

            if (tabContainer != null)
            {
                if (!batch)
                {
                    if (tabContainer.TabViews.Count() == 1)
                    {
                        if (tabContainer.TabViews.Contains(viewToRemove))
                        {
                            tabContainer.FocusPreviousTab();
                        }
                    }
                }

                tabContainer.RemoveTab(viewToRemove);

                if (tabContainer.TabViews.Count() <= 0)
                {
                    tabContainer.RemoveLastTab();
                }
            }
        }

        /// <summary>
        /// Selects the tab in its leaf and focuses that leaf, then updates the window from the
        /// leaf's active tab inside a disabler scope.
        /// </summary>
        public void SelectTab(NSViewController viewToSelect)
        {
            var tabContainer = FindContainer(viewToSelect);

            if (tabContainer != null)
            {
                tabContainer.SelectTab(viewToSelect);

                using (var disablerInstance = new SetControlStatesDisabler(true))
                {
                    var result = SetFocusOn(tabContainer, false);
                    EmbeddedViewManager.UpdateContainerWindow(tabContainer.View.Window, tabContainer.ActiveTabView as IEmbeddedContainerView);
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Reading `View` makes AppKit call `LoadView` if the view is not loaded yet, creating
            // the split view and its observer.
            var view = View;
        }

        #region Manage container

        /// <summary>
        /// Subscribes to leaves only; leaves inside a nested node are subscribed by that node.
        /// </summary>
        private void AddContainer(BaseViewController tabContainer)
        {
            if (tabContainer is TabContainerViewController container)
            {
                RegisterHandlerOnContainer(container);
            }

            _containers.Add(tabContainer);
        }

        /// <summary>
        /// With no sibling, or a sibling that is not a direct child, the new leaf is appended. A
        /// first child is sized to the split view; otherwise the last child's frame is halved with
        /// it. With a sibling at index 2, the new leaf goes in at index 3 and shares the sibling's
        /// frame.
        /// </summary>
        private void AddTabContainer(TabContainerViewController siblingContainer, TabContainerViewController newContainer, bool vertically = true)
        {
            if (newContainer == null)
            {
                return;
            }

            var count = _containers.Count;
            var siblingIndex = siblingContainer == null ? -1 : _containers.IndexOf(siblingContainer);

            if (siblingIndex < 0)
            {
                AddContainer(newContainer);

                if (count <= 0)
                {
                    newContainer.View.SetFrameSize(new CGSize(SplitView.Frame.Width, SplitView.Frame.Height));
                }
                else
                {
                    StackContainerViewSplit(newContainer, _containers[count - 1], vertically);
                }
            }
            else
            {
                InsertContainerAt(siblingIndex + 1, newContainer);
                StackContainerViewSplit(newContainer, siblingContainer, vertically);
            }

            RefreshDisplay();
        }

        /// <summary>
        /// Like `AddContainer`, but inserts at a position; used to keep pane order when splitting
        /// or replacing a child.
        /// </summary>
        private void InsertContainerAt(int index, BaseViewController tabContainer)
        {
            if (tabContainer is TabContainerViewController container)
            {
                RegisterHandlerOnContainer(container);
            }

            _containers.Insert(index, tabContainer);
        }

        /// <summary>
        /// Unsubscribes a leaf and removes it. If one child remains and `removeObserver` is true,
        /// the node collapses into its parent; callers pass false while swapping children so it
        /// does not collapse mid-swap.
        /// </summary>
        private void RemoveContainer(BaseViewController tabContainer, bool removeObserver = true)
        {
            if (tabContainer is TabContainerViewController container)
            {
                UnregisterHandlerOnContainer(container);
            }

            _containers.Remove(tabContainer);

            if (_containers.Count == 1 && removeObserver)
            {
                RemoveEmptyContainer();
            }
        }

        /// <summary>
        /// An index past the end is ignored. Otherwise this follows the same unsubscribe and
        /// collapse rule as `RemoveContainer`.
        /// </summary>
        private void RemoveContainerAt(int index, bool removeObserver = true)
        {
            if (index < _containers.Count)
            {
                if (_containers[index] is TabContainerViewController container)
                {
                    UnregisterHandlerOnContainer(container);
                }
                _containers.RemoveAt(index);

                if (_containers.Count == 1 && removeObserver)
                {
                    RemoveEmptyContainer();
                }
            }
        }

        private void RemoveObservers()
        {
            if (!_hasUnregisteredObservers)
            {
                SplitView.RemoveObserver(this, "frame");
                _hasUnregisteredObservers = true;
            }
        }

        /// <summary>
        /// If the leaf being removed is active, focus moves to the previous sibling, else the next
        /// one, else up through the parent chain.
        /// </summary>
        private void RemoveTabContainer(TabContainerViewController container)
        {
            if (_containers.Contains(container))
            {
                if (container.IsActive)
                {
                    int index = _containers.IndexOf(container);
                    if (index > 0)
                    {
                        var unused3 = SetFocusOn(_containers[index - 1], false);
                    }
                    else if (index < _containers.Count - 1)
                    {
                        var unused2 = SetFocusOn(_containers[index + 1], false);
                    }
                    else
                    {
                        var unused = SetFocusOn(null, false);
                    }
                }

                // The root is read before removal, because the removal can collapse this node and
                // clear `_parent`, after which `Root` would return this detached node.
                var root = Root;
                RemoveContainer(container);

                using (new SetControlStatesDisabler(true))
                {
                    var activeContainer = root.ActiveTabContainer;
                    if (activeContainer != null)
                    {
                        EmbeddedViewManager.UpdateContainerWindow(activeContainer.View.Window, activeContainer.ActiveTabView as IEmbeddedContainerView);
                    }
                }

                RefreshDisplay();
            }
        }

        /// <summary>
        /// Walks up to the root, which sets `IsActive` true only on the given leaf and false on
        /// every other leaf in the tree.
        /// </summary>
        private void SetActiveContainer(BaseViewController container, TabContainerViewController activeContainer)
        {
            if (_parent != null)
            {
                _parent.SetActiveContainer(this, activeContainer);
                return;
            }

            Array.ForEach(TabContainers, tabContainer => tabContainer.IsActive = tabContainer == activeContainer);
        }

        /// <summary>
        /// Splits the bottom view's frame in half between the two views, keeping a 1-point offset.
        /// For an 800 by 600 frame with `horizon` true, top becomes x 401, 400 by 600 and bottom
        /// 400 by 600. With false, top becomes 800 by 300 and bottom y 301, 800 by 300.
        /// </summary>
        private void StackContainerViewSplit(BaseViewController topView, BaseViewController bottomView, bool horizon)
        {
            var bounds_x = bottomView.View.Frame.Width;
            var bounds_y = bottomView.View.Frame.Height;

            if (horizon)
            {
                topView.View.Frame = new CGRect(bounds_x / 2 + 1, 0, bounds_x / 2, bounds_y);
                bottomView.View.SetFrameSize(new CGSize(bounds_x / 2, bounds_y));
            }
            else
            {
                topView.View.SetFrameSize(new CGSize(bounds_x, bounds_y / 2));
                bottomView.View.Frame = new CGRect(0, bounds_y / 2 + 1, bounds_x, bounds_y / 2);
            }
        }

        /// <summary>
        /// Focuses the first leaf found depth-first. Returns false only when the subtree has no
        /// leaf.
        /// </summary>
        private bool SetFirstFocusableElement()
        {
            foreach (var child in _containers)
            {
                if (child is SplitableTabContainerViewController childsplit)
                {
                    if (childsplit.SetFirstFocusableElement())
                    {
                        return true;
                    }
                }
                else if (child is TabContainerViewController childcontainer)
                {
                    childcontainer.View.Focus();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A leaf is focused directly. A nested node descends into its first child, or its last
        /// child when `reverse` is set. If that fails, or the target is null, the parent is asked
        /// to focus this node, and the last fallback is this node's first leaf.
        /// </summary>
        private bool SetFocusOn(BaseViewController container, bool reverse = false)
        {
            if (container is TabContainerViewController c)
            {
                c.View.Focus();
                return true;
            }

            if (container is SplitableTabContainerViewController s)
            {
                if (s._containers.Count > 0)
                {
                    var result = s.SetFocusOn(s._containers[reverse ? s._containers.Count - 1 : 0], reverse);
                    if (result)
                    {
                        return true;
                    }
                }
            }
            if (_parent != null)
            {
                var result = _parent.SetFocusOn(this, reverse);
                if (result)
                {
                    return true;
                }
            }

            return SetFirstFocusableElement();
        }

        /// <summary>
        /// Moves focus to the previous sibling, reaching its last leaf through `reverse`. The first
        /// child moves to the next sibling instead. An only child, or a container not in the list,
        /// passes the request to the parent, and at the root the first leaf gets focus.
        /// </summary>
        private void FocusPreviousInContainer(BaseViewController container)
        {
            int index = _containers.IndexOf(container);

            if (index > 0)
            {
                var unused3 = SetFocusOn(_containers[index - 1], true);
            }
            else if (index == 0 && _containers.Count > 1)
            {
                var unused2 = SetFocusOn(_containers[index + 1]);
            }
            else if (_parent != null)
            {
                _parent.FocusPreviousInContainer(this);
            }
            else
            {
                var unused = Root.SetFirstFocusableElement();
            }
        }

        /// <summary>
        /// Depth-first search for the node whose direct child list holds the leaf (reference
        /// comparison). Returns null if no node does.
        /// </summary>
        private SplitableTabContainerViewController SplittableTabContainerGetSplittableTabContainer(TabContainerViewController container)
        {
            foreach (var child in _containers)
            {
                if (child == container)
                {
                    return this;
                }
                if (child is SplitableTabContainerViewController splitableTabContainerViewController)
                {
                    var result = splitableTabContainerViewController.SplittableTabContainerGetSplittableTabContainer(container);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Must stay the exact mirror of `UnregisterHandlerOnContainer`, or moved leaves would
        /// raise duplicate or stale handler calls.
        /// </summary>
        private void RegisterHandlerOnContainer(TabContainerViewController container)
        {
            container.DidRemoveLastTab += ContainerRemovedLastTab;
            container.DidBecomeFocusedContainer += ContainerBecameFocusedContainer;
            container.ShouldFocusPreviousTab += FocusPreviousTab;
        }

        /// <summary>
        /// Splits only a leaf with at least two tabs. When this node has fewer than two children or
        /// already has the requested orientation, the leaf is split in place. Otherwise the leaf is
        /// wrapped in a new child node, which does the split with the new orientation.
        /// </summary>
        private void SplittableTabContainerSplitTab(TabContainerViewController tabContainer, NSViewController newTab, bool vertically = true)
        {
            if (tabContainer == null)
            {
                return;
            }

            var tabViews = tabContainer.TabViews.ToArray();
            if (tabViews.Length <= 1)
            {
                return;
            }

            if (_containers.Count < 2 || vertically == this.SplitView.IsVertical)
            {
                SplitView.IsVertical = vertically;

                if (newTab == null)
                {
                    newTab = tabContainer.ActiveTabView;
                }

                // A tab not found in the leaf stops the split before anything changes.
                var index = Array.IndexOf(tabViews, newTab);
                if (index < 0)
                {
                    return;
                }

                // The tabs after `newTab` move to the new pane, or `newTab` alone moves if it is
                // last. With tabs A, B, C, D and `newTab` B, C and D move; with D, only D moves.
                var removeViews = new List<NSViewController>();
                if (index < tabViews.Length - 1)
                {
                    for (int i = index + 1; i < tabViews.Length; i++)
                    {
                        removeViews.Add(tabViews[i]);
                    }
                }
                else
                {
                    removeViews.Add(newTab);
                }

                removeViews.ForEach(viewController => tabContainer.RemoveTab(viewController));

                var splitedTabContainer = new TabContainerViewController(true, false, false);
                // Reading `View` loads the new leaf's view before tabs are added to it.
                var view = splitedTabContainer.View;

                removeViews.ForEach(viewController => splitedTabContainer.AddNewTab(viewController));

                // The new leaf goes right after the original leaf and takes half of its frame.
                AddTabContainer(tabContainer, splitedTabContainer, vertically);
            }
            else
            {
                var indexOf = _containers.IndexOf(tabContainer);
                CGRect orignialTabFrame = tabContainer.View.Frame;

                // The new node starts with the leaf as its only child, then takes over the leaf's
                // old frame, while the leaf moves to the origin inside it.
                SplitableTabContainerViewController splittableTabContainerViewController = new SplitableTabContainerViewController(tabContainer, this);

                splittableTabContainerViewController.View.Frame = orignialTabFrame;
                tabContainer.View.Frame = new CGRect(0, 0, splittableTabContainerViewController.View.Frame.Width, splittableTabContainerViewController.View.Frame.Height);

                StackContainerViewSplit(splittableTabContainerViewController, tabContainer, vertically);

                // Passing false keeps this node from collapsing while it briefly has one child
                // fewer, before the new node is put at the same index.
                RemoveContainerAt(indexOf, false);
                InsertContainerAt(indexOf, splittableTabContainerViewController);

                tabContainer.View.Focus();

                // The new node has a single child, so this split runs in place there with the
                // requested orientation.
                splittableTabContainerViewController.Split(tabContainer, newTab, vertically);

                RefreshDisplay();
            }
        }

        private void UnregisterHandlerOnContainer(TabContainerViewController container)
        {
            container.DidRemoveLastTab -= ContainerRemovedLastTab;
            container.DidBecomeFocusedContainer -= ContainerBecameFocusedContainer;
            container.ShouldFocusPreviousTab -= FocusPreviousTab;
        }

        #endregion Manage container

        #region Auto remove empty SplitableTabContainer

        /// <summary>
        /// Collapses a non-root node with one child. The child takes this node's index in the
        /// parent, and a nested child is re-parented. The last `RemoveContainerAt` moves a leaf's
        /// event handlers from this node to the parent, which subscribed on insert. The observer is
        /// removed because this node leaves the tree.
        /// </summary>
        private void RemoveEmptyContainer()
        {
            if (_parent != null)
            {
                if (_containers.Count == 1)
                {
                    var selfIndex = _parent._containers.IndexOf(this);

                    if (selfIndex > -1)
                    {
                        var containerToAdopt = _containers[0];

                        RemoveObservers();

                        _parent.RemoveContainerAt(selfIndex, false);
                        _parent.InsertContainerAt(selfIndex, containerToAdopt);

                        if (containerToAdopt is SplitableTabContainerViewController splitableTabContainerViewController)
                        {
                            splitableTabContainerViewController._parent = _parent;
                        }

                        RemoveContainerAt(0, false);

                        _parent.RefreshDisplay();

                        _parent = null;
                    }
                }
            }
        }

        #endregion
    }
}
