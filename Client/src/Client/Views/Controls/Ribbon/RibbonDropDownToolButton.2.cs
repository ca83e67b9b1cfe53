/*
 * A ribbon button split in two: the inherited push button for the main action, beside an arrow
 * menu button whose popup menu also serves as the submenu of the overflow proxy item. Refreshing
 * walks its action buttons, nested displays first, then each button's own state.
 */
using System.Collections.Generic;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls.Ribbon {
	public class RibbonDropDownToolButton : RibbonToolButton, IActionButtonDisplay {
		public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

		public RibbonDropDownToolButton(string svgName, string label) : base(svgName, label) {
		}

		protected override Widget MakeWidget() {
			// The base widget, a plain Button stored in the inherited field, stays the click
			// target that ClickableButton and Clicked use.
			boxButton = new Box(Orientation.Horizontal, 0) { Visible = true, Sensitive = true };
			boxButton.Add(base.MakeWidget());
			boxButton.Add(buttonDropDown = new MenuButton { Visible = true, Sensitive = true, Relief = ReliefStyle.None, Image = new Image { IconName = "pan-down-symbolic", IconSize = (int)IconSize.Button, Visible = true } });
			
			return boxButton;
		}

		private Box boxButton;
		private MenuButton buttonDropDown;

		public Daldevel.RemoteDesktopManager.IConnectionSource Source { get; }

		public Menu Menu {
			get => buttonDropDown.Popup;
			set {
				// The same Menu backs both the arrow popup and the overflow menu item, so one
				// assignment keeps them in step.
				buttonDropDown.Popup = value;
				proxyMenuItem.Submenu = value;
			}
		}

		public Button ClickableButton {
			get => this.button;
		}

		public void RefreshActionButtons(ConnectionControlStates states) {
			// Falls back to the main form when no source is set.
			Daldevel.RemoteDesktopManager.IConnectionSource source = this.Source ?? UIManager.FrmMain;

			this.ActionButtons.ForEach(button => {
				if (button.Widget is IActionButtonDisplay widget) {
					widget.RefreshActionButtons(states);
				}

				button.SetControlState(source, states);

			});

			// Runs last, once every item has its new state.
			WidgetUtils.SetSeparatorStates(Menu);
		}
	}
}
