/*
 * Shows text in a view that either follows new text to the bottom or, with AutoScroll off, holds
 * the vertical scroll position while text is inserted. With AutoScroll off, an insert sets
 * LockScroll, which records the adjustment value and hooks OnScroll. OnScroll puts that value back
 * whenever the adjustment moves. A background wait in BeginScrollUpdate then releases the lock on
 * the GTK main thread once the restore is done.
 */
using System;
using System.Threading;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;
using UI=Gtk.Builder.ObjectAttribute;
using Action = System.Action;
using Window = Gtk.Window;

namespace Client.Views.Controls
{
	public class ScrolledTextView : TextView
	{
		private bool scrollLocked = false;
		/// <summary>
		/// Volatile because the background loop in BeginScrollUpdate polls it while the UI thread
		/// clears it.
		/// </summary>
		private volatile bool isUpdatingScroll = false;
		private ScrolledWindow scrolledWindow = null;
		/// <summary>
		/// -1 means no locked position; OnScroll ignores negative values.
		/// </summary>
		private double lockScrollValue = -1;
    
		public bool AutoScroll { get; set; } = true;
    
		public ScrolledTextView(IntPtr raw) : base(raw) => Init();
      
		public bool LockScroll
		{
			get => scrollLocked;
			set
			{
				if (scrollLocked == value)
				{
					return;
				}

				scrollLocked = value;

				if (value)
				{
					lockScrollValue = ScrolledWindow.Vadjustment.Value;
					ScrolledWindow.Vadjustment.ValueChanged += OnScroll;
				}
				else
				{
					ScrolledWindow.Vadjustment.ValueChanged -= OnScroll;
					lockScrollValue = -1;
				}
			}
		}

		/// <summary>
		/// Cached on first use and reset by the ParentSet handler, so a reparented view finds its
		/// new scrolled-window ancestor.
		/// </summary>
		private ScrolledWindow ScrolledWindow => scrolledWindow ?? (scrolledWindow = this.GetParentOfType<ScrolledWindow>());

		private void Init()
		{
			Buffer.InsertText += BeforeTextInsert;
			// A size allocation follows text growth, so with AutoScroll on the view jumps to the
			// end after each allocation.
			SizeAllocated += (o, args) =>
			{
				if (!AutoScroll)
				{
					return;	
				}
				ScrollToEnd();	

			};
	
			ParentSet += (o, args) =>
			{
				scrolledWindow = null;
			};
	
			PopulatePopup += (object o, PopulatePopupArgs args) =>
			{
				var menu = args.Popup as Menu;
				if (menu == null)
				{
					return;
				}

				var menuItem = new CheckMenuItem(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAutoscroll)
				{
					Active = AutoScroll
				};

				menuItem.Activated += (sender, eventArgs) =>
				{
					AutoScroll = menuItem.Active;
				};

				menuItem.Show();
				menu.Add(menuItem);
			};
	
			Show();
		}

		private void BeginScrollUpdate()
		{
			isUpdatingScroll = true;
	
			ThreadManager.Execute(() =>
			{
				while (isUpdatingScroll)
				{
					Thread.Sleep(50);
				}

				Gtk.Application.Invoke((s, e) => LockScroll = false);
			});
		}
      
		[ConnectBefore]
		private void BeforeTextInsert(object o, InsertTextArgs args)
		{
			if (isUpdatingScroll || AutoScroll)
			{
				return;	
			}

			LockScroll = true;

			// Keeps the lock only when the existing text is no longer than the insert; for
			// example, 10 existing characters with 3 inserted unlocks at once.
			if (Buffer.Text.Length > args.NewTextLength)
			{
				LockScroll = false;	
			}
		}
      
		[ConnectBefore]
		private void OnScroll(object sender, EventArgs args)
		{
			if (isUpdatingScroll || !LockScroll || lockScrollValue < 0)
			{
				return;
			}

			BeginScrollUpdate();

			// OnScroll is detached while Value is set so that the assignment does not re-enter
			// this handler; clearing isUpdatingScroll then lets the background loop finish and
			// unlock.
			ScrolledWindow.Vadjustment.ValueChanged -= OnScroll;

			ApplicationManager.DoEvents();

			ScrolledWindow.Vadjustment.Value = lockScrollValue;
			isUpdatingScroll = false;

			ScrolledWindow.Vadjustment.ValueChanged += OnScroll;
		}

		public void ScrollToEnd()
		{
			ApplicationManager.DoEvents();			

			var adjustment = ScrolledWindow.Vadjustment;
			// Upper minus PageSize is the largest scroll value; with Upper 1000 and PageSize 200,
			// the value becomes 800, which shows the last page.
			var newValue = adjustment.Upper - adjustment.PageSize;
			
			adjustment.Value = newValue;
		}
   }
}
