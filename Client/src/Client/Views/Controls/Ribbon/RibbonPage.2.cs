/*
 * A ribbon tab: a toolbar showing both icons and labels that holds the buttons of its groups in
 * order, with each group's separator after its buttons.
 */
using System.Collections.Generic;
using Client.Utils;
using Gtk;

namespace Client.Views.Controls.Ribbon {
	public class RibbonPage : Toolbar {
		internal List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();

		public RibbonPage() {
			this.StyleContext.AddClass("toolbar");
			ToolbarStyle = ToolbarStyle.Both;
			ShowArrow = true;
			Visible = true;
			Orientation = Orientation.Horizontal;
		}

		/// <summary>
		/// Inside a RibbonView the visibility lives on the notebook page wrapping this toolbar, so
		/// hiding the page also hides its tab; elsewhere the plain widget flag is used.
		/// </summary>
		public new bool Visible {
			get => WidgetUtils.GetParentOfType<Notebook>(this) is RibbonView notebook ? notebook.GetPageVisibility(this) : base.Visible;
			set {
				if (WidgetUtils.GetParentOfType<Notebook>(this) is RibbonView notebook) {
					notebook.SetPageVisibility(this, value);
				} else {
					base.Visible = value;
				}
			}
		}

		public void AddGroups(params RibbonPageGroup[] groups) {
			foreach (RibbonPageGroup group in groups) {
				foreach (ActionButton button in group.ActionButtons) {
					Add(button);
				}

				// Added after the group's buttons, so the last group also ends with a separator.
				Add(group.Separator);
				Groups.Add(group);
			}
		}
	}
}
