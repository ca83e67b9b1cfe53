/*
 * A settings tab for a SQLite data source that lets the user pick a database file and manage its
 * password. `IsNew` tracks whether the chosen file exists yet. It is recomputed by `CheckOnIsNew`
 * after a file is picked, after password management, on load, and through a key-value observer on
 * `selection.Database`. `IsNew` drives the visibility of the password and two-factor views.
 * Password changes are made on a clone of the underlying data source and copied back only when the
 * flow finishes. `OnBeforeOKClick` validates the name, the database and the password, then
 * normalizes the password fields before handing off to the base check.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SQLiteConnectionTabViewController")]
	public class SQLiteConnectionTabViewController : BgalvoTecSourceViewController
	{
		/// <summary>
		/// Wraps an existing native instance.
		/// </summary>
		public SQLiteConnectionTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SQLiteConnectionTabViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the tab from the nib named "SQLiteConnectionTabViewController" in the main bundle,
		/// around the given data source.
		/// </summary>
		public SQLiteConnectionTabViewController(BaseConnectionDataSource dataSource) : base("SQLiteConnectionTabViewController", NSBundle.MainBundle, dataSource)
		{
		}

		[Export ("IsNew")]
		public bool IsNew
		{
			get
			{
				return isNew;
			}
			set
			{
				// The setter only writes a field, so bindings on "self.IsNew" are told of the
				// change by hand.
				this.WillChangeValue ("IsNew");
				isNew = value;
				this.DidChangeValue ("IsNew");
			}
		}

		/// <summary>
		/// Null when the connection data source is not a SQLite model; most members below
		/// dereference it without checking.
		/// </summary>
		private SQLiteConnectionDataSourceModel SQLiteConnectionDataSource => ConnectionDataSource as SQLiteConnectionDataSourceModel;

		private bool isNew;

		[Action ("butBrowseClick:")]
		private void butBrowseClick (NSObject sender)
		{
			// The delegate captures the confirmed path; the sheet callback reads that path, not
			// the panel's URL.
			var saveDelegate = new SaveFileDelegate ();
			var chooseFile = new NSSavePanel();
			chooseFile.AllowedFileTypes = new [] { "rdd" };
			chooseFile.AllowsOtherFileTypes = true;
			chooseFile.CanCreateDirectories = true;
			chooseFile.NameFieldLabel = UIResources.lblFileName;
			chooseFile.Prompt = UIResources.butSelect;
			chooseFile.Delegate = saveDelegate;

			chooseFile.BeginSheet (View.Window, result => {
				// A result of 1 is the OK response; on Cancel the database path is left untouched.
				if (result == 1)
				{
					SQLiteConnectionDataSource.Database = saveDelegate.Path;
				}
			});
		}

		[Action ("butManagePasswordClick:")]
		private void butManagePasswordClick (NSObject sender)
		{
			if (SQLiteConnectionDataSource == null)
			{
				return;
			}

			// Works on a clone so that a cancelled or failed password check leaves the live data
			// source unchanged.
			var dataSource = SQLiteConnectionDataSource.SQLiteConnectionDataSource.Clone () as SQLiteConnectionDataSource;

			if (dataSource == null)
			{
				return;
			}

			if (dataSource.AlwaysAskForPassword)
			{
				var password = Kernel.UIService.ShowSQLiteLogin ();
				if (!password.Cancel)
				{

					// An empty result from TestConnection means the password opened the database;
					// any text is treated as an error.
					if (string.IsNullOrEmpty (SQLiteHelper.TestConnection (dataSource.Database, password.Password, true)))
					{
						dataSource.ConnectionPassword = password.Password.ToSecureString ();
					}
					else
					{
						var res = Kernel.UIService.ShowErrorMessage (Daldevel.RemoteDesktopManager.Properties.MsgResources.InvalidPasswordEntered);
						return;
					}
				}
				else
				{
					return;
				}
			}

			// Only after ManagePassword returns are the four password fields copied back onto the
			// live model.
			Daldevel.RemoteDesktopManager.Business.DataSources.SQLiteConnectionDataSource.ManagePassword (dataSource);

			SQLiteConnectionDataSource.SQLiteConnectionDataSource.ConnectionPassword = dataSource.ConnectionPassword;
			SQLiteConnectionDataSource.Password = dataSource.Password;
			SQLiteConnectionDataSource.RequiresPassword = dataSource.RequiresPassword;
			SQLiteConnectionDataSource.AlwaysAskForPassword = dataSource.AlwaysAskForPassword;

			CheckOnIsNew ();

			// When the file has no password, AlwaysAskForPassword is forced off so the user is not
			// prompted for a password that does not exist.
			if(SQLiteHelper.IsPasswordProtected(dataSource.Database))
			{
				return;
			}

			SQLiteConnectionDataSource.AlwaysAskForPassword = false;
		}

		/// <summary>
		/// Observer callback for "selection.Database": for a file that does not exist yet, no
		/// password is required; otherwise the requirement follows the file's actual protection.
		/// </summary>
		private void TestPasswordDSList (string keyPath, NSObject dsArray, NSDictionary change)
		{
			CheckOnIsNew ();
			SQLiteConnectionDataSource.RequiresPassword = IsNew ? false: SQLiteHelper.IsPasswordProtected (SQLiteConnectionDataSource.Database);
		}

		private void CheckOnIsNew ()
		{
			try
			{
				// File.Exists returns false for a null or empty path, so a cleared database field
				// counts as new; a null model throws here, which is logged and leaves IsNew
				// unchanged.
				IsNew = !System.IO.File.Exists(SQLiteConnectionDataSource.Database);
			}
			catch(Exception e)
			{
				LogManager.LogError(e);
			}
		}

		public override bool OnBeforeOKClick ()
		{
			if (!base.OnBeforeOKClick ())
			{
				return false;
			}

			if (string.IsNullOrEmpty (SQLiteConnectionDataSource.Name))
			{
				Kernel.UIService.ShowValidationMessage (Daldevel.RemoteDesktopManager.Properties.MsgResources.TheDataSourceNameIsRequired);
				return false;
			}
			
			if (string.IsNullOrEmpty (SQLiteConnectionDataSource.Database))
			{
				Kernel.UIService.ShowValidationMessage (Daldevel.RemoteDesktopManager.Properties.MsgResources.TheDataSourceIsRequired);
				return false;
			}
			
			// A stored password is demanded only when one is required and not asked at each
			// connection.
			if (SQLiteConnectionDataSource.RequiresPassword && !SQLiteConnectionDataSource.AlwaysAskForPassword && string.IsNullOrEmpty (SQLiteConnectionDataSource.Password))
			{
				Kernel.UIService.ShowValidationMessage (Daldevel.RemoteDesktopManager.Properties.MsgResources.ThePasswordIsRequired);
				return false;
			}
			
			// When the password is asked at each connection, it is never stored.
			if (SQLiteConnectionDataSource.AlwaysAskForPassword)
			{
				SQLiteConnectionDataSource.Password = string.Empty;
			}

			// For a file still to be created, entering a password marks it as required. For
			// example, with a new file and Password "x", RequiresPassword becomes true. With
			// AlwaysAskForPassword set, the password was just cleared, so this step does not
			// apply.
			if (IsNew)
			{
				if (!string.IsNullOrEmpty (SQLiteConnectionDataSource.Password))
				{
					SQLiteConnectionDataSource.RequiresPassword = true;
				}
			}

			return base.OnBeforeOKClick ();
		}



		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			pvPassword.ShowOptionButton = false;
			pvPassword.ShowToggleButton = false;

			// The negated IsNew means the password view shows only for an existing file; the
			// two-factor view below follows the same rule.
			pvPassword.Bind ("visible".ToNSString (), this, "self.IsNew", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// The password field is hidden while the password is asked at each connection.
			pvPassword.Bind ("passwordvisible".ToNSString (), DataSourceController, "selection.AlwaysAskForPassword", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// Continuous updates push each keystroke into Password rather than waiting for editing
			// to end.
			pvPassword.TextField.Bind ("value".ToNSString (), DataSourceController, "selection.Password", NSDictionary.FromObjectAndKey (NSNumber.FromBoolean (true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			twoFactorDataSourceView.Bind ("twoFactorFrame".ToNSString(), this, "this.twoFactorFrame", ObjectHelper.NSDictionaryEmpty);
			twoFactorDataSourceView.Bind ("visible".ToNSString (), this, "self.IsNew", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			twoFactorDataSourceView.Bind ("datasource".ToNSString (), this, "this.TwoFactorDataSource", ObjectHelper.NSDictionaryEmpty);

			// Re-evaluates RequiresPassword whenever the database path changes, whether it was
			// typed or chosen through Browse.
			ObservingHandler.StartObserving (DataSourceController, "selection.Database", NSKeyValueObservingOptions.New, TestPasswordDSList);

			// Sets the initial IsNew, so the bindings above show the right views for an already
			// stored path.
			CheckOnIsNew ();
		}

		/// <summary>
		/// The nib's object controller over ConnectionDataSource; the password view binds to its
		/// selection.
		/// </summary>
		[Outlet]
		private NSObjectController DataSourceController
		{
			get;
			set;
		}

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword
		{
			get;
			set;
		}

		[Outlet]
		private TwoFactorDataSourceView twoFactorDataSourceView
		{
			get;
			set;
		}

		public new SQLiteConnectionTabView View
		{
			// Throws an invalid cast if the nib's view is not a SQLiteConnectionTabView.
			get { return (SQLiteConnectionTabView) base.View; }
		}

		private void CleanUp ()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (twoFactorDataSourceView != null)
			{
				twoFactorDataSourceView.Dispose ();
				twoFactorDataSourceView = null;
			}
		}

		private class SaveFileDelegate : NSOpenSavePanelDelegate
		{
			public string Path
			{
				get;
				private set;
			}

			/// <summary>
			/// When the user confirms, records the panel's full path in Path and returns a fresh
			/// GUID string as the file name the panel proceeds with. Unconfirmed edits pass through
			/// unchanged.
			/// </summary>
			public override string UserEnteredFilename (NSSavePanel panel, string filename, bool confirmed)
			{
				if (!confirmed)
				{
					return filename;
				}

				Path = panel.Url.Path;
				return Guid.NewGuid ().ToString ();
			}
		}
	}
}
