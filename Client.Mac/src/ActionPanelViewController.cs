/*
 * Holds a list of menu items shown as dashboard action buttons, filtered by visibility. Add wraps
 * each item in a DashboardButton, appends it to the full ActionsModel and starts observing the
 * item's Visible property. UpdateModel runs after each Add and after each observed Visible change.
 * It republishes the filtered array under the "actionsModel" key and updates HasActions. A button
 * click runs the wrapped menu item's target and action. Clear stops the observers and empties both
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager;
using Foundation;
using AppKit;


namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(ActionPanelViewController))]
    public partial class ActionPanelViewController : BaseViewController
	{
		public ActionPanelViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ActionPanelViewController(NSCoder coder) : base(coder)
		{
		}

		public ActionPanelViewController() : base(nameof(ActionPanelViewController), NSBundle.MainBundle)
		{
		}

        /// <summary>
        /// Raises key-value change notifications so that anything observing "hasActions" sees the
        /// change.
        /// </summary>
        [Export("hasActions")]
        public bool HasActions
        {
            get { return _hasActions; }
            set
            {
                WillChangeValue(nameof(HasActions));
                _hasActions = value;
                DidChangeValue(nameof(HasActions));
            }
        }

        public ActionPanelView View => (ActionPanelView) base.View;

        public class DashboardButton : NSObject
		{
			private ToolStripMenuItem _item;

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
					WillChangeValue(nameof(Item));
					_item = value;
					DidChangeValue(nameof(Item));
				}
			}

			/// <summary>
			/// A null predicate counts as true, so the button shows whenever its item is visible.
			/// The predicate is checked again only when UpdateModel runs.
			/// </summary>
			public Func<bool> ShouldDisplay { get; private set; }
        }

        private const string ActionsModelProperty = "actionsModel";
        private bool _hasActions;
		/// <summary>
		/// Holds the filtered array that is exposed under "actionsModel", while _actionsModel holds
		/// every added button.
		/// </summary>
		private DashboardButton[] _actionModel;
		private BaseArrayModel _actionsModel;
		private readonly ObservingHandler _observingHandler = new ObservingHandler();
		private readonly List<DashboardButton> _dashboardButtons = new List<DashboardButton>();

        private BaseArrayModel ActionsModel
		{
			get { return _actionsModel;}
			set { _actionsModel = value; }
		}

		protected override void Initialize()
		{
			ActionsModel = new SimpleArrayModel();
		}

		[Export(ActionsModelProperty)]
		private DashboardButton[] ActionsModelProxy
		{
			get
			{
				// Returns an empty array rather than null before the first update.
				if (_actionModel == null)
				{
					_actionModel = new DashboardButton[] { };
				}

				return _actionModel;
			}
			set
			{
				WillChangeValue(ActionsModelProperty);
				_actionModel = value;
				DidChangeValue(ActionsModelProperty);
			}
			
		}

        [Action("actionButton_Click:")]
		private void ActionButton_Click(NSObject sender)
		{
			// The sender's cell carries the collection view item, and that item's represented
			// object is the DashboardButton.
			var collectionItem = ((sender as NSButton).Cell.RepresentedObject as NSCollectionViewItem);
			var action = collectionItem.RepresentedObject as DashboardButton;

			var menuItem = action.Item;
			// Passes the menu item itself as the argument, as clicking the menu entry would.
			menuItem.Target.PerformSelector(menuItem.Action, menuItem, 0);
		}

		public DashboardButton Add(IToolStripMenuItem action, Func<bool> shouldDisplay = null)
		{
			var item = (action as ToolStripMenuItem);

			// Watching Visible refilters the buttons each time an item is shown or hidden.
			_observingHandler.StartObserving(item, "Visible", NSKeyValueObservingOptions.New, ObserveValue);

			var dashboardBtn = new DashboardButton(item, shouldDisplay);
			var index = ActionsModel.InsertObject(dashboardBtn);
			UpdateModel();

			_dashboardButtons.Add(dashboardBtn);

            return dashboardBtn;
		}

        public void Clear()
        {
            _observingHandler.Clear();
            ActionsModel.RemoveAllObjects();
            ActionsModelProxy = new DashboardButton[] {};
            HasActions = false;
        }

        /// <summary>
        /// Does the cleanup only when the base release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            Clear();

            _observingHandler.Dispose();
            return true;
        }

        private void ObserveValue(string keyPath, NSObject ofObject, NSDictionary change)
        {
            UpdateModel();
        }

        private void UpdateModel()
        {
            // For example, with three buttons where one item is hidden and another's ShouldDisplay
            // returns false, the proxy holds one button and HasActions becomes true.
            ActionsModelProxy = ActionsModel.ContentArray.ToManagedArray<DashboardButton>().Where(btn => btn.Item.Visible && (btn.ShouldDisplay?.Invoke() ?? true)).ToArray();
            HasActions = ActionsModelProxy.Length > 0;
        }

    }
}
