/*
 * Keeps a list of action buttons and publishes the visible subset as an observable array that the
 * panel's view binds to. Each button wraps a menu item and an optional display check. Add starts a
 * title observer on the menu item, stores a DashboardButton in both the array model and _buttons,
 * and rebuilds the published array. Any later title change on an observed item rebuilds the array
 * again. Clicking a button forwards the menu item's action to its target, and Clear and Release
 * tear down the observers and stored state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Panel of action buttons. Every added action stays in _buttons until Clear, and ActionsModelBinding
	/// publishes only the ones that pass the visibility filter at the last UpdateActions call.
	/// </summary>
	[Register("ActionPanelViewController")]
	public class ActionPanelViewController : BaseViewController
	{
        #region Properties

        /// <summary>
        /// The same key path is used for the export name and for the change notifications of
        /// ActionsModelBinding, so the two always match.
        /// </summary>
        private const string ActionsModelBindingPath = "actionsModel";
        
        [Export("hasActions")]
        public bool HasActions
        {
            get { return _hasActions; }
            set
            {
                // The assignment is wrapped in will/did change notifications so that bindings on
                // hasActions refresh.
                WillChangeValue("hasActions");
                _hasActions = value;
                DidChangeValue("hasActions");
            }
        }

        private bool _hasActions;

        public new ActionPanelView View => (ActionPanelView)base.View;

        BaseArrayModel ActionsModel
        {
            get { return _actionsModel; }
            set { _actionsModel = value; }
        }
		private BaseArrayModel _actionsModel;

        DashboardButton[] _dashboardButtons;
        [Export(ActionsModelBindingPath)]
        DashboardButton[] ActionsModelBinding
        {
            // Lazily returns an empty array, so observers never read null before the first
            // UpdateActions.
            get { return _dashboardButtons ?? (_dashboardButtons = new DashboardButton[0]); }
            set
            {
                WillChangeValue(ActionsModelBindingPath);
                _dashboardButtons = value;
                DidChangeValue(ActionsModelBindingPath);
            }
        }

        /// <summary>
        /// Owns the title observations started in Add. Clear drops them and Release disposes the
        /// handler.
        /// </summary>
        private readonly ObservingHandler _observingHandler = new ObservingHandler();
        private readonly List<DashboardButton> _buttons = new List<DashboardButton>();

        #endregion

        #region Constructors

        public ActionPanelViewController(IntPtr handle) : base(handle)
		{
            
		}

        [Export("initWithCoder:")]
        public ActionPanelViewController(NSCoder coder) : base(coder)
        {
            
        }

        public ActionPanelViewController() : base("ActionPanelViewController", NSBundle.MainBundle)
        {
            
        }
        #endregion

        /// <summary>
        /// Adds actions to the action model.
        /// </summary>
        /// <param name="action">The <see cref="IToolStripMenuItem"/>.</param>
        /// <param name="shouldDisplay">A <see cref="Func{TResult}"/> evaluating whether or not to display the action.</param>
        /// <returns>The newly added <see cref="DashboardButton"/>.</returns>
        public DashboardButton Add(IToolStripMenuItem action, Func<bool> shouldDisplay = null)
        {
            ToolStripMenuItem appkitAction = action as ToolStripMenuItem;
            // A title change on this menu item reruns UpdateActions, so Visible and ShouldDisplay
            // are checked again without another Add.
            _observingHandler.StartObserving(appkitAction, "title", NSKeyValueObservingOptions.New, OnMenuItemPropertyChanged);
            DashboardButton actionButton = new DashboardButton(appkitAction, shouldDisplay);
            // The new button joins _buttons before the rebuild, so the published array includes it
            // when it passes the filter.
            var _ = ActionsModel.InsertObject(actionButton);
            _buttons.Add(actionButton);
            UpdateActions();

            return actionButton;
        }

        /// <summary>
        /// Resets the model, the published array and HasActions. _buttons is emptied as well, so a
        /// later UpdateActions does not bring back the earlier buttons.
        /// </summary>
        public void Clear()
        {
            _observingHandler.Clear();
            _buttons.Clear();
            ActionsModel.RemoveAllObjects();
            ActionsModelBinding = new DashboardButton[0];
            HasActions = false;
        }

        public override bool Release()
        {
            // When the base refuses release, nothing is torn down and false is passed through.
            if (!base.Release())
            {
                return false;
            }

            // Clear empties the handler's observations first, and the handler itself is disposed
            // only afterwards.
            Clear();
            _observingHandler.Dispose();
            return true;
        }

        protected override void Initialize()
        {
            // Add and Clear dereference ActionsModel, and this is the only place it is assigned.
            ActionsModel = new SimpleArrayModel();
        }

        private void OnMenuItemPropertyChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            UpdateActions();
        }

        private void UpdateActions()
		{
            // Example: with three buttons, where one item has Visible false and another's
            // ShouldDisplay returns false, the published array holds only the third. A null
            // ShouldDisplay counts as true.
            IEnumerable<DashboardButton> buttons = _buttons
                .Where(button => button.Item.Visible && (button.ShouldDisplay == null || button.ShouldDisplay()));
            ActionsModelBinding = buttons.ToArray();
		}

        [Action("actionButton_Click:")]
        void OnActionButtonClick(NSObject sender)
        {
            // The button's cell carries the collection view item, and that item's represented
            // object is the DashboardButton for that entry.
            NSCollectionViewItem sourceObject = ((NSButton)sender).Cell.RepresentedObject as NSCollectionViewItem;
            var item = ((NSViewController)sourceObject).RepresentedObject as DashboardButton;
            // Sends the menu item's selector to its target with the menu item as the argument and
            // a zero delay.
            item.Item.Target.PerformSelector(item.Item.Action, item.Item, 0);
        }

        void ReleaseDesignerOutlets()
        {
        }

        /// <summary>
        /// An NSObject wrapper so the collection view can bind to item through key-value coding.
        /// ShouldDisplay is set only by the constructor.
        /// </summary>
        public class DashboardButton : NSObject
        {
            public DashboardButton(ToolStripMenuItem item, Func<bool> shouldDisplay = null)
            {
                Item = item;
                ShouldDisplay = shouldDisplay;
            }
            
            [Export("item")]
            public ToolStripMenuItem Item
            {
                get { return _item; }
                set
                {
                    // Change notifications let bindings on item refresh when the wrapped menu item
                    // is replaced.
                    WillChangeValue("item");
                    _item = value;
                    DidChangeValue("item");
                }
            }
            private ToolStripMenuItem _item;

            public Func<bool> ShouldDisplay
            {
                get { return _shouldDisplay; }
                private set { _shouldDisplay = value; }
            }
            private Func<bool> _shouldDisplay;
        }
	}
}
