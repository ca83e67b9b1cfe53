/*
 * A Wayk preferences pane that builds its controls in code rather than in the nib. AwakeFromNib
 * creates a five-row grid, pins it to all four edges of the root view, and then sets LogToFile
 * from the stored log path. The text fields and the popup bind straight to the inherited Model.
 * The log-to-file checkbox binds to this controller's own logToFile key instead, and the path,
 * folder button, filter and level controls bind their hidden state to the negation of that key, so
 * they show only while it is checked. The folder button opens a save panel and writes the chosen
 * path into Model.
 */
using System;
using System.Drawing;
using System.IO;
using AppKit;
using Foundation;
using Client;
using Model = Client.Scaffolds.WaykSessionTypePreferencesModel;


namespace Daldevel.RemoteDesktopManager
{
	[Register("WaykSessionTypePreferencesViewController")]
	public class WaykSessionTypePreferencesViewController : BasePreferencesViewController
	{
		#region Fields
		/// <summary>
		/// Pure view state behind the checkbox. The setter shown here never writes it to Model, so
		/// unchecking hides the controls but leaves WaykNowLogPath as it is.
		/// </summary>
		private bool _logToFile;
		#endregion

		#region Constructors
		[Export("initWithCoder:")]
		public WaykSessionTypePreferencesViewController(NSCoder coder) : base(coder)
		{

		}


		/// <summary>
		/// Loads the nib named by the shared constant.
		/// </summary>
		public WaykSessionTypePreferencesViewController() : base (AppkitConstants.WaykSessionTypePreferencesViewController)
		{

		}
		#endregion

		#region Properties

