/*
 * Shows ribbon pages as notebook tabs, wrapping each page in a Revealer and keeping the unwrapped
 * pages in a list whose indexes match the notebook's. Double-clicking the current tab collapses
 * the ribbon by detaching every page from its Revealer. While collapsed, clicking a tab shows that
 * page in a popover anchored to the tab label, and a second click closes it. Another double-click
 * puts every page back, and whether the first page's parent is a Revealer tells which state is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Gdk;
using Gtk;
using Window = Gtk.Window;

namespace Client.Views.Controls.Ribbon
{
	public class RibbonView : Notebook
	{
		private Popover collapsedRibbonPopover;
		/// <summary>
		/// Holds the unwrapped pages, at the same indexes as their Revealers in the notebook.
		/// </summary>
		private readonly List<Widget> pages = new List<Widget>();

		public RibbonView()
		{
			this.StyleContext.AddClass("MainMenu");
			this.SwitchPage += OnPageSwitch;
			this.ButtonPressEvent += OnMenuClick;
			this.LeaveNotifyEvent += OnLeaveNotifyEvent;
		}

		/// <summary>
		/// Null when CurrentPage is past the end of the list or negative, as with no pages.
		/// </summary>
		public RibbonPage SelectedPage =>
			this.CurrentPage >= 0 && this.pages.Count - 1 >= this.CurrentPage
				? this.pages[this.CurrentPage] as RibbonPage
				: null;

		/// <summary>
		/// This hides the base AppendPage, so pages must be added through a RibbonView reference to
		/// keep the list and notebook indexes matched.
		/// </summary>
		public void AppendPage(Widget child, Widget tab_label)
		{
			this.pages.Add(child);

			Revealer revealer = new Revealer
			{
				Visible = true,
				Sensitive = true,
				TransitionType = RevealerTransitionType.SlideDown,
				RevealChild = true
			};

			revealer.Add(child);
			base.AppendPage(revealer, tab_label);
		}

		public void SelectPage(RibbonPage page)
		{
			if (SelectedPage == page)
			{
				return;
			}

			if (!this.pages.Contains(page))
			{
				return;
			}

			this.Page = this.pages.IndexOf(page);
		}

		/// <summary>
		/// GetNthPage returns the Revealer, so the whole wrapped page and its tab are shown or
		/// hidden.
		/// </summary>
		public void SetPageVisibility(RibbonPage page, bool visible) => 
			this.GetNthPage(this.pages.IndexOf(page)).Visible = visible;

		public bool GetPageVisibility(RibbonPage page) => 
			this.GetNthPage(this.pages.IndexOf(page)).Visible;

		/// <summary>
		/// Detaches every page from its Revealer and closes all the Revealers. OnMenuClick then
		/// reads the first page's missing Revealer parent as the collapsed state.
		/// </summary>
		private void CollapseRibbon()
		{
			for (var i = 0; i < pages.Count; i++)
			{
				if (this.GetNthPage(i) is Revealer ribbonRevealer)
				{
					if (i != this.CurrentPage)
					{
						ribbonRevealer.RevealChild = false;
					}

					ribbonRevealer.Remove(ribbonRevealer.Child);
				}
			}

			((Revealer)this.CurrentPageWidget).RevealChild = false;
		}

		private void RevealRibbon()
		{
			// The ribbon is treated as already expanded when the page after the current one,
			// wrapping to index 0, still has a parent. For example, with 3 pages and current page
			// 2, it checks pages[0].
			if (this.pages[(this.CurrentPage + 1) % this.NPages].Parent != null)
			{
				return;
			}

			for (int i = 0; i < pages.Count; i++)
			{
				if (this.GetNthPage(i) is Revealer ribbonRevealer)
				{
					// A page shown in the popover is removed from it before being added back,
					// since a widget has only one parent.
					if (this.pages[i].Parent == this.collapsedRibbonPopover && this.collapsedRibbonPopover != null)
					{
						this.collapsedRibbonPopover.Hide();
						this.collapsedRibbonPopover?.Remove(this.pages[i]);
					}
					ribbonRevealer.Add(this.pages[i]);
				}
			}

			((Revealer)this.CurrentPageWidget).RevealChild = true;

			foreach (var page in this.Children.OfType<Revealer>())
			{
				page.RevealChild = true;
			}
		}

		private void OnPageSwitch(object sender, SwitchPageArgs args)
		{
			// Acts only while collapsed, when the switched-to Revealer is empty.
			if (args.Page is not Revealer revealer || revealer.Child != null)
			{
				return;
			}

			var child = this.pages[(int)args.PageNum];
			var pageLabel = GetTabLabel(args.Page);
			try
			{

				if (this.collapsedRibbonPopover == null)
				{
					this.collapsedRibbonPopover = new Popover(pageLabel)
					{
						Visible = true,
						Hexpand = true,
						Position = PositionType.Bottom
					};
					this.collapsedRibbonPopover.Child = child;

				}
				else
				{
					// A different page replaces the popover's content. The same page with the
					// popover open closes it instead, and the finally block still runs before the
					// return.
					if (this.collapsedRibbonPopover.Child != child)
					{
						if (this.collapsedRibbonPopover.Child != null)
						{
							this.collapsedRibbonPopover.Remove(this.collapsedRibbonPopover.Child);
						}

						this.collapsedRibbonPopover.Child = child;
					}
					else if (this.collapsedRibbonPopover.Visible)
					{
						this.collapsedRibbonPopover.Popdown();
						return;
					}

					this.collapsedRibbonPopover.Hide();
					// Re-anchors the hidden popover to the newly selected tab label before Popup
					// shows it again.
					this.collapsedRibbonPopover.RelativeTo = pageLabel;
				}

			}
			finally
			{
				//setting modal to false here is necessary to have the popover properly positioned when the RDM 
				//window is focused again after the popover is hidden
				this.collapsedRibbonPopover.Modal = false;
			}

			this.collapsedRibbonPopover.Popup();
		}


		[GLib.ConnectBefore]
		private void OnMenuClick(object sender, ButtonPressEventArgs args)
		{
			if (args.Event.Button != 1) //? left button press
			{
				return;
			}

			Widget tabWidget = this.GetTabLabel(this.CurrentPageWidget);

			// Click coordinates are translated into the current tab label's space, and clicks that
			// can't be translated are ignored.
			if (!this.TranslateCoordinates(tabWidget, (int)args.Event.X, (int)args.Event.Y, out var hitx, out var hity))
			{
				return;
			}

			// Hit area widened by half the gap between tab 0 and tab 1. For example, tab 0 ending
			// at 80 and tab 1 starting at 100 gives 10 px on each side; with fewer than two pages
			// there is no gap.
			int midTabWidth = NPages > 1 ? (GetTabLabel(GetNthPage(1)).Allocation.X - GetTabLabel(GetNthPage(0)).Allocation.Right) / 2 : 0;
			int midTabHeight = tabWidget.Allocation.Y;
			//scope: left | right | top | bottom
			if (hitx + midTabWidth > 0 &&
				hitx < tabWidget.AllocatedWidth + midTabWidth &&
				hity + midTabHeight > 0 &&
				hity < tabWidget.AllocatedHeight + midTabHeight)
			{
				// GTK delivers a double-click's single presses first, so the ButtonPress branch
				// also sees them before this branch runs.
				if (args.Event.Type == EventType.TwoButtonPress)
				{
					if (pages[0].Parent is Revealer)
					{
						this.CollapseRibbon();
					}
					else
					{
						this.RevealRibbon();
					}

					return;
				}


				// Clicking the tab that is already current raises no SwitchPage, so the handler is
				// called directly with the current page to toggle the popover.
				if (args.Event.Type == EventType.ButtonPress)
				{
					//switch page

					OnPageSwitch(sender, new SwitchPageArgs
					{
						Args = new object[] { this.CurrentPageWidget, (uint)this.CurrentPage }
					});
					return;
				}
			}
			else
			{
				return;
			}
		}

		private void OnLeaveNotifyEvent(object sender, LeaveNotifyEventArgs args)
		{
			// Leaving the notebook makes the popover modal again. OnPageSwitch sets it back to
			// non-modal before each popup.
			if (this.collapsedRibbonPopover != null)
			{
				this.collapsedRibbonPopover.Modal = true;
			}
		}
	}
}
