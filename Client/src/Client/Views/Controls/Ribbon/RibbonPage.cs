/*
 * Holds one ribbon tab's content as a horizontal toolbar with icons above text, filled group by
 * group. When the page sits inside a RibbonView, its visibility goes through that view.
 */
using System.Collections.Generic;
using Client.Utils;
using Gtk;

namespace Client.Views.Controls.Ribbon
{
	public class RibbonPage : Toolbar
	{
		internal List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();

		public RibbonPage()
		{
			this.StyleContext.AddClass("toolbar");

			this.ToolbarStyle = ToolbarStyle.Both;
			this.ShowArrow = true;
			// The base property is set here because the new Visible property first looks for a
			// parent RibbonView.
			base.Visible = true;
			this.Orientation = Orientation.Horizontal;
		}

		/// <summary>
		/// This hides the inherited Visible, so only callers holding a RibbonPage reference get
		/// this routing. Inside a RibbonView it toggles the Revealer that wraps the page.
		/// </summary>
		public new bool Visible
		{
			get => this.GetParentOfType<Notebook>() is RibbonView {} ribbonView
				? ribbonView.GetPageVisibility(this)
				: base.Visible;
			set
			{
				if (this.GetParentOfType<Notebook>() is RibbonView {} ribbonView)
				{
					ribbonView.SetPageVisibility(this, value);
				}
				else
				{
					base.Visible = value;
				}
			}
		}

		/// <summary>
		/// Appends each group's buttons and then its separator, so groups follow argument order and
		/// every group, the last included, ends with a separator.
		/// </summary>
		public void AddGroups(params RibbonPageGroup[] groups)
		{
			foreach (var group in groups)
			{
				foreach (var item in group.ActionButtons)
				{
					this.Add(item);
				}

				this.Add(group.Separator);
				this.Groups.Add(group);
			}
		}
	}
}
