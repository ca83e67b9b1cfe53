/*
 * Groups ribbon action buttons under one separator without being a widget itself.
 * RibbonPage.AddGroups places the buttons and the separator in the toolbar, and
 * RefreshActionButtons later updates their states against the main form.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;
using Client.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls.Ribbon
{
	public class RibbonPageGroup : IActionButtonDisplay
	{
		public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

		public SeparatorToolItem Separator { get; } = new SeparatorToolItem() { Visible = true };

		public IConnectionSource Source => UIManager.FrmMain;

		public string Caption { get; set; }
		public string Name { get; set; }

		public ActionButton AddItem(ControlActionButton actionButton)
		{
			ActionButtons.Add(actionButton);
			return actionButton;
		}

		public void RefreshActionButtons(ConnectionControlStates states)
		{
			var source = UIManager.FrmMain;
			this.ActionButtons.ForEach(button =>
			{
				(button.Widget as IActionButtonDisplay)?.RefreshActionButtons(states);
				button.SetControlState(source, states);
			});

			// The separator shows only while at least one button is not hidden, and a group with
			// no buttons keeps it hidden.
			this.Separator.Visible = this.ActionButtons.Any(i => !i.Hidden);
		}
	}
}
