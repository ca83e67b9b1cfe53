/*
 * Extends a text view inside a scrolled window so that it either follows new text to the end or,
 * with AutoScroll off, holds the reader's scroll position while text is inserted. An insert can
 * set LockScroll, which records the vertical position and hooks OnScroll. OnScroll puts the
 * recorded position back, and a background wait then releases the lock on the UI thread. A popup
 * menu item switches AutoScroll.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Threading;

namespace Client.Views.Controls
{
    public class ScrolledTextView : TextView
    {
        private bool scrollLocked;
        private volatile bool isUpdatingScroll;
        private ScrolledWindow scrolledWindow;
        /// <summary>
        /// A negative value means no position is recorded; OnScroll does nothing while it is -1.
        /// </summary>
        private double lockScrollValue = -1;

        public bool AutoScroll { get; set; } = true;

        public ScrolledTextView(IntPtr raw) : base(raw)
        {
            Init();
        }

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
        /// Looked up lazily and cached; ParentSet clears the cache so a new parent is searched
        /// again.
        /// </summary>
        private ScrolledWindow ScrolledWindow => scrolledWindow ??= this.GetParentOfType<ScrolledWindow>();

        private void Init()
        {
            Buffer.InsertText += BeforeTextInsert;

            SizeAllocated += (q, args) =>
            {
                if (!AutoScroll)
                {
                    return;
                }

                ScrollToEnd();
            };

            ParentSet += (o, args) => scrolledWindow = null;

            PopulatePopup += (o, args) =>
            {
                if (args.Popup is not Menu menu)
                {
                    return;
                }

                var menuItem = new CheckMenuItem(UIResources.lblAutoscroll)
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

        /// <summary>
        /// A background loop waits in 50 ms steps until isUpdatingScroll is cleared, then releases
        /// the lock on the UI thread.
        /// </summary>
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

        [GLib.ConnectBefore]
        private void BeforeTextInsert(object o, InsertTextArgs args)
        {
            if (isUpdatingScroll || AutoScroll)
            {
                return;
            }

            LockScroll = true;

            // The lock stays only when the buffer is no longer than the inserted text. With 3
            // characters in the buffer and 10 being inserted it stays; with 100 in the buffer and
            // 10 inserted it is released at once.
            if (Buffer.Text.Length > args.NewTextLength)
            {
                LockScroll = false;
            }
        }

        [GLib.ConnectBefore]
        private void OnScroll(object sender, EventArgs args)
        {
            if (isUpdatingScroll || LockScroll == false || lockScrollValue < 0)
            {
                return;
            }

            BeginScrollUpdate();
            // The handler is unhooked while the value is restored so the assignment cannot call it
            // again. Clearing isUpdatingScroll then lets the background wait end and release the
            // lock.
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
            // DoEvents above lets pending layout update the adjustment first; with Upper 1000 and
            // PageSize 200 the view scrolls to 800, which shows the last page.
            var end = adjustment.Upper - adjustment.PageSize;
            adjustment.Value = end;
        }
    }
}
