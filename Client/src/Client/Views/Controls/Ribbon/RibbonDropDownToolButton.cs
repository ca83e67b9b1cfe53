/*
 * Builds a ribbon button in two parts: the inherited main button with its image and label, and a
 * narrow arrow MenuButton beside it that opens Menu. The base constructor calls MakeWidget, so the
 * horizontal box and the arrow button exist before this constructor body runs. Setting Menu gives
 * the same menu to the arrow's popup and to the overflow proxy item, so both open it.
 * RefreshActionButtons updates the state of each ActionButton and then updates the menu's
 * separators.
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
	public class RibbonDropDownToolButton : RibbonToolButton, IActionButtonDisplay
	{
		private Box boxButton;
		private MenuButton buttonDropDown;

		public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

		public RibbonDropDownToolButton(string svgName, string label) : base(svgName, label)
		{
		}

		public IConnectionSource Source { get; }

		public Menu Menu
		{
			get => this.buttonDropDown.Popup;
			set
			{
				this.buttonDropDown.Popup = value;
				this.proxyMenuItem.Submenu = value;
			}
		}

		public Button ClickableButton => this.button;

		public void RefreshActionButtons(ConnectionControlStates states)
		{
			// When Source is null, the main form serves as the connection source.
			var source = Source ?? UIManager.FrmMain;
			this.ActionButtons.ForEach(button =>
			{
				(button.Widget as IActionButtonDisplay)?.RefreshActionButtons(states);
				button.SetControlState(source, states);
			});

			this.Menu.SetSeparatorStates();
		}

		protected override Widget MakeWidget()
		{
			this.boxButton = new Box(Orientation.Horizontal, 0)
			{
				Visible = true,
				Sensitive = true,
			};
			this.boxButton.Add(base.MakeWidget());

			this.boxButton.Add(this.buttonDropDown = new MenuButton
			{
				Visible = true,
				Sensitive = true,
				Relief = ReliefStyle.None,
				Image = new Image
				{
					IconName = "pan-down-symbolic",
					IconSize = (int)IconSize.Button,
					Visible = true,
				},
			});

			return this.boxButton;
		}
	}
}
