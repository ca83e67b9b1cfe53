/*
 * Edits one password-list entry for a connection through Cocoa bindings. Each exported property
 * wraps its store in will/did change notices so bound controls refresh, and the User and Password
 * setters also re-check the OK button. ViewDidLoad gives the connection to the view, attaches the
 * roles table data source, binds the password field to this controller, and hides the roles tab
 * when the data source's security does not support roles. The roles button opens a role browser
 * sheet; on OK its roles replace the current ones and the table reloads.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Core.Data;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using CultureInfo = System.Globalization.CultureInfo;

namespace Daldevel.RemoteDesktopManager
{
	public partial class PasswordListItemViewController : BaseViewController
	{
		readonly Connection _connection;

		private string _description = string.Empty;
		[Export("description")]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				// Raises key-value change notices around the store so Cocoa bindings on this key
				// refresh; the notices use the exported key.
				this.WillChangeValue("description");
				_description = value;
				this.DidChangeValue("description");
			}
		}

		private string _domain = string.Empty;
		[Export("domain")]
		public string Domain
		{
			get
			{
				return _domain;
			}
			set
			{
				this.WillChangeValue("domain");
				_domain = value;
				this.DidChangeValue("domain");
			}
		}

		private string _host;
		[Export("host")]
		public string Host
		{
			get
			{
				return _host;
			}
			set
			{
				this.WillChangeValue("host");
				_host = value;
				this.DidChangeValue("host");
			}
		}

		private bool _expire;
		[Export("expire")]
		public bool Expire
		{
			get
			{
				return _expire;
			}
			set
			{
				this.WillChangeValue("expire");
				_expire = value;
				this.DidChangeValue("expire");
			}
		}

		private string _password = string.Empty;
		[Export("password")]
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				this.WillChangeValue("password");
				_password = value;
				this.DidChangeValue("password");
				this.UpdateOkButton();
			}
		}

		/// <summary>
		/// Starts at the time of construction; the getter and setter convert between DateTime and
		/// NSDate on every access.
		/// </summary>
		private DateTime _passwordExpiration = DateTime.Now;
		[Export("passwordExpiration")]
		public NSDate PasswordExpiration
		{
			get
			{
				return _passwordExpiration.ToNSDate();
			}
			set
			{
				this.WillChangeValue("passwordExpiration");
				_passwordExpiration = value.ToDateTime();
				this.DidChangeValue("passwordExpiration");
			}
		}

		/// <summary>
		/// Bound in negated form to the password field's editable state, so true makes the field
		/// read-only.
		/// </summary>
		private bool _readOny;
		[Export("readOnly")]
		public bool ReadOnly
		{
			get
			{
				return _readOny;
			}
			set
			{
				this.WillChangeValue("readOnly");
				_readOny = value;
				this.DidChangeValue("readOnly");
			}
		}

		private string[] _roles = new string[0];
		public string[] Roles
		{
			get
			{
				return _roles;
			}
			set
			{
				this.WillChangeValue("roles");
				_roles = value;
				this.DidChangeValue("roles");
			}
		}

		private int _sortPriority;
		[Export("sortPriority")]
		public int SortPriority
		{
			get
			{
				return _sortPriority;
			}
			set
			{
				this.WillChangeValue("sortPriority");
				_sortPriority = value;
				this.DidChangeValue("sortPriority");
			}
		}

		private string _user = string.Empty;
		[Export("user")]
		public string User
		{
			get
			{
				return _user;
			}
			set
			{
				this.WillChangeValue("user");
				_user = value;
				this.DidChangeValue("user");
				this.UpdateOkButton();
			}
		}

		/// <summary>
		/// The cast throws if the loaded root view is not a PasswordListItemView.
		/// </summary>
		public new PasswordListItemView View => (PasswordListItemView)base.View;

		public PasswordListItemViewController (IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")] public PasswordListItemViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Loads the nib named after this class from the main bundle; the connection is kept until
		/// ViewDidLoad passes it to the view.
		/// </summary>
		public PasswordListItemViewController(Connection connection) : base(nameof(PasswordListItemViewController), NSBundle.MainBundle)
		{
			_connection = connection;
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			this.View.TouchConnection = this._connection;

			tvRoles.DataSource = new TvRolesDataSource(this);

			passwordView.ShowToggleButton = true;
			passwordView.ShowOptionButton = true;
			// The continuous-update option writes Password on every keystroke, so the OK button
			// state follows typing instead of waiting for the field to end editing.
			passwordView.TextField.Bind(new NSString("value"), this, "password",
				NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The negate transformer inverts readOnly, so readOnly true makes the field not
			// editable.
			passwordView.TextField.Bind(new NSString("editable"), this, "readOnly",
				NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			// Without role support the roles tab is removed from the tab view, so its table and
			// button are never shown.
			if (!ConnectionManager.DataSource.Security.IsRoleSupported)
			{
				tabView.Remove(tpRoles);
			}

			// Sets the first OK state; before this point the User and Password setters may not
			// have run with a dialog host present.
			UpdateOkButton();
		}

		partial void butRolesClick (Foundation.NSObject sender)
		{
			var s = new SecurityRoleBrowserViewController(Roles);

			// Only OK replaces the roles; on cancel the old array stays, but the table is still
			// reloaded.
			if (DialogHelper.RunSheetForController(s) == System.Windows.Forms.DialogResult.OK)
			{
				this._roles = s.Roles;
			}

			tvRoles.ReloadData();
		}

		/// <summary>
		/// Does nothing while no dialog host is attached. Otherwise OK is enabled when the user or
		/// the password is non-blank: user "" with password "abc" enables it, both blank or
		/// whitespace disables it, and any non-blank user enables it whatever the password.
		/// </summary>
		private void UpdateOkButton()
		{
			if (this.DialogHost != null)
			{
				var okButton = this.DialogHost.OKButton;

				if (string.IsNullOrWhiteSpace(this.User))
				{
					okButton.Enabled = !string.IsNullOrWhiteSpace(this.Password);
				}
				else
				{
					okButton.Enabled = true;
				}
			}
		}

		private class TvRolesDataSource : NSTableViewDataSource
		{
			private readonly PasswordListItemViewController _owner;

			public TvRolesDataSource(PasswordListItemViewController owner)
			{
				this._owner = owner;
			}

			/// <summary>
			/// Row comes from the table, which never asks beyond GetRowCount, so indexing Roles
			/// stays in range.
			/// </summary>
			public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				// Shows the role name as the data source formats it for display; the stored array keeps its stored form.
				var str = ConnectionManager.DataSource.Context.Role.FormatRoles(new[] { this._owner.Roles[(long)row] });
				return new NSString(str);
			}

			public override nint GetRowCount(NSTableView tableView)
			{
				return this._owner.Roles.Length;
			}
		}
	}
}
