/*
 * A named group of ribbon action buttons sharing one toolbar separator; refreshing updates each
 * button against the main form and shows the separator only while any button is visible.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls.Ribbon {
	public class RibbonPageGroup : IActionButtonDisplay {
		public Daldevel.RemoteDesktopManager.IConnectionSource Source => UIManager.FrmMain;
		public string Caption { get; set; }
		public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();
		public SeparatorToolItem Separator { get; } = new SeparatorToolItem { Visible = true };
		public string Name { get; set; }

		public ActionButton AddItem(ControlActionButton actionButton) {
			this.ActionButtons.Add(actionButton);
			return actionButton;
		}

		public void RefreshActionButtons(ConnectionControlStates states) {
			Daldevel.RemoteDesktopManager.IConnectionSource source = UIManager.FrmMain;

			this.ActionButtons.ForEach(button => {
				// Nested displays, such as drop-down buttons, refresh their own items before the
				// outer button gets its state.
				if (button.Widget is IActionButtonDisplay widget) {
					widget.RefreshActionButtons(states);
				}

				button.SetControlState(source, states);
			});

			// An empty group, or one with every button hidden, hides its separator.
			this.Separator.Visible = this.ActionButtons.Any(i => !i.Hidden);
		}
	}
}
