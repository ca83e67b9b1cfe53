/*
 * A ribbon button whose whole face opens a menu: the shared icon-and-label box goes inside a
 * MenuButton, with a down arrow added. Its menu or popover also feeds the overflow proxy item, and
 * refreshing updates nested displays before each action button's own state.
 */
using System.Collections.Generic;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls.Ribbon {

	public class RibbonMenuToolButton : RibbonToolButton, IActionButtonDisplay {
		public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

		public RibbonMenuToolButton(string svgName, string label) : base(svgName, label) {
			// The base constructor has already run MakeWidget, so buttonBox is inside menuButton
			// by now and the arrow lands under the label.
			buttonBox.Add(new Image { IconName = "pan-down-symbolic", IconSize = (int)IconSize.Button, Visible = true });
		}

		protected override Widget MakeWidget() {
			menuButton = new MenuButton { Visible = true, Sensitive = true, Relief = ReliefStyle.None, Direction = ArrowType.Down };
			menuButton.Add(buttonBox);
			return menuButton;
		}

		private MenuButton menuButton;

		public Daldevel.RemoteDesktopManager.IConnectionSource Source { get; }

		public Menu Menu {
			get => menuButton.Popup;
			set {
				menuButton.Popup = value;
				proxyMenuItem.Submenu = value;
			}
		}

		public void RefreshActionButtons(ConnectionControlStates states) {
			Daldevel.RemoteDesktopManager.IConnectionSource source = this.Source ?? UIManager.FrmMain;

			this.ActionButtons.ForEach(button => {
				if (button.Widget is IActionButtonDisplay widget) {
					widget.RefreshActionButtons(states);
				}

				button.SetControlState(source, states);

			});

			WidgetUtils.SetSeparatorStates(Menu);
		}

		/// <summary>
		/// Lets the toolbar show a popover while the overflow item keeps a Menu, since the proxy
		/// item's Submenu must be a Menu.
		/// </summary>
		public void SetPopoverAndProxyMenu(Popover popover, Menu menu)
		{
			this.menuButton.Popover = popover;
			this.proxyMenuItem.Submenu = menu;
		}
	}
}
