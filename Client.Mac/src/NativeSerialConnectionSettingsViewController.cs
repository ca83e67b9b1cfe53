/*
 * Builds the settings panel for a native serial terminal connection in code, not in the nib: four
 * tabs are made from UIGrid boxes and rows. Their controls bind by key-value coding to properties
 * of ConnectionModel.Terminal, or to properties this controller exports. AwakeFromNib first fills
 * the nib's tab view, then observes the terminal's log path type and log mode. Those callbacks set
 * two exported flags, which drive the browse button's visibility and whether the overwrite-mode
 * popup is enabled. The serial line list is read from /dev/ once and cached for the controller's
 * lifetime.
 */
using System;
using System.IO;
using System.Linq;

using Foundation;
using AppKit;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so a nib can
    /// instantiate it, and the editor attribute pairs it with NativeSerialConnectionTypeDescriptor.
    /// </summary>
    [Register("NativeSerialConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor))]
    public class NativeSerialConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// MARGIN_WIDTH sizes the label column, and also the spacer cells before checkboxes, so
        /// every control starts at the same horizontal offset.
        /// </summary>
        private const int MARGIN_WIDTH = 200;
        private const int NUMERIC_TEXT_FIELD_WIDTH = 150;
        private const int FIELD_TEXT_WIDTH = 300;

        /// <summary>
        /// Null until availableSerialLines is first read, after which the same array is returned.
        /// </summary>
        private string[] _availableSerialLines;
        /// <summary>
        /// Backing fields for exported flags; their setters raise KVO notifications so bound
        /// controls refresh.
        /// </summary>
        private bool _enableLogOverwrite = false;
        private bool _showBrowseButton = false;

        /// <summary>
        /// Used when the runtime wraps an existing native instance.
        /// </summary>
        public NativeSerialConnectionSettingsViewController(IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Used when the controller is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public NativeSerialConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "NativeSerialConnectionSettingsView" nib from the main bundle for the given
        /// descriptor.
        /// </summary>
        public NativeSerialConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "NativeSerialConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Connected from the nib; setupTabs adds every tab to it, so it must be connected before
        /// AwakeFromNib runs.
        /// </summary>
        [Outlet]
        private NSTabView tabViewSerial { get; set; }

        /// <summary>
        /// Exported so the serial line combo box in the General tab can bind its "objects" to it.
        /// </summary>
        [Export("availableSerialLines")]
        private string[] availableSerialLines
        {
            get
            {
                // Enumerates /dev/ on first access only and keeps paths containing "/dev/tty.", so
                // a file named /dev/tty.X is listed but /dev/cu.X is not; devices that appear
                // later are not picked up by this controller instance.
                _availableSerialLines = _availableSerialLines ?? Directory.EnumerateFiles("/dev/").Where(f => f.Contains("/dev/tty.")).ToArray();

				return _availableSerialLines;
			}
        }

        /// <summary>
        /// Bound as "enabled2" of the log overwrite popup; SetOverwriteModeEnabled is the only
        /// writer in this class.
        /// </summary>
        [Export("enableLogOverwriteMode")]
        private bool enableLogOverwriteMode
        {
            get
            {
                return _enableLogOverwrite;
            }

            set
            {
                this.WillChangeValue("enableLogOverwriteMode");
                _enableLogOverwrite = value;
                this.DidChangeValue("enableLogOverwriteMode");
            }
        }

        /// <summary>
        /// Getter returns the model's line only if it appears in the cached list, otherwise null,
        /// so a stored line that is no longer present shows as empty rather than as a stale value.
        /// </summary>
        [Export("selectedSerialLine")]
        private string selectedSerialLine
        {
            get
            {
                return availableSerialLines.FirstOrDefault(s => s == ConnectionModel.Terminal.SerialLine);
            }

            set
            {
                this.WillChangeValue("selectedSerialLine");

                // Clearing the combo box (null) falls back to the first listed device, e.g. with
                // ["/dev/tty.A", "/dev/tty.B"] the model becomes "/dev/tty.A"; with an empty list
                // the model keeps its previous value.
                if (value == null)
                {
                    if (availableSerialLines.Length > 0)
                        ConnectionModel.Terminal.SerialLine = availableSerialLines[0];
                }
                else
                {
                    ConnectionModel.Terminal.SerialLine = value;
                }

                this.DidChangeValue("selectedSerialLine");
            }
        }

        /// <summary>
        /// Written by SetShowBrowseButton and bound to the browse button's "visible" through a
        /// negating transformer, so a value of true reaches the cell as false.
        /// </summary>
        [Export("showBrowseButton")]
        private bool showBrowseButton
        {
            get
            {
                return _showBrowseButton;
            }

            set
            {
                this.WillChangeValue("showBrowseButton");
				_showBrowseButton = value;
                this.DidChangeValue("showBrowseButton");
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast; it throws InvalidCastException if the nib's view
        /// is another type.
        /// </summary>
        public NativeSerialConnectionSettingsView View
        {
            get { return (NativeSerialConnectionSettingsView)base.View; }
        }

        /// <summary>
        /// Tabs are built before observing starts, and the Initial option requests a notification
        /// at registration, so both flags match the current model before the user edits anything.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            setupTabs();

            ObservingHandler.StartObserving(ConnectionModel.Terminal, "logPathType", NSKeyValueObservingOptions.Initial, SetShowBrowseButton);
            ObservingHandler.StartObserving(ConnectionModel.Terminal, "logMode", NSKeyValueObservingOptions.Initial, SetOverwriteModeEnabled);
        }

        /// <summary>
        /// Builds the Advanced tab, with a titled General box and a titled Advanced box on one
        /// grid.
        /// </summary>
        private void addTabAdvanced()
        {
            NSTabViewItem tabAdvanced = new NSTabViewItem()
            {
                Label = UIResources.lblAdvanced
            };

            UIGrid.UIGrid gridAdvanced = new UIGrid.UIGrid("NativeSerialConnectionSettings");

            UIBox gbGeneral = gridAdvanced.CreateBox(UIResources.gbGeneral);
            UIBox gbAdvanced = gridAdvanced.CreateBox(UIResources.gbAdvanced);

            // Each popup row binds "objects" to an option list, "contentValues" to that list's
            // displayName and "selectedValue" to the model property, so the menu shows display
            // names while the model stores the chosen object.
            gbGeneral.CreateRow(32)
                .AddCells(
                    new UILabelCell(UIResources.lblEncoding, MARGIN_WIDTH, true),
                    new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
                    .Bind("objects", ConnectionModel.Terminal, "encodingList")
                    .Bind("contentValues", ConnectionModel.Terminal, "encodingList.displayName")
                    .Bind("selectedValue", ConnectionModel.Terminal, "encoding")
                );

            gbGeneral.CreateRow(32)
                .AddCells(
                    new UILabelCell(UIResources.lblAutoWrap, MARGIN_WIDTH, true),
                    new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
                    .Bind("objects", ConnectionModel.Terminal, "autoWrapModeList")
                    .Bind("contentValues", ConnectionModel.Terminal, "autoWrapModeList.displayName")
                    .Bind("selectedValue", ConnectionModel.Terminal, "autoWrapMode")
                );

            gbGeneral.CreateRow(32)
                .AddCells(
                    new UILabelCell(UIResources.lblLocalEcho, MARGIN_WIDTH, true),
                    new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
                    .Bind("objects", ConnectionModel.Terminal, "localEchoList")
                    .Bind("contentValues", ConnectionModel.Terminal, "localEchoList.displayName")
                    .Bind("selectedValue", ConnectionModel.Terminal, "localEcho")
                );

            gbGeneral.CreateRow(32)
                .AddCells(
                    new UILabelCell(UIResources.lblApplicationKeypadMode, MARGIN_WIDTH, true),
                    new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
                    .Bind("objects", ConnectionModel.Terminal, "applicationKeypadModeList")
                    .Bind("contentValues", ConnectionModel.Terminal, "applicationKeypadModeList.displayName")
                    .Bind("selectedValue", ConnectionModel.Terminal, "applicationKeypadMode")
                );

			// A spacer of MARGIN_WIDTH comes before each checkbox so it lines up under the popups
			// above; the checkbox binds "value" directly to a boolean model property.
			var cbForceNonDestructiveBackspace = new UICheckBoxCell(UIResources.lblForceNonDestructiveBackspace, 400).Bind("value", ConnectionModel.Terminal, "isForceNonDestructiveBackspace");
			gbGeneral.CreateCheckboxRow().AddCells(new UISpaceCell(MARGIN_WIDTH), cbForceNonDestructiveBackspace);

			var cbImplicitLinefeedInCarriageReturn = new UICheckBoxCell(UIResources.lblImplicitLinefeedInCarriageReturn, 400).Bind("value", ConnectionModel.Terminal, "isImplicitLinefeedInCarriageReturn");
			gbGeneral.CreateCheckboxRow().AddCells(new UISpaceCell(MARGIN_WIDTH), cbImplicitLinefeedInCarriageReturn);

			var cbImplicitCarriageReturnInLinefeed = new UICheckBoxCell(UIResources.lblImplicitCarriageReturnInLinefeed, 400).Bind("value", ConnectionModel.Terminal, "isImplicitCarriageReturnInLinefeed");
			gbGeneral.CreateCheckboxRow().AddCells(new UISpaceCell(MARGIN_WIDTH), cbImplicitCarriageReturnInLinefeed);

			gbAdvanced.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblFontMode, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "fontModeList")
					.Bind("contentValues", ConnectionModel.Terminal, "fontModeList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "fontMode")
				);

			gbAdvanced.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblBellBehavior, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "bellBehaviorList")
					.Bind("contentValues", ConnectionModel.Terminal, "bellBehaviorList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "bellBehavior")
                );

			// Embedding the grid into the tab item's view must happen before the tab is added to
			// the tab view.
			var view = gridAdvanced.EmbedUnder(tabAdvanced.View);

			tabViewSerial.Add(tabAdvanced);
        }

        /// <summary>
        /// Builds the General tab: serial line, line speed and framing, parity and flow control, in
        /// one untitled box.
        /// </summary>
        private void addTabGeneral()
        {
            NSTabViewItem tabGeneral = new NSTabViewItem()
            {
                Label = UIResources.gbGeneral
            };

            UIGrid.UIGrid gridGeneral = new UIGrid.UIGrid("NativeSerialConnectionSettings");

            UIBox boxGeneral = gridGeneral.CreateBox(null);

			// Unlike the other rows, this combo box binds to the controller's exported properties,
			// so selections pass through selectedSerialLine's setter and its null fallback.
			boxGeneral.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblSerialLine, MARGIN_WIDTH, true),
					new UIComboBoxCell(FIELD_TEXT_WIDTH)
					.Bind("objects", this, "availableSerialLines")
					.Bind("value", this, "selectedSerialLine")
				);

			// The number field and the stepper both bind to speedBaud with continuous updates, so
			// typing moves the stepper and stepping rewrites the field; both are limited to
			// 1..99999999.
			boxGeneral.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblSpeedBaud, MARGIN_WIDTH, true),
					new UINumFieldCell(NUMERIC_TEXT_FIELD_WIDTH, 1, 99999999) { RightPadding = 1 }
					.Bind("value", ConnectionModel.Terminal, "speedBaud", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() }),
					new UIStepperCell(1.0, 99999999)
					.Bind("value", ConnectionModel.Terminal, "speedBaud", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() })
				);

			// Data bits share the same field-plus-stepper pattern, with the range 0..10000.
			boxGeneral.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblDataBits, MARGIN_WIDTH, true),
					new UINumFieldCell(NUMERIC_TEXT_FIELD_WIDTH, 0, 10000) { RightPadding = 1 }
					.Bind("value", ConnectionModel.Terminal, "dataBits", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() }),
					new UIStepperCell(0.0, 10000)
					.Bind("value", ConnectionModel.Terminal, "dataBits", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() })
				);

			// Stop bits are limited to 1..1000 in both the field and the stepper.
			boxGeneral.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblStopBits, MARGIN_WIDTH, true),
					new UINumFieldCell(NUMERIC_TEXT_FIELD_WIDTH, 1, 1000) { RightPadding = 1 }
					.Bind("value", ConnectionModel.Terminal, "stopBits", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() }),
					new UIStepperCell(1.0, 1000)
					.Bind("value", ConnectionModel.Terminal, "stopBits", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() })
				);

			// An empty row separates the numeric settings from the parity and flow control popups.
			boxGeneral.CreateRow(32).AddCell(new UISpaceCell());

			boxGeneral.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblParity, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "parityList")
					.Bind("contentValues", ConnectionModel.Terminal, "parityList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "parity")
				);

			boxGeneral.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblFlowControl, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "flowControlList")
					.Bind("contentValues", ConnectionModel.Terminal, "flowControlList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "flowControl")
				);

			var view = gridGeneral.EmbedUnder(tabGeneral.View);

			tabViewSerial.Add(tabGeneral);
		}

		/// <summary>
		/// Builds the Keyboard tab: four popups for how cursor, backspace, home/end and function
		/// keys are sent.
		/// </summary>
		private void addTabKeyboard()
        {
            NSTabViewItem tabKeyboard = new NSTabViewItem()
            {
                Label = UIResources.lblKeyboard
            };

            UIGrid.UIGrid gridKeyboard = new UIGrid.UIGrid("NativeSerialConnectionSettings");
			UIBox gbKeyboard = gridKeyboard.CreateBox(null);

			gbKeyboard.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblCursorKeyMode, MARGIN_WIDTH, true),
                    new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "cursorKeyModeList")
					.Bind("contentValues", ConnectionModel.Terminal, "cursorKeyModeList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "cursorKeyMode")
				);

			gbKeyboard.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblBackspaceKeyMode, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "backspaceKeyModeList")
					.Bind("contentValues", ConnectionModel.Terminal, "backspaceKeyModeList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "backspaceKeyMode")
				);

			gbKeyboard.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblHomeEndKeyMode, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "homeEndKeyModeList")
					.Bind("contentValues", ConnectionModel.Terminal, "homeEndKeyModeList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "homeEndKeyMode")
				);

			gbKeyboard.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblFunctionKeysMode, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "functionKeysModeList")
					.Bind("contentValues", ConnectionModel.Terminal, "functionKeysModeList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "functionKeysMode")
				);

			var view = gridKeyboard.EmbedUnder(tabKeyboard.View);

			tabViewSerial.Add(tabKeyboard);
		}

		/// <summary>
		/// Builds the Logs tab; every control except the enable checkbox binds "enabled" to
		/// isLogEnabled, so turning logging off greys out the whole tab.
		/// </summary>
		private void addTabLogs()
		{
			NSTabViewItem tabLogs = new NSTabViewItem()
			{
				Label = UIResources.lblLogs
			};

			UIGrid.UIGrid gridLogs = new UIGrid.UIGrid("NativeSerialConnectionSettings");

			UIBox gbLogs = gridLogs.CreateBox(null);

            // These options are applied only to the browse button's "visible" binding, inverting
            // showBrowseButton.
            var binding = new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            // The enable-logging checkbox shares its row with the log path type popup; changing
            // that popup fires the logPathType observer set up in AwakeFromNib.
            gbLogs.CreateRow(32)
                .AddCells(
                    new UICheckBoxCell(UIResources.lblEnableLogging, MARGIN_WIDTH).Bind("value", ConnectionModel.Terminal, "isLogEnabled"),
                    new UIPopUpButtonCell(NUMERIC_TEXT_FIELD_WIDTH)
                    .Bind("objects", ConnectionModel.Terminal, "logPathTypeList")
                    .Bind("contentValues", ConnectionModel.Terminal, "logPathTypeList.displayName")
                    .Bind("selectedValue", ConnectionModel.Terminal, "logPathType")
                    .Bind("enabled", ConnectionModel.Terminal, "isLogEnabled")
                );

            // The handler only writes LogFilename after ShowOpenPanel returns, so the model
            // changes only if the callback has already stored a URL by then; only the first URL is
            // used, and null or empty results leave the filename unchanged.
            var btnBrowse = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true) { LeftPadding = 1 };
            btnBrowse.Activated += (sender, e) =>
            {
				string result = string.Empty;

				DialogHelper.ShowOpenPanel(new[] { UIResources.lblSelectFolder, UIResources.Ok }, false, (urls) =>
				{
					if (urls != null)
					{
						if (urls.Length > 0)
						{
							result = urls[0];
						}
					}
				}, false, true);

				if (!string.IsNullOrEmpty(result))
					ConnectionModel.Terminal.LogFilename = result;
            };
            // The button's visibility follows showBrowseButton through the negating transformer,
            // and the button is enabled only while logging is on.
            btnBrowse
                .Bind("visible", this, "showBrowseButton", binding)
                .Bind("enabled", ConnectionModel.Terminal, "isLogEnabled");

			// The text field and the browse button both edit logFilename, so a path picked in the
			// panel appears in the field through the binding.
			gbLogs.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblLogFilename, MARGIN_WIDTH, true),
                    new UITextFieldCell(FIELD_TEXT_WIDTH) { RightPadding = 0 }
                    .Bind("value", ConnectionModel.Terminal, "logFilename")
                    .Bind("enabled", ConnectionModel.Terminal, "isLogEnabled"),
                    btnBrowse
                );

            // Changing the log mode fires the logMode observer, which recomputes
            // enableLogOverwriteMode for the popup below.
            gbLogs.CreateRow(32)
                .AddCells(
                    new UILabelCell(UIResources.lblLogMode, MARGIN_WIDTH, true),
                    new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
                    .Bind("objects", ConnectionModel.Terminal, "logModeList")
                    .Bind("contentValues", ConnectionModel.Terminal, "logModeList.displayName")
                    .Bind("selectedValue", ConnectionModel.Terminal, "logMode")
                    .Bind("enabled", ConnectionModel.Terminal, "isLogEnabled")
                );

			// Cocoa ANDs the "enabled" and "enabled2" bindings, so this popup is usable only when
			// logging is on and the log mode is AllPrintableOutput.
			gbLogs.CreateRow(32)
				.AddCells(
					new UILabelCell(UIResources.lblLogOverwriteMode, MARGIN_WIDTH, true),
					new UIPopUpButtonCell(FIELD_TEXT_WIDTH)
					.Bind("objects", ConnectionModel.Terminal, "logOverwriteModeList")
					.Bind("contentValues", ConnectionModel.Terminal, "logOverwriteModeList.displayName")
					.Bind("selectedValue", ConnectionModel.Terminal, "logOverwriteMode")
					.Bind("enabled", ConnectionModel.Terminal, "isLogEnabled")
					.Bind("enabled2", this, "enableLogOverwriteMode")
                );

			var view = gridLogs.EmbedUnder(tabLogs.View);

			tabViewSerial.Add(tabLogs);
		}

		/// <summary>
		/// True only for TerminalLogMode.AllPrintableOutput; any other mode disables the overwrite
		/// popup through its enabled2 binding.
		/// </summary>
		void SetOverwriteModeEnabled()
		{
			enableLogOverwriteMode = ConnectionModel.Connection.Terminal.LogMode == TerminalLogMode.AllPrintableOutput;
        }

        /// <summary>
        /// True only for TerminalLogPathType.ManualPath; every other path type sets the flag to
        /// false.
        /// </summary>
        void SetShowBrowseButton()
        {
            showBrowseButton = ConnectionModel.Connection.Terminal.LogPathType == TerminalLogPathType.ManualPath;
        }

        /// <summary>
        /// Call order sets tab order: General, Keyboard, Logs, Advanced. Each call creates new tab
        /// items, so calling setupTabs again would add duplicate tabs.
        /// </summary>
        private void setupTabs()
        {
            addTabGeneral();
            addTabKeyboard();
            addTabLogs();
            addTabAdvanced();
		}
    }
}
