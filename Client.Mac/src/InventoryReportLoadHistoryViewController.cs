/*
 * A Cocoa view controller for a dialog that lists stored attachments and loads an inventory system
 * information snapshot from the chosen one. The acHistory array controller outlet holds the
 * selection. SelectedInventory takes the first selected item, fetches its document bytes through
 * the data source's attachment service, and deserializes them. m_expBtn_Clicked closes the dialog
 * host with OK only when something is selected. The outlets are backed by private fields that
 * ReleaseDesignerOutlets disposes and clears.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("InventoryReportLoadHistoryViewController")]
    public class InventoryReportLoadHistoryViewController : Client.BaseViewController
    {
        /// <summary>
        /// Attachment list passed to the list-taking constructor; the other constructors leave it
        /// null.
        /// </summary>
        private readonly SortableBindingList<AttachmentItem> m_Attachments;
        private NSArrayController m_acHistory;
        private Client.HeaderView m_hvHistory;
        private NSTableView m_tvHistory;
        /// <summary>
        /// Created with the controller and handed to the dialog host through
        /// AdditionalDialogControls.
        /// </summary>
        private readonly NSButton m_expBtn = new NSButton();

        #region Ctor

        public InventoryReportLoadHistoryViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public InventoryReportLoadHistoryViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the view from the nib named InventoryReportLoadHistoryViewController in the main
        /// bundle.
        /// </summary>
        public InventoryReportLoadHistoryViewController() : base("InventoryReportLoadHistoryViewController", NSBundle.MainBundle)
        {
        }

        public InventoryReportLoadHistoryViewController(SortableBindingList<AttachmentItem> attachments)
            : base("InventoryReportLoadHistoryViewController", NSBundle.MainBundle)
        {
            m_Attachments = attachments;
        }

        #endregion Ctor

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // Each read builds a new one-element array, always holding the same button
                // instance.
                return new NSControl[] { m_expBtn };
            }
        }

        public InventorySystemInformation SelectedInventory
        {
            get
            {
                // Returns null when nothing is selected, so callers must check for null before
                // use.
                if (acHistory.SelectedObjects == null || acHistory.SelectedObjects.Length < 1)
                {
                    return null;
                }

                // Only the first selected item counts, and an item that is not an
                // AttachmentItemModel also gives null.
                var attachment = acHistory.SelectedObjects[0] as Client.Scaffolds.AttachmentItemModel;
                if (attachment == null)
                {
                    return null;
                }

                // Every read calls GetDocument and deserializes again, so callers should keep the
                // result rather than reading repeatedly. A payload of another type becomes null
                // through the as cast.
                return SerializationManager.LoadObjectFromBytes(Kernel.DataSourceService.DataSource.Attachment.GetDocument(attachment.AttachmentItem), typeof(InventorySystemInformation)) as InventorySystemInformation;
            }
        }

        private void  m_expBtn_Clicked (object sender = null, EventArgs ev = null)
        {
            // With no selection the click is ignored and the dialog stays open.
            if (acHistory.SelectedObjects == null || acHistory.SelectedObjects.Length < 1)
            {
                return;
            }

            DialogHost.Close( System.Windows.Forms.DialogResult.OK);
        }

        private void m_CanceBtn_Clicked(object sender = null, EventArgs ev = null)
        {
            // Closes with a Yes result and does not check the selection.
            DialogHost.Close(System.Windows.Forms.DialogResult.Yes);
        }

        public InventoryReportLoadHistoryView View
        {
            get
            {
                // Throws InvalidCastException if the loaded view is not an
                // InventoryReportLoadHistoryView.
                return (InventoryReportLoadHistoryView)base.View;
            }
        }

        /// <summary>
        /// These outlet properties wrap the private fields, so ReleaseDesignerOutlets can null them
        /// through the setters.
        /// </summary>
        [Outlet]
        private NSArrayController acHistory
        {
            get
            {
                return m_acHistory;
            }
            set
            {
                m_acHistory = value;
            }
        }

        [Outlet]
        private Client.HeaderView hvHistory
        {
            get
            {
                return m_hvHistory;
            }
            set
            {
                m_hvHistory = value;
            }
        }

        [Outlet]
        private NSTableView tvHistory
        {
            get
            {
                return m_tvHistory;
            }
            set
            {
                m_tvHistory = value;
            }
        }

        private void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and then set to null, so later reads see null instead of a
            // disposed native object.
            if (hvHistory != null)
            {
                hvHistory.Dispose();
                hvHistory = null;
            }

            if (tvHistory != null)
            {
                tvHistory.Dispose();
                tvHistory = null;
            }

            if (acHistory != null)
            {
                acHistory.Dispose();
                acHistory = null;
            }
        }
    }
}
