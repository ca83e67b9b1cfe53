/*
 * Provides a macOS search field that filters the connection list and, when the navigation pane is
 * hidden, shows matches in a popover. Typing restarts a debounce timer. If the enter-only option
 * is set, the Return key triggers the filter instead. Both paths end in UIManager_FilterChanged,
 * which pushes the trimmed text to the main form, reapplies the filter and opens or closes the
 * popover. The Up and Down arrows move the selection in the popover's tree. A second controller
 * stacks this field above a connection tree using visual-format constraints and refreshes the tree
 * once the view enters a window.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Decorators.Impl.NavBar;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionFilterViewController")]
	public class ConnectionFilterViewController : BaseViewController
	{
		#region Variables Privates

		/// <summary>
		/// Its menus are appended to the search menu in LoadView, and it is initialized in
		/// Initialize.
		/// </summary>
		private readonly FilterMenuManager _filterMenuManager = new FilterMenuManager();
		/// <summary>
		/// The field's initial 200x22 frame also sizes the container view, the Big Sur backing box
		/// and the filter height used by the prompt layout.
		/// </summary>
		private readonly NSSearchField _textField = new NSSearchField(new CGRect(0, 0, 200, 22));

		private readonly NSPopover _popover = new NSPopover();
		readonly NavigationSearchResultViewController _searchResultViewController = new NavigationSearchResultViewController();

		/// <summary>
		/// This timer debounces typing. Its interval never drops below 300 ms, and the Elapsed
		/// handler stops it, so each restart fires at most once.
		/// </summary>
		private readonly System.Timers.Timer _delayTimerFilterUpdate = new System.Timers.Timer(300);

		#endregion

		#region Constructors

		public ConnectionFilterViewController(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public ConnectionFilterViewController(NSCoder coder) : base(coder) { }

		public ConnectionFilterViewController() { }

		#endregion

		#region Properties

		public NSTextFieldBezelStyle BezelStyle
		{
			get => _textField.BezelStyle;
			set => _textField.BezelStyle = value;
		}
		
		public bool Enabled
		{
			get => _textField.Enabled;
			set => _textField.Enabled = value;
		}

		public string Filter
		{
			// The getter trims, so "  web " reads as "web". The setter compares the raw untrimmed
			// text, so assigning the identical string does nothing.
			get => _textField.StringValue.Trim();
			set
			{
				if (_textField.StringValue == value)
					return;

				_textField.StringValue = value;
			}
		}

		public NSFocusRingType FocusRingType
		{
			get => _textField.FocusRingType;
			set => _textField.FocusRingType = value;
		}

		/// <summary>
		/// It is raised only for the duration of the arrow-key selection calls in
		/// DoCommandBySelector and lowered straight after.
		/// </summary>
		public bool PopoverCanBecomeFirstResponder { get; private set; }

		public NavigationSearchResultViewController SearchResultViewController
		{
			get => _searchResultViewController;
		}

#endregion

#region Events

		[Export("controlTextDidBeginEditing:")]
		public void ControlTextDidBeginEditing(NSNotification notification)
		{
		}

		[Export("controlTextDidChange:")]
		public void ControlTextDidChange(NSNotification notification)
		{
			// In enter-only mode typing does nothing, and the Return branch of DoCommandBySelector
			// applies the filter instead.
			if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
				return;

			// Stopping and restarting resets the countdown, so every keystroke postpones the
			// update. For example, a FilterInterval of 150 gives 300 ms, and 500 gives 500 ms.
			_delayTimerFilterUpdate.Stop();
			_delayTimerFilterUpdate.Interval = OptionManager.Options.FilterInterval > 300 ? OptionManager.Options.FilterInterval : 300;
			_delayTimerFilterUpdate.Start();
		}

		[Export("controlTextDidEndEditing:")]
		public void ControlTextDidEndEditing(NSNotification notification)
		{
		}

		/// <summary>
		/// Returning true tells AppKit the command was handled. Returning false lets the field
		/// perform its default behavior.
		/// </summary>
		[Export("control:textView:doCommandBySelector:")]
		public bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
		{
			// Return applies the filter immediately only in enter-only mode; otherwise it falls
			// through and returns false.
			if (commandSelector.Name == "insertNewline:")
			{
				if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
				{
					UIManager_FilterChanged();
					return true;
				}
			}

			// The arrow keys drive the result tree only while the popover is shown, and the tree
			// is moved within this view's window.
			if (commandSelector.Name == "moveDown:")
			{
				if (_popover.Shown)
				{
					PopoverCanBecomeFirstResponder = true;
					this.SearchResultViewController.ConnectionTreeViewController.SelectNext(true, View.Window);
					PopoverCanBecomeFirstResponder = false;
					return true;
				}
			}

			if (commandSelector.Name == "moveUp:")
			{
				if (_popover.Shown)
				{
					PopoverCanBecomeFirstResponder = true;
					this.SearchResultViewController.ConnectionTreeViewController.SelectPrevious(true, View.Window);
					PopoverCanBecomeFirstResponder = false;
					return true;
				}
			}

			return false;
		}

#endregion

#region Functions

		public void Focus()
		{
			// This does nothing if the field is not yet in a window.
			this._textField?.Window?.MakeFirstResponder(this._textField);
		}

		public void FocusFilter()
		{

		}

		public override void LoadView()
		{
			this._textField.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;
			this._textField.Cell.PlaceholderString = UIResources.gbSearch;
			// Making this controller the delegate routes the exported controlText and
			// doCommandBySelector callbacks to it.
			_textField.WeakDelegate = this;

			var menu = new NSMenu("ContextMenu");
			var menuItem = new NSMenuItem(UIResources.MenuToolbarClear);
			menuItem.Tag = (nint)1002;
			menu.AddItem(menuItem);

			menuItem = NSMenuItem.SeparatorItem;
			menuItem.Tag = (nint)1000;
			menu.AddItem(menuItem);

			menuItem = new NSMenuItem(UIResources.TreeListBoxOptionEditName);
			menuItem.Tag = (nint)1000;
			menu.AddItem(menuItem);
			menuItem = new NSMenuItem(UIResources.SecOptClearOptions);
			menuItem.Tag = (nint)1001;
			menu.AddItem(menuItem);

			menuItem = NSMenuItem.SeparatorItem;
			menuItem.Tag = (nint)1000;
			menu.AddItem(menuItem);

			// The manager's items follow the fixed entries. The Cast throws if an item is not a
			// Client.ToolStripMenuItem.
			this._filterMenuManager.Menus.Cast<Client.ToolStripMenuItem>().ForEach(menu.AddItem);
			this._textField.Cell.SearchMenuTemplate = menu;

			{
				var view = new Client.BaseView(this._textField.Frame);
				// On Big Sur or later, a rounded box in the text background color sits behind the
				// field. It is 2 pt narrower, 3 pt shorter and offset by (1, 2).
				if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
				{
					var box = new NSBox(new CGRect(this._textField.Frame.X + 1,
                                this._textField.Frame.Y + 2,
                                this._textField.Frame.Width - 2,
                                this._textField.Frame.Height - 3))
					{
						TitlePosition = NSTitlePosition.NoTitle,
						BorderType = NSBorderType.LineBorder,
						BoxType = NSBoxType.Custom,
						FillColor = NSColor.TextBackground,
						BorderColor = NSColor.TextBackground,
						AutoresizingMask = ObjectHelper.NSViewResizingMaskFill,
						CornerRadius = 4
					};
					view.AddSubview(box);
				}

				// The field is added after the box so it draws on top.
				view.AddSubview(this._textField);
				View = view;
			}
		}

		public void SetSize(CGSize size)
		{
			View.SetFrameSize(size);
			// The field's origin is reset to zero, so it fills the resized container.
			this._textField.Frame = new CGRect(CGPoint.Empty, size);
		}

#endregion

#region Overrides

		protected override void Initialize()
		{
			_filterMenuManager.Initialize();

			// System.Timers.Timer raises Elapsed off the main thread, so the filter update is
			// passed to Kernel.UIService.Invoke rather than called directly.
			_delayTimerFilterUpdate.Elapsed += (s, e) =>
			{
				_delayTimerFilterUpdate.Stop();
				Kernel.UIService.Invoke(new Action(UIManager_FilterChanged));
			};

			_popover.Animates = false;
			// A transient popover closes when the user interacts outside it.
			_popover.Behavior = NSPopoverBehavior.Transient;
			_popover.ContentViewController = this.SearchResultViewController;

			base.Initialize();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This does nothing until the main form exists.
		/// </summary>
		void UIManager_FilterChanged()
		{
			if (!UIManager.MainFormCreated)
				return;

			if (UIManager.FrmMain.Filter != this.Filter)
				UIManager.FrmMain.Filter = this.Filter;

			// The current connection is captured before ApplyFilter so it can be reselected once
			// the filter is cleared, if KeepSelectionOnClearFilter is set.
			Connection con = UIManager.FrmMain.CurrentConnectionWithGroup;

			UIManager.FrmMain.ApplyFilter();

			if (string.IsNullOrWhiteSpace(this.Filter))
			{
				if (OptionManager.Options.KeepSelectionOnClearFilter)
					UIManager.FrmMain.SelectConnection(con);
			}

			FilterManager.IsFiltering = false;

			// With the navigation pane hidden, a non-empty filter opens the popover as a 1 pt
			// strip along the view's MinY edge.
			if (DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden)
			{
				if (!_popover.Shown)
				{
					if (!string.IsNullOrEmpty(this.Filter))
					{
						_popover.Show(new CGRect(0, 0, View.Frame.Width, 1), View, NSRectEdge.MinYEdge);
					}
				}
			}

			// The popover closes when the navigation pane is visible or the filter is empty.
			// Because Filter is trimmed, whitespace-only text counts as empty.
			if (!DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden || string.IsNullOrEmpty(this.Filter))
			{
				if (_popover.Shown)
				{
					_popover.Close();
				}
			}
		}

		#endregion

	}

	/// <summary>
	/// Places a ConnectionFilterViewController above a ConnectionTreeViewController in one view,
	/// exposing the filter text and a data reload.
	/// </summary>
	public class ConnectionFilterPromptViewController : BaseViewController
	{
		private ConnectionFilterViewController _filterViewController = new ConnectionFilterViewController();
		private ConnectionTreeViewController _connectionTreeViewController = new ConnectionTreeViewController();

		public ConnectionFilterPromptViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionFilterPromptViewController(NSCoder coder) : base (coder)
		{
		}

		public ConnectionFilterPromptViewController()
		{
		}

		public string Filter
		{
			get => this._filterViewController.Filter;
			set => this._filterViewController.Filter = value;
		}

		public override void LoadView()
		{
			var view = new InnerView(this);
			this._filterViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;
			view.AddSubview(this._filterViewController.View);
			this._connectionTreeViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;
			view.AddSubview(this._connectionTreeViewController.View);
			// These keys must match the view names used in the visual format strings below.
			var viewDict = NSDictionary.FromObjectsAndKeys(
				new object[] { this._filterViewController.View, this._connectionTreeViewController.View },
				new object[] { "_filterViewController.View".ToNSString(), "_connectionTreeViewController.View".ToNSString() });
			// This dictionary supplies the FilterTextBoxHeight metric. Only the vertical format
			// uses that name.
			var c = NSDictionary.FromObjectAndKey(new NSNumber(this._filterViewController.View.Frame.Height),
												  "FilterTextBoxHeight".ToNSString());
			// The top margin has priority 999, so it can yield. The filter keeps its loaded
			// height, 22 pt from the field's initial frame, and the tree takes the remaining
			// height.
			view.AddConstraints(
				NSLayoutConstraint.FromVisualFormat("V:|-0@999-[_filterViewController.View(FilterTextBoxHeight)]-0-[_connectionTreeViewController.View(>=0)]|",
													NSLayoutFormatOptions.None,
													c,
													viewDict));
			view.AddConstraints(
				NSLayoutConstraint.FromVisualFormat("|-0-[_filterViewController.View(>=0)]-0-|",
													NSLayoutFormatOptions.None,
													ObjectHelper.NSDictionaryEmpty,
													viewDict));
			view.AddConstraints(
				NSLayoutConstraint.FromVisualFormat("|-0-[_connectionTreeViewController.View(>=0)]-0-|",
													NSLayoutFormatOptions.None,
													c,
													viewDict));
			View = view;
		}

		/// <summary>
		/// This view refreshes the tree when it is attached to a window, with the cancel button
		/// hidden when the prompt is a dialog.
		/// </summary>
		class InnerView : BaseView
		{
			private ConnectionFilterPromptViewController _outer;

			public InnerView(ConnectionFilterPromptViewController outer)
			{
				this._outer = outer;
			}

			public override void ViewDidMoveToWindow()
			{
				if (this._outer.IsDialog)
				{
					this._outer.DialogHost.CancelButton.Hidden = true;
				}

				this._outer._connectionTreeViewController.RefreshConnectionList(ConnectionManager.Connections, false);
				base.ViewDidMoveToWindow();
			}
		}

		public void FocusFilter()
		{
			this._filterViewController.FocusFilter();
		}

		public void LoadData()
		{
            // Unlike the refresh in ViewDidMoveToWindow, this passes true as the second argument.
            this._connectionTreeViewController.RefreshConnectionList(ConnectionManager.Connections, true);
		}
	}
}
