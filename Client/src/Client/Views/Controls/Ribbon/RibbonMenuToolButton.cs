/*
 * Makes a ribbon button whose whole face is a MenuButton, so a click anywhere on it opens its menu
 * instead of raising a click. MakeWidget runs inside the base constructor and wraps the shared
 * image-and-label box in the MenuButton. The constructor body then appends a down-arrow icon to
 * that box, which places it below the label in the vertical layout. The menu, or a popover, is
 * shared with the overflow proxy item.
 */
using System.Collections.Generic;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Widget = Gtk.Widget;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls.Ribbon
{
	/// <summary>
	/// A toolbar button that uses a <see cref="MenuButton"/> internally, so it can display a menu without additional shenanigans.
	/// </summary>
	public class RibbonMenuToolButton : RibbonToolButton, IActionButtonDisplay
	{
		private MenuButton menuButton;

		public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

		public RibbonMenuToolButton(string svgName, string label) : base(svgName, label)
		{
			this.buttonBox.Add(new Image
			{
				IconName = "pan-down-symbolic",
				IconSize = (int)IconSize.Button,
				Visible = true,
			});
		}

		public IConnectionSource Source { get; }

		public Menu Menu
		{
			get => this.menuButton.Popup;
			set
			{
				this.menuButton.Popup = value;
				this.proxyMenuItem.Submenu = value;
			}
		}

		public void RefreshActionButtons(ConnectionControlStates states)
		{
			var source = Source ?? UIManager.FrmMain;
			this.ActionButtons.ForEach(button =>
			{
				(button.Widget as IActionButtonDisplay)?.RefreshActionButtons(states);
				button.SetControlState(source, states);
			});

			this.Menu.SetSeparatorStates();
		}

		/// <summary>
		/// Lets the button show a popover while the overflow proxy item opens a separate Menu.
		/// </summary>
		public void SetPopoverAndProxyMenu(Popover popover, Menu menu)
		{
			this.menuButton.Popover = popover;
			this.proxyMenuItem.Submenu = menu;
		}

		protected override Widget MakeWidget()
		{
			this.menuButton = new MenuButton
			{
				Visible = true,
				Sensitive = true,
				Relief = ReliefStyle.None,
				Direction = ArrowType.Down,
			};

			this.menuButton.Add(this.buttonBox);

			return menuButton;
		}
	}
}
