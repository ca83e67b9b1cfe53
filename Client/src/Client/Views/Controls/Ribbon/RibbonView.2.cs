/*
 * A notebook of ribbon pages that can collapse down to its tabs. Each page is kept in a list and
 * placed in a Revealer that becomes the real notebook page, so list indexes match page numbers. A
 * double left click on the current tab detaches every page from its Revealer; while collapsed,
 * switching to a tab or clicking the current one shows that page in one shared popover under its
 * tab, and another double click puts the pages back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Gtk;

namespace Client.Views.Controls.Ribbon {
	public class RibbonView : Notebook {
		private readonly List<Widget> pages = new List<Widget>();

		/// <summary>
		/// Created on first use and reused for every page shown while collapsed.
		/// </summary>
		private Popover collapsedRibbonPopover;

		public RibbonView() {
			StyleContext.AddClass("MainMenu");
			SwitchPage += OnPageSwitch;
			ButtonPressEvent += OnMenuClick;
			LeaveNotifyEvent += OnLeaveNotifyEvent;
		}

		/// <summary>
		/// Index checked against the known page count; a negative CurrentPage, as with no pages,
		/// gives null.
		/// </summary>
		public RibbonPage SelectedPage {
			get {
				if (CurrentPage >= 0 && this.pages.Count - 1 >= CurrentPage) {
					return this.pages[CurrentPage] as RibbonPage;
				} else {
					return null;
				}
			}
		}

		public new void AppendPage(Widget child, Widget tab_label) {
			this.pages.Add(child);
			var revealer = new Revealer {Visible = true, Sensitive = true, TransitionType = RevealerTransitionType.SlideDown, RevealChild = true};
			revealer.Add(child);
			base.AppendPage(revealer, tab_label);
		}

		public void SelectPage(RibbonPage page) {
			if (SelectedPage == page)
				return;

			if (this.pages.Contains(page)) {
				Page = this.pages.IndexOf(page);
			}
		}

		public void SetPageVisibility(RibbonPage page, bool visible) {
			// Acts on the wrapping Revealer, so the tab hides along with the page.
			GetNthPage(this.pages.IndexOf(page)).Visible = visible;
		}

		public bool GetPageVisibility(RibbonPage page) {
			return GetNthPage(this.pages.IndexOf(page)).Visible;
		}

		private void CollapseRibbon() {
			// Each Revealer gives up its page, leaving the page unparented and free to go into the
			// popover.
			for (int i = 0; i < this.pages.Count; i++) {
				if (GetNthPage(i) is Revealer revealer) {
					if (i != CurrentPage) {
						revealer.RevealChild = false;
					}
					revealer.Remove(revealer.Child);
				}
			}

			((Revealer)this.CurrentPageWidget).RevealChild = false;
		}

		private void RevealRibbon() {
			// Returns early when the page after the current one already has a parent; with three
			// pages and page 2 current it checks page 0, with one page it checks that page itself.
			if (this.pages[(CurrentPage + 1) % NPages].Parent != null)
				return;

			for (int i = 0; i < this.pages.Count; i++) {
				if (GetNthPage(i) is Revealer revealer) {
					// A page shown in the popover must leave it before it can go back into its
					// Revealer.
					if (this.pages[i].Parent == this.collapsedRibbonPopover) {
						this.collapsedRibbonPopover?.Hide();
						this.collapsedRibbonPopover?.Remove(this.pages[i]);
					}

					revealer.Add(this.pages[i]);
				}
			}

			((Revealer)this.CurrentPageWidget).RevealChild = true;
			foreach (Revealer r in Children.OfType<Revealer>())
				r.RevealChild = true;
		}

		private void OnPageSwitch(object sender, SwitchPageArgs args) {
			// Acts only while collapsed, when the target Revealer is empty.
			if (!(args.Page is Revealer) || (args.Page as Revealer).Child != null)
				return;

			Widget comp_child = this.pages[(int)args.PageNum];
			Widget tab_label = GetTabLabel(args.Page);

			try {
				if (this.collapsedRibbonPopover == null) {
					this.collapsedRibbonPopover = new Popover(tab_label) {Visible = true, Hexpand = true, Position = PositionType.Bottom, Child = comp_child};
				} else {
					if (this.collapsedRibbonPopover.Child != comp_child) {
						if (this.collapsedRibbonPopover.Child != null) {
							this.collapsedRibbonPopover.Remove(this.collapsedRibbonPopover.Child);
						}
						this.collapsedRibbonPopover.Child = comp_child;
					} else if (this.collapsedRibbonPopover.Visible) {
						this.collapsedRibbonPopover.Popdown();
						return;
					}

					this.collapsedRibbonPopover.Hide();
					this.collapsedRibbonPopover.RelativeTo = tab_label;
				}
			} finally {
				// Runs on every path, including the early return; the popover stays non-modal
				// until the pointer leaves the view.
				this.collapsedRibbonPopover.Modal = false;
			}

			this.collapsedRibbonPopover.Popup();
		}

		/// <summary>
		/// ConnectBefore runs this ahead of the notebook's own press handling.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnMenuClick(object sender, ButtonPressEventArgs args) {
			if (args.Event.Button != 1)
				return;

			Widget tab_label = GetTabLabel(CurrentPageWidget);
			
			if (!TranslateCoordinates(tab_label, (int)args.Event.X, (int)args.Event.Y, out var newX, out var newY))
				return;

			// Half of the gap between the first two tab labels widens the hit area; with fewer
			// than two pages there is no gap.
			var width = NPages > 1 ? (GetTabLabel(GetNthPage(1)).Allocation.X - GetTabLabel(GetNthPage(0)).Allocation.Right) / 2 : 0;
			int height = tab_label.Allocation.Y;

			// Example: a tab label 80 wide with a 10-pixel gap to the next gives width 5, so
			// clicks between x -5 and 85, exclusive, in label coordinates count.
			if (((newX + width) <= 0) || (newX >= (tab_label.AllocatedWidth + width)) || (((newY + height) <= 0) || (newY >= (tab_label.AllocatedHeight + height))))
				return;

			if (args.Event.Type == EventType.DoubleButtonPress) {
				if (this.pages[0].Parent is Revealer) {
					CollapseRibbon();
				} else {
					RevealRibbon();
				}
				return;
			}
			
			if (args.Event.Type == EventType.ButtonPress) {
				// Replays the switch for the current tab, so a click on it opens or closes the
				// popover while collapsed.
				OnPageSwitch(sender, new SwitchPageArgs { Args = new object[] { CurrentPageWidget, (uint) CurrentPage } });
			}
		}

		private void OnLeaveNotifyEvent(object sender, LeaveNotifyEventArgs args)
		{
			if(this.collapsedRibbonPopover != null) {
				this.collapsedRibbonPopover.Modal = true;
			}
		}
	}
}
