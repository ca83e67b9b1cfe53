/*
 * Lets the user edit an account user name and application password in a dialog, with a Clear
 * button added to the dialog's own buttons. The two exported properties are bound to text fields
 * that push every keystroke through their setters, and each setter re-checks whether OK may be
 * pressed. The user name is written straight into the shared options as it is typed. LoadView
 * therefore snapshots the user name and saved password, and Cancel writes that snapshot back,
 * while OK copies the password into both the regular and the sensitive options.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using AppKit;
using Foundation;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using CoreGraphics;

namespace Client
{
	public partial class ApplicationPasswordViewController : BaseViewController
	{
		private AppKit.NSButton clearButton;

		private string applicationPassword;
		private string previousUserName;
		private string previousPassword;

		public ApplicationPasswordViewController(ConnectionEngine engine) : base(engine)
		{
		}

		public ApplicationPasswordViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ApplicationPasswordViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Exported for key-value coding, so the key string must match the binding in BuildUIGrid.
		/// WillChangeValue and DidChangeValue bracket the change so the bound field also refreshes
		/// when the value is set from code, as Clear and Cancel do.
		/// </summary>
		[Export("applicationPassword")]
		public string ApplicationPassword
		{
			get => this.applicationPassword;
			set
			{
				WillChangeValue("applicationPassword");
				this.applicationPassword = value;
				DidChangeValue("applicationPassword");

				this.ApplicationPasswordValueChanged();
			}
		}

		/// <summary>
		/// There is no backing field: reads and writes go to the shared options, so edits take
		/// effect before OK, and only Cancel's restore undoes them.
		/// </summary>
		[Export("username")]
		public string Username
		{
			get => OptionManager.Options.DaldevelAccountUsername;
			set
			{
				WillChangeValue("username");
				OptionManager.Options.DaldevelAccountUsername = value;
				DidChangeValue("username");

				this.ApplicationPasswordValueChanged();
			}
		}

		/// <summary>
		/// Reads the field each time it is asked, so the host gets the real button only once
		/// LoadView has created it.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { this.clearButton };
		public override void LoadView()
		{
			base.LoadView();

			this.View.PreferredSize = new CGSize(650, 100);

			this.BuildUIGrid();

			this.clearButton = new NSButton
			{
				Title = UIResources.lblClear,
				BezelStyle = NSBezelStyle.Rounded,
				Bordered = true,
				Font = NSFont.SystemFontOfSize(13)
			};
			this.clearButton.Activated += this.ClearButton_Activated;

			// These snapshots are what OnBeforeCancelClick restores.
			this.previousUserName = this.Username;
			// The saved password comes from the sensitive options, which OK and Cancel write to
			// along with Options, whose value the menus check.
			this.previousPassword = OptionManager.OptionSensitive.DaldevelAccountApplicationPassword;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			OptionManager.Options.DaldevelAccountApplicationPassword = this.ApplicationPassword;
			OptionManager.OptionSensitive.DaldevelAccountApplicationPassword = this.ApplicationPassword;

			// Once the dialog is confirmed, a Clear click no longer alters the values.
			this.clearButton.Activated -= this.ClearButton_Activated;

			return true;
		}

		protected override bool OnBeforeCancelClick()
		{
			if (!base.OnBeforeCancelClick())
			{
				return false;
			}

			// Restoring through the setters raises change notifications and re-runs the OK check.
			// The saved password is then written back to both option stores, so neither keeps a
			// value typed during this session.
			this.Username = this.previousUserName;
			this.ApplicationPassword = this.previousPassword;
			OptionManager.Options.DaldevelAccountApplicationPassword = this.ApplicationPassword;
			OptionManager.OptionSensitive.DaldevelAccountApplicationPassword = this.ApplicationPassword;

			return true;
		}

		/// <summary>
		/// OK is allowed only when both values are empty (no account) or both are filled. For
		/// example, user name "a" with an empty password disables it. Null and empty count the
		/// same.
		/// </summary>
		private void ApplicationPasswordValueChanged()
		{
			if (String.IsNullOrEmpty(this.Username) && String.IsNullOrEmpty(this.ApplicationPassword))
			{
				this.DialogHost.OKButton.Enabled = true;
			}
			else if (!String.IsNullOrEmpty(this.Username) && !String.IsNullOrEmpty(this.ApplicationPassword))
			{
				this.DialogHost.OKButton.Enabled = true;
			}
			else
			{
				this.DialogHost.OKButton.Enabled = false;
			}
		}

		private void BuildUIGrid()
		{
			// Continuous updates send every keystroke through the property setters, so the OK
			// state follows typing instead of waiting for editing to end.
			var options = new BindingOptions { ContinuouslyUpdatesValue = true };

			var grid = new UIGrid(this.Class.Name);

			var passwordBox = grid.CreateBox(false);

			var lblUserName = new UILabelCell(UIResources.lblUserName, 200, true);
			var txtUsername = new UITextFieldCell(250);
			txtUsername.NativeTextField.Bind("value", this, "username", options);
			passwordBox.CreateStandardRow(new UICell[] { lblUserName, txtUsername });

			var lblApplicationPassword = new UILabelCell(UIResources.lblApplicationPassword, 200, true);
			var txtApplicationPassword = new UIPasswordViewCell(this.Engine, 250);
			txtApplicationPassword.NativePasswordView.TextField.Bind("value", this, "applicationPassword", options);
			txtApplicationPassword.NativePasswordView.ShowToggleButton = true;
			txtApplicationPassword.NativePasswordView.ShowOptionButton = false;
			passwordBox.CreateStandardRow(new UICell[] { lblApplicationPassword, txtApplicationPassword });

			grid.EmbedUnder(View);
		}

		private void ClearButton_Activated(object sender, EventArgs e)
		{
			this.Username = String.Empty;
			this.ApplicationPassword = String.Empty;

			this.ApplicationPasswordValueChanged();
		}
	}
}
