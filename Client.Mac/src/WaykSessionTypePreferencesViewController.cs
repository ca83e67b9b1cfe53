/*
 * Builds the Wayk Now preferences page in code with the UIGrid helpers and pins it to the
 * nib-loaded view. Its controls are bound through Cocoa bindings either to keys on Model or to
 * this controller's own logToFile key. logToFile is seeded in AwakeFromNib from whether a log path
 * is set, and it enables or disables the log path, browse button, filter and level controls.
 */
using System;
using AppKit;
using Foundation;
using System.IO;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("WaykSessionTypePreferencesViewController")]
	public class WaykSessionTypePreferencesViewController : BasePreferencesViewController
	{
		#region Constructors

		[Export("initWithCoder:")]
		public WaykSessionTypePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		public WaykSessionTypePreferencesViewController() : base("SettingsTypesEmpty")
		{
		}

		#endregion

		#region Override Methods

		public override NSImage Icon { get { return (NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork)); } }

		public new WaykSessionTypePreferencesView View
		{
			get
			{
				return (WaykSessionTypePreferencesView)base.View;
			}
		}

		private bool _logToFile;
		/// <summary>
		/// The exported key logToFile is the name the checkbox and the enabled bindings observe.
		/// </summary>
		[Export("logToFile")]
		private bool LogToFile
		{
			get { return _logToFile; }
			set
			{
				// The WillChangeValue and DidChangeValue calls are what make bound controls notice
				// a new value; assigning the field alone would leave the checkbox and enabled
				// states stale.
				WillChangeValue("logToFile");
				_logToFile = value;
				DidChangeValue("logToFile");
			}
		}

		#endregion Override Methods

		#region Custom Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			// The grid is built only after base.AwakeFromNib, so the nib-backed View exists to
			// receive it.
			NSView contentView = this.CreateContentView().GetView();

			View.AddSubview(contentView);

			// Multiplier 1 and constant 0 on all four edges make the content fill View exactly and
			// resize with it.
			NSLayoutConstraint[] constraints = new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
			};

			View.AddConstraints(constraints);

			// This runs after the bindings are made, so the controls pick up the initial state; a
			// path such as "   " counts as blank and starts with logging off.
			if(string.IsNullOrWhiteSpace(Model.WaykNowLogPath))
			{
				this.LogToFile = false;
			}
			else
			{
				this.LogToFile = true;
			}
		}

		protected override void Initialize()
		{
			// The title is assigned before base.Initialize runs.
			this.Title = UIResources.gbWaykNow;
			base.Initialize();
		}

		void OnBrowseLogPath(object sender, EventArgs e)
		{
			var path = "";

			// Only the file name of the current path is offered as the suggested name, and the
			// name is empty when no path is set.
			var file = Model.WaykNowLogPath != null ? Path.GetFileName(Model.WaykNowLogPath) : "";

			DialogHelper.ShowSavePanel(new[] { "log", "txt" }, file, false, true, (c) =>
			{
				if(c != null)
				{
					if(c.Length > 0)
					{
						path = c;
					}
				}
			});

			// Model changes only if the callback has set a non-empty path by the time
			// ShowSavePanel returns; a null or empty result keeps the old path.
			if(!string.IsNullOrEmpty(path))
			{
				Model.WaykNowLogPath = path;
			}
		}

		UIGrid.UIGrid CreateContentView()
		{
			var grid = new UIGrid.UIGrid("content");
			var box = grid.CreateBox(null);

			// Each of the five rows is 32 points high; rows 1 to 5 hold the name, log toggle,
			// path, filter and level.
			var row1 = box.CreateRow(32, null);
			var row2 = box.CreateRow(32, null);
			var row3 = box.CreateRow(32, null);
			var row4 = box.CreateRow(32, null);
			var row5 = box.CreateRow(32, null);

			// This option makes the bound text fields write each edit into Model as it is typed.
			var continously = NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption);

			var label = new UIGrid.UILabelCell(UIResources.lblDefaultFriendlyName, 200f, true);
			row1.AddCell(label);
			var text1 = new UIGrid.UITextFieldCell(300f);
			text1.NativeTextField.Bind(new NSString("value"), Model, "waykNowDefaultFriendlyName", continously);
			row1.AddCell(text1);

			// The 200-point spacer matches the label width, so the checkbox lines up with the text
			// fields.
			var cellSpace = new UIGrid.UISpaceCell(200);
			row2.AddCell(cellSpace);

			var check1 = new UIGrid.UICheckBoxCell(UIResources.lblLogToFile, 200);
			check1.NativeButton.Bind(new NSString("value"), this, "logToFile", ObjectHelper.NSDictionaryEmpty);
			row2.AddCell(check1);

			var label3 = new UIGrid.UILabelCell(UIResources.lblLogPath, 200f, true);
			row3.AddCell(label3);
			var text2 = new UIGrid.UITextFieldCell(300f);
			// Zero right padding lets the browse button sit right against the path field.
			text2.RightPadding = 0; //Make way for browse button
			text2.NativeTextField.Bind(new NSString("value"), Model, "waykNowLogPath", continously);
			text2.NativeTextField.Bind("enabled", this, "logToFile", null);
			row3.AddCell(text2);

			var buttonPopup = new UIGrid.UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
			buttonPopup.NativeButton.Bind("enabled", this, "logToFile", null);
            buttonPopup.LeftPadding = 1;
			buttonPopup.Activated += OnBrowseLogPath;
			row3.AddCell(buttonPopup);
            
            var label4 = new UIGrid.UILabelCell(UIResources.lblLogFilter, 200f, true);
			row4.AddCell(label4);
			var text3 = new UIGrid.UITextFieldCell(300f);
			text3.NativeTextField.Bind(new NSString("value"), Model, "waykNowLogFilter", continously);
			text3.NativeTextField.Bind("enabled", this, "logToFile", null);
			row4.AddCell(text3);

			var label2 = new UIGrid.UILabelCell(UIResources.lblLogLevel, 200f, true);
			row5.AddCell(label2);
			var pop2 = new UIGrid.UIPopUpButtonCell(200f);
			// The pop-up takes its items from WaykNowLogLevels and its selection from
			// WaykNowLogLevel.
			pop2.NativeButton.Bind("content", Model, "WaykNowLogLevels", null);
			pop2.NativeButton.Bind("enabled", Model, "WaykNowLogEditable", null);
			pop2.NativeButton.Bind("selectedValue", Model, "WaykNowLogLevel", null);
			// This binding and the one to WaykNowLogEditable are combined by AppKit; the pop-up
			// is enabled only when both are true.
			pop2.NativeButton.Bind("enabled2", this, "logToFile", null);
			row5.AddCell(pop2);

			return grid;
		}

		#endregion Custom Methods
	}
}