		/// <summary>
		/// Uses the system network image as the pane's icon.
		/// </summary>
		public override AppKit.NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);
			}
		}

		public new WaykSessionTypePreferencesView View
        {
            get{ return (WaykSessionTypePreferencesView)base.View; }
        }

		/// <summary>
		/// Exported so the checkbox and the hidden bindings can observe it by name. The Will/Did
		/// calls tell those bindings to update.
		/// </summary>
		[Export("logToFile")]
		private bool LogToFile
		{
			get
			{
				return _logToFile;
			}
			set
			{
				WillChangeValue("logToFile");
				_logToFile = value;
				DidChangeValue("logToFile");
			}
		}
		#endregion

		#region Events

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The grid is built here, after the nib has woken, and its native view is taken from
			// the returned grid.
			NSView view = GetView().GetView();
			this.View.AddSubview(view);
			// Multiplier 1 and constant 0 make each edge of the grid match the root view's edge
			// exactly.
			View.AddConstraints(new[] {
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
			});
			// A null, empty or whitespace-only path starts with the checkbox off, which hides the
			// path, filter and level controls.
			LogToFile = !string.IsNullOrWhiteSpace(Model.WaykNowLogPath);
        }

		protected override void Initialize()
		{
			Title = Properties.UIResources.gbWaykNow;
			base.Initialize();
		}

		/// <summary>
		/// Handles the folder button. It offers a save panel for .log or .txt files and stores the
		/// chosen path in the model.
		/// </summary>
		private void OnSelectPath(object sender, EventArgs e)
		{
			var savePath = string.Empty;
			
			// This seeds the default file name. A null path gives "WaykNow.log", and
			// "/var/x/wayk.log" gives "wayk.log".
			var file = Model.WaykNowLogPath != null ? Path.GetFileName(Model.WaykNowLogPath) : "WaykNow.log";
            
            var extensions = new[] { "log", "txt" };
            // savePath is read right after this call returns, so a path is applied only when the
            // callback has already run by then and received a non-empty directory.
            DialogHelper.ShowSavePanel(extensions, file, false, true, dir =>
            {
                if (!string.IsNullOrEmpty(dir))
                {
                    savePath = dir;
                }
            });

			if (!String.IsNullOrEmpty(savePath))
			{
				Model.WaykNowLogPath = savePath;
			}
		}

		#endregion

		#region Methods

		private UIGrid.UIGrid GetView()
		{
			var grid = new UIGrid.UIGrid(nameof(WaykSessionTypePreferencesView));
			var box = grid.CreateBox();

			// All five rows are created first at 32 points high and filled in afterwards. In order
			// they hold the friendly name, the checkbox, the path, the filter and the level.
			var dRow = box.CreateRow(32);
			var cRow = box.CreateRow(32);
			var eRow = box.CreateRow(32);
			var hRow = box.CreateRow(32);
			var qpRow = box.CreateRow(32);

			// With continuous updates on, the bound text fields push each edit into Model as the
			// user types, not only when editing ends.
			var opts = NSDictionary.FromObjectAndKey(
				NSNumber.FromBoolean(true),
				AppkitConstants.NSContinuouslyUpdatesValueBindingOption
				);
			// The NSNegateBoolean transformer inverts logToFile, so the hidden state becomes true
			// whenever logging to file is off.
			var negate = NSDictionary.FromObjectAndKey(new NSString("NSNegateBoolean"), new NSString("NSValueTransformerName"));

			// 1st row
			var labelCell = new UIGrid.UILabelCell(Properties.UIResources.lblDefaultFriendlyName, 200f, true);

			dRow.AddCell(labelCell);

			var cell = new UIGrid.UITextFieldCell(300);

			cell.NativeTextField.Bind(new NSString("Value"), Model, nameof(Model.DefaultFriendlyName), opts);

			dRow.AddCell(cell);

			// 2nd row

			var spaceCell = new UIGrid.UISpaceCell(200);
			cRow.AddCell(spaceCell);

			var buttonCell = new UIGrid.UICheckBoxCell(Properties.UIResources.lblLogToFile, 200f);
			buttonCell.NativeButton.Bind(
				new NSString("Value"), this, "logToFile", ObjectHelper.NSDictionaryEmpty
			);
			cRow.AddCell(buttonCell);

			// 3rd row
			var labelCell2 = new UIGrid.UILabelCell(Properties.UIResources.lblLogPath, 200f, true);
			eRow.AddCell(labelCell2);

			var cell2 = new UIGrid.UITextFieldCell(300);
			cell2.RightPadding = 0f;
			// The path field carries two bindings: its value goes to Model and its hidden state to
			// the controller's negated logToFile.
			cell2.NativeTextField.Bind(new NSString("Value"), Model, nameof(Model.WaykNowLogPath), opts);
			cell2.NativeTextField.Bind(AppkitConstants.BindingHidden, this, "logToFile", negate);
			eRow.AddCell(cell2);

			var button2Cell = new UIGrid.UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true	);
			button2Cell.NativeButton.Bind(AppkitConstants.BindingHidden, this, "logToFile", negate);
			// The 1-point left padding together with the field's zero right padding keeps the
			// folder button close to the path field.
			button2Cell.LeftPadding = 1f;
			button2Cell.Activated += OnSelectPath;
			eRow.AddCell(button2Cell);

			// 4th row
			var labelCell3 = new UIGrid.UILabelCell(Properties.UIResources.lblLogFilter, 200f, true);
			hRow.AddCell(labelCell3);

			var cell3 = new UIGrid.UITextFieldCell(300);

			cell3.NativeTextField.Bind(new NSString("Value"), Model, nameof(Model.WaykNowLogFilter), opts);
			cell3.NativeTextField.Bind(AppkitConstants.BindingHidden, this, "logToFile", negate);

			hRow.AddCell(cell3);

			// 5th row
			var labelCell4 = new UIGrid.UILabelCell(Properties.UIResources.lblLogLevel, 200f, true);
			qpRow.AddCell(labelCell4);

			var logPopUp = new UIGrid.UIPopUpButtonCell(200);
			// Content supplies the level objects, selected object writes the choice back to Model,
			// and content values provides the titles the popup displays.
			logPopUp.NativeButton.Bind(AppkitConstants.BindingContent, Model, nameof(Model.WaykNowLogLevels));
			logPopUp.NativeButton.Bind(AppkitConstants.BindingSelectedObject, Model, nameof(Model.WaykNowLogLevelSelected));
			logPopUp.NativeButton.Bind(AppkitConstants.BindingContentValues, Model, nameof(Model.WaykNowLogLevelContentValues));
			logPopUp.NativeButton.Bind(AppkitConstants.BindingHidden, this, "logToFile", negate);
			qpRow.AddCell(logPopUp);

			return grid;
		}
		#endregion
	}
}
