/*
 * Lets the user pick one password-list entry for a connection in a dialog. The controller keeps
 * the entries and a ConnectionModel for the owner, exported as "owner" for bindings. ViewDidLoad
 * sets the header, attaches the table data source and selection handler, and sets the OK state. OK
 * is enabled only while a row is selected, and double-clicking a selected row closes the dialog
 * with OK. The data source shows User in the first column and Description in the others, in red
 * when the entry has expired.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CultureInfo = System.Globalization.CultureInfo;
using EventArgs = System.EventArgs;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SelectPasswordListEntryView : BaseView
    {
        public SelectPasswordListEntryView(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPasswordListEntryView(NSCoder coder) : base (coder)
        {
        }
    }

	public partial class SelectPasswordListEntryViewController : BaseViewController
	{
	    private readonly PasswordListItem[] _items;
	    private readonly ConnectionModel _scaffold;

        /// <summary>
        /// The selected row indexes _items directly, which relies on the data source listing the
        /// items in array order.
        /// </summary>
        public PasswordListItem CurrentItem => tvPasswordList.SelectedRowCount == 0 ? null : _items[tvPasswordList.SelectedRow];

        public new SelectPasswordListEntryView View => (SelectPasswordListEntryView)base.View;

        /// <summary>
        /// Private to C# code but exported, so bindings can reach the model through the "owner"
        /// key.
        /// </summary>
        [Export("owner")]
        private ConnectionModel Owner => _scaffold;

		public SelectPasswordListEntryViewController (IntPtr handle) : base (handle) { }
		[Export("initWithCoder:")]
		public SelectPasswordListEntryViewController(NSCoder coder) : base(coder) { }

	    public SelectPasswordListEntryViewController() : base(nameof(SelectPasswordListEntryViewController), NSBundle.MainBundle) {}

	    /// <summary>
	    /// Calls the parameterless constructor first so the nib is set up before the items and
	    /// model are stored.
	    /// </summary>
	    public SelectPasswordListEntryViewController(PasswordListItem[] items, Connection owner) : this()
	    {
	        _items = items;
	        _scaffold = new ConnectionModel(owner);
	    }

		public override void ViewDidLoad()
		{
		    headerView.Image = ImageResources.DashboardPasswordListLarge;
            headerView.Title = UIResources.FrmSelectPasswordListEntry_WizardTitle;

            tvPasswordList.DataSource = new TvPasswordListDataSource(this);
            tvPasswordList.SelectionDidChange += TvPasswordListOnSelectionDidChange;
            tvPasswordList.ReloadData();

            UpdateOkButton();
        }

	    partial void tvPasswordListDoubleClick(NSObject sender)
	    {
	            // A double-click with no selected row leaves the dialog open.
	            if (this.CurrentItem != null)
	                this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		   }

		private void TvPasswordListOnSelectionDidChange(object sender, EventArgs eventArgs)
		{
            UpdateOkButton();
		}

	    private void UpdateOkButton()
	    {
	        // Called on load and on every selection change, so OK is enabled only while a row is
	        // selected.
	        this.DialogHost.OKButton.Enabled = this.CurrentItem != null;
	    }

	    private class TvPasswordListDataSource : NSTableViewDataSource
        {
            private readonly SelectPasswordListEntryViewController _owner;

            public TvPasswordListDataSource(SelectPasswordListEntryViewController owner)
            {
                _owner = owner;
            }

            public override nint GetRowCount(NSTableView tableView)
            {
                return (nint)_owner._items.Length;
            }

            public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                var entry = _owner._items[(long)row];

                // The column's data cell is shared across rows, so both branches set the color on
                // every call; otherwise red from an expired row would carry over to the next one.
                // For example, Expire true with an expiration of yesterday shows red, while Expire
                // false with the same date uses ControlText.
                if (entry.Expire && entry.ExpirationDateTime != null && entry.ExpirationDateTime < DateTime.Now)
                    ((NSTextFieldCell)tableColumn.DataCell).TextColor = NSColor.Red; 
                else
                    ((NSTextFieldCell)tableColumn.DataCell).TextColor = NSColor.ControlText;
                

                // Compared by reference with the first column; any other column shows the
                // description.
                if (tableColumn == tableView.TableColumns()[0])
                {
                    var user = entry.User;
                    // Null or empty values are returned as an empty NSString, so the cell always
                    // gets an object.
                    return !string.IsNullOrEmpty(user) ? (NSObject)new NSString(user) : new NSString(string.Empty);
                }
                else
                {
                    var description = entry.Description;
                    return !string.IsNullOrEmpty(description) ? (NSObject)new NSString(description) : new NSString(string.Empty);
                }
            }
        }
    }
}
