/*
 * Wraps one pane of an AppKit split view in a container that also holds a toolbar, and slides that
 * toolbar in or out by animating frames. AttachToolbar must run first: it records the pane as
 * bodyView and builds toolbarContainer, and ShowToolbar, HideToolbar and DetachToolbar all depend
 * on those fields. State changes are broadcast through NSNotificationCenter, with this view as the
 * sender, for toolbars to observe. AppKit delegate calls go to a private forwarding delegate,
 * which passes them on to whatever the public Delegate property holds.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;

namespace Client.Controls
{
    [Register("RDMSplitView")]
    public class RDMSplitView : BaseSplitView
    {
        /// <summary>
        /// Posted with a dictionary holding the current IsDraggingHandleEnabled value as an
        /// NSNumber.
        /// </summary>
        public const string RDMSplitViewDraggingHandleEnableDisableNotification = "DraggingHandleEnableDisableNotification";
        /// <summary>
        /// Posted by AttachToolbar so that observing toolbars can store a reference to this split
        /// view.
        /// </summary>
        public const string RDMSplitViewInjectReferenceNotification = "InjectReference";

        /// <summary>
        /// The pane that was wrapped. It is kept after DetachToolbar, so a later AttachToolbar
        /// reuses it and ignores dividerIndex.
        /// </summary>
        private NSView bodyView;
        private NSView toolbarContainer;
        private RDMSplitViewToolbar toolbar;
        private bool isToolbarVisible;
        private bool isDraggingHandleEnabled;
        /// <summary>
        /// Holds the caller's delegate. AppKit itself only sees RDMCustomSplitViewDelegate, which
        /// reads this field on every callback.
        /// </summary>
        private NSSplitViewDelegate splitViewDelegate;

        public RDMSplitView()
        {
            Initialize();
        }

        public RDMSplitView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        public RDMSplitView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public event EventHandler DidResize;

        /// <summary>
        /// Hides the base Delegate so that callers can plug in behaviour without replacing the
        /// forwarding delegate installed by Initialize.
        /// </summary>
        public new NSSplitViewDelegate Delegate
        {
            get { return splitViewDelegate; }
            set { splitViewDelegate = value; }
        }

        public bool IsDraggingHandleEnabled
        {
            get
            {
                return isDraggingHandleEnabled;
            }
            // Each assignment posts the enable/disable notification, even when the value has not
            // changed.
            set
            {
                isDraggingHandleEnabled = value;
                NSNotificationCenter.DefaultCenter.PostNotificationName(RDMSplitViewDraggingHandleEnableDisableNotification, this,
                    NSDictionary.FromObjectAndKey(new NSNumber(isDraggingHandleEnabled), "ntVisibility".ToNSString()));
            }
        }

        /// <summary>
        /// After changing the orientation and re-laying out the panes, this re-posts the current
        /// dragging-handle flag so observers can react to the new layout.
        /// </summary>
        public bool Vertical
        {
            get { return IsVertical; }
            set
            {
                IsVertical = value;
                AdjustSubviews();
                NSNotificationCenter.DefaultCenter.PostNotificationName(RDMSplitViewDraggingHandleEnableDisableNotification, this, 
                    NSDictionary.FromObjectAndKey(new NSNumber(isDraggingHandleEnabled), "ntVisibility".ToNSString()));
            }
        }

        public NSView AttachToolbar(RDMSplitViewToolbar theToolbar, uint dividerIndex, RDMSplitViewToolbarEdge anchorEdge)
        {
            // Posted before any toolbar is added, so every toolbar that registered in its
            // Initialize receives it, not only theToolbar.
            NSNotificationCenter.DefaultCenter.PostNotificationName(RDMSplitViewInjectReferenceNotification, this);

            if (bodyView == null)
            {
                // Only the first attach reads Subviews at dividerIndex. An index past the subview
                // count throws.
                bodyView = Subviews[(int)dividerIndex];
            }
            bodyView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // The container takes the pane's frame, so it fills the same slot in the split view.
            toolbarContainer = new NSView(bodyView.Frame);
            toolbarContainer.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            ReplaceSubviewWith(bodyView, toolbarContainer);

            AdjustSubviews();

            toolbar = theToolbar;
            toolbar.AnchorEdge = anchorEdge;
            // For a Top edge, a body 300 high and a toolbar 28 high, originY is 300 - 28 = 272. A
            // Bottom edge gives 0.
            nfloat originY = toolbar.AnchorEdge == RDMSplitViewToolbarEdge.Bottom ? 0f : bodyView.Frame.Height - toolbar.Height;
            toolbar.Frame = new CGRect(0f, originY, bodyView.Frame.Width, toolbar.Height);

            // The toolbar is added before bodyView, so bodyView sits in front of it. bodyView
            // keeps its full size here, and ShowToolbar shrinks it to uncover the toolbar.
            toolbarContainer.AddSubview(toolbar);
            toolbarContainer.AddSubview(bodyView);

            return toolbarContainer;
        }

        /// <summary>
        /// Reverses AttachToolbar: it empties the container, puts bodyView back in the container's
        /// slot, and returns the container it leaves behind. A second call returns null.
        /// </summary>
        public NSView DetachToolbar()
        {
            if (toolbar != null)
            {
                // The Superview checks mean views already moved elsewhere are left alone.
                if (toolbar.Superview == toolbarContainer)
                {
                    toolbar.RemoveFromSuperview();
                }
            }

            if (bodyView != null)
            {
                if (bodyView.Superview == toolbarContainer)
                {
                    bodyView.RemoveFromSuperview();
                }
            }

            if (toolbarContainer != null && bodyView != null)
            {
                ReplaceSubviewWith(toolbarContainer, bodyView);
                AdjustSubviews();
            }

            NSView toolbarContainerTmp = toolbarContainer;
            toolbarContainer = null;
            return toolbarContainerTmp;
        }

        /// <summary>
        /// Requires AttachToolbar to have run, or the toolbar and bodyView reads throw. The body
        /// grows by the toolbar's height and drops to y 0, and the toolbar moves out of the
        /// container's bounds. With a Bottom edge and a toolbar 28 high, it moves to y -28.
        /// </summary>
        public void HideToolbar()
        {
            nfloat originY = 0f;
            CGRect bodyTarget = new CGRect(bodyView.Frame.Left, originY, bodyView.Frame.Width, bodyView.Frame.Height + toolbar.Height);
            bodyView.Animator.Frame = bodyTarget;

            originY = toolbar.AnchorEdge == RDMSplitViewToolbarEdge.Bottom ? -toolbar.Height : bodyView.Frame.Height + toolbar.Height;
            CGPoint toolbarTarget = new CGPoint(toolbar.Frame.Left, originY);
            toolbar.Animator.SetFrameOrigin(toolbarTarget);

            isToolbarVisible = false;
        }

        /// <summary>
        /// After the base layout, the container is kept at least as tall as its toolbar. A
        /// container 20 high holding a toolbar 28 high is grown back to 28.
        /// </summary>
        public override void ResizeSubviewsWithOldSize(CGSize oldSize)
        {
            base.ResizeSubviewsWithOldSize(oldSize);
            if (toolbarContainer != null)
            {
                foreach (NSView view in toolbarContainer.Subviews)
                {
                    RDMSplitViewToolbar toolbar = view as RDMSplitViewToolbar;
                    if (toolbar != null)
                    {
                        if (toolbarContainer.Frame.Height < toolbar.Height)
                        {
                            toolbarContainer.SetFrameSize(new CGSize(toolbarContainer.Frame.Width, toolbar.Height));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of HideToolbar. With a Bottom edge, a body 300 high and a toolbar 28 high, the
        /// body becomes 272 high at y 28 and the toolbar sits at y 0. With a Top edge, the body
        /// stays at y 0 and the toolbar goes to its top.
        /// </summary>
        public void ShowToolbar()
        {
            nfloat originY = toolbar.AnchorEdge == RDMSplitViewToolbarEdge.Bottom ? 0f + toolbar.Height : 0f;
            CGRect bodyTarget = new CGRect(bodyView.Frame.Left, originY, bodyView.Frame.Width, bodyView.Frame.Height - toolbar.Height);
            bodyView.Animator.Frame = bodyTarget;

            originY = toolbar.AnchorEdge == RDMSplitViewToolbarEdge.Bottom ? 0 : bodyView.Frame.Height - toolbar.Height;
            CGPoint toolbarTarget = new CGPoint(toolbar.Frame.Left, originY);
            toolbar.Animator.SetFrameOrigin(toolbarTarget);

            isToolbarVisible = true;
        }

        private void Initialize()
        {
            // base.Delegate is what AppKit calls. The unqualified Delegate assignment below only
            // clears the forwarding target.
            base.Delegate = new RDMCustomSplitViewDelegate(this);

            isDraggingHandleEnabled = false;
            toolbarContainer = null;
            bodyView = null;
            toolbar = null;
            isToolbarVisible = false;
            Delegate = null;
        }

        private void ToggleToolbar()
        {
            if (isToolbarVisible)
            {
                HideToolbar();
            }
            else
            {
                ShowToolbar();
            }
        }

        /// <summary>
        /// Every callback forwards to owner.Delegate when it is set. Otherwise it returns a fixed
        /// default: no collapsing, the proposed positions and rects unchanged, and size adjustment
        /// allowed.
        /// </summary>
        private class RDMCustomSplitViewDelegate : NSSplitViewDelegate
        {
            private readonly RDMSplitView owner;

            public RDMCustomSplitViewDelegate(RDMSplitView owner)
            {
                this.owner = owner;
            }

            public override bool CanCollapse(NSSplitView splitView, NSView subview)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.CanCollapse(splitView, subview);
                }
                return false;
            }

            public override nfloat ConstrainSplitPosition(NSSplitView splitView, nfloat proposedPosition, nint subviewDividerIndex)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.ConstrainSplitPosition(splitView, proposedPosition, subviewDividerIndex);
                }
                return proposedPosition;
            }

            public override void DidResizeSubviews(NSNotification notification)
            {
                if (owner.DidResize != null)
                {
                    // Raised with a null sender rather than the split view.
                    owner.DidResize(null, EventArgs.Empty);
                }
            }

            public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.GetEffectiveRect(splitView, proposedEffectiveRect, drawnRect, dividerIndex);
                }
                return proposedEffectiveRect;
            }

            public override nfloat SetMaxCoordinateOfSubview(NSSplitView splitView, nfloat proposedMaximumPosition, nint subviewDividerIndex)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.SetMaxCoordinateOfSubview(splitView, proposedMaximumPosition, subviewDividerIndex);
                }
                return proposedMaximumPosition;
            }

            public override nfloat SetMinCoordinateOfSubview(NSSplitView splitView, nfloat proposedMinimumPosition, nint subviewDividerIndex)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.SetMinCoordinateOfSubview(splitView, proposedMinimumPosition, subviewDividerIndex);
                }
                return proposedMinimumPosition;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.ShouldAdjustSize(splitView, view);
                }
                return true;
            }

            public override bool ShouldCollapseForDoubleClick(NSSplitView splitView, NSView subview, nint doubleClickAtDividerIndex)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.ShouldCollapseForDoubleClick(splitView, subview, doubleClickAtDividerIndex);
                }
                return false;
            }

            public override bool ShouldHideDivider(NSSplitView splitView, nint dividerIndex)
            {
                if (owner.Delegate != null)
                {
                    return owner.Delegate.ShouldHideDivider(splitView, dividerIndex);
                }
                return false;
            }
        }
    }
}
