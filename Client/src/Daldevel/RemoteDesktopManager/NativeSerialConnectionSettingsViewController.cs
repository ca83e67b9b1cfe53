/*
 * Builds the settings editor for a native serial terminal connection out of four tabs: General,
 * Keyboard, Logs and Advanced. Each tab is a UIGrid of labelled rows whose controls are bound
 * through Cocoa key-value bindings, mostly to keys on ConnectionModel.Terminal and a few to
 * exported properties of this controller. AwakeFromNib runs after the nib has connected the
 * tabViewSerial outlet, builds the tabs, and then starts observing two index keys on the terminal
 * model. Those observers set EnableLogOverwriteMode and ShowBrowseButton, whose change
 * notifications hide or show the log overwrite popup and the browse button.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The Register name exposes the class to the Objective-C runtime, so a nib can refer to it by
	/// that name; the other attribute ties it to NativeSerialConnectionTypeDescriptor.
	/// </summary>
	[EditorForTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor))]
	[Register("NativeSerialConnectionSettingsViewController")]
	public class NativeSerialConnectionSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Cache of device paths found under /dev/; it stays null until AvailableSerialLines is
		/// first read and is never refreshed afterwards.
		/// </summary>
		private string[] mAvailableSerialLines = null;
		/// <summary>
		/// Fixed column widths in points shared by every tab, so labels, numeric fields and popups
		/// line up from row to row and from tab to tab.
		/// </summary>
		private const int kSpaceWidth = 200;
		private const int kStepperWidth = 150;
		private const int kPopupWidth = 300;
		/// <summary>
		/// Backing field for the exported enableLogOverwriteMode key; it is written only through
		/// EnableLogOverwriteMode so bound controls receive change notifications.
		/// </summary>
		private bool mEnableLogOverwriteMode;
		/// <summary>
		/// Backing field for the exported showBrowseButton key; it is set from ObserveLogPathType.
		/// </summary>
		private bool mShowBrowseButton;
		private NSTabView mTabViewSerial;

		/// <summary>
		/// Used when the runtime wraps an existing native instance.
		/// </summary>
		public NativeSerialConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Used when the controller is decoded from a nib or storyboard archive.
		/// </summary>
		[Export ("initWithCoder:")]
		public NativeSerialConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib whose name matches the class from the main bundle and hands the descriptor
		/// to the base settings controller.
		/// </summary>
		public NativeSerialConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "NativeSerialConnectionSettingsViewController", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Gives the base view back as NativeSerialConnectionSettingsView; the cast throws if the
		/// nib's view is of a different class.
		/// </summary>
		public new NativeSerialConnectionSettingsView View
		{
			get
			{
				return (NativeSerialConnectionSettingsView)base.View;
			}
		}

		/// <summary>
		/// Connected by the nib when it loads, so it is null until then; every Configure method
		/// adds its tab here and relies on it being set.
		/// </summary>
		[Outlet]
		private NSTabView tabViewSerial
		{
			get
			{
				return mTabViewSerial;
			}
			set
			{
				mTabViewSerial = value;
			}
		}

		/// <summary>
		/// Exported so the serial-line combo box can bind its contentValues to
		/// "availableSerialLines"; the binding string and this export name have to match.
		/// </summary>
		[Export("availableSerialLines")]
		private string[] AvailableSerialLines
		{
			get
			{
				// The /dev/ scan runs only once per controller, so a device plugged in later does
				// not appear until a new controller is created.
				if (mAvailableSerialLines == null)
				{
					// Keeps every path under /dev/ that contains "cu.serial" anywhere in it; for
					// example "/dev/cu.serial1" is kept, while a path without that text is
					// dropped. The entries are full paths and not bare device names.
					mAvailableSerialLines = (from p in Directory.EnumerateFiles("/dev/")
						where p.Contains("cu.serial")
						select p).ToArray();
				}

				return mAvailableSerialLines;
			}
		}

		[Export("enableLogOverwriteMode")]
		private bool EnableLogOverwriteMode
		{
			get
			{
				return mEnableLogOverwriteMode;
			}
			set
			{
				// The Will/Did pair sends the key-value notification that the "hidden" binding of
				// the overwrite-mode popup depends on; assigning the field directly would leave
				// the popup unchanged.
				WillChangeValue("enableLogOverwriteMode");
				mEnableLogOverwriteMode = value;
				DidChangeValue("enableLogOverwriteMode");
			}
		}

		[Export("selectedSerialLine")]
		private string SelectedSerialLine
		{
			get
			{
				// Returns the model's SerialLine only if it is among the scanned devices,
				// otherwise null. A saved line that is no longer present therefore shows as an
				// empty combo box, while the model keeps its stored value.
				return AvailableSerialLines.FirstOrDefault(p => p == ConnectionModel.Terminal.SerialLine);
			}
			set
			{
				// The whole setter sits inside one Will/Did pair, so the bound combo box re-reads
				// the getter after the model has been updated.
				WillChangeValue("selectedSerialLine");

				if (value == null)
				{
					// With no devices found, a null value leaves the model's SerialLine as it was.
					if (AvailableSerialLines.Length > 0)
					{
						// Select first available serial line if the bound value is set to null
						ConnectionModel.Terminal.SerialLine = AvailableSerialLines[0];
					}
				}
				else
				{
					// Any non-null text is stored as is, even if it names no scanned device. In
					// that case the getter returns null afterwards.
					ConnectionModel.Terminal.SerialLine = value;
				}

				DidChangeValue("selectedSerialLine");
			}
		}

		[Export("showBrowseButton")]
		private bool ShowBrowseButton
		{
			get
			{
				return mShowBrowseButton;
			}
			set
			{
				WillChangeValue("showBrowseButton");
				mShowBrowseButton = value;
				DidChangeValue("showBrowseButton");
			}
		}

		/// <summary>
		/// Wraps one device path as an NSObject so its exported displayName can be read through
		/// key-value coding.
		/// </summary>
		private class SerialLine : NSObject
		{
			private string mLineName;

			public SerialLine(string lineName)
			{
				this.lineName = lineName;
			}

			public string lineName
			{
				get { return mLineName; }
				private set { mLineName = value; }
			}

			[Export("displayName")]
			private string displayName
			{
				get
				{
					// Removes the "/dev/cu.serial" part from the path, so "/dev/cu.serial1"
					// displays as "1". A path without that text is returned unchanged.
					return lineName.Replace("/dev/cu.serial", string.Empty);
				}
			}
		}

		/// <summary>
		/// Tabs are added to tabViewSerial in call order, so changing the order of these calls
		/// changes the order of the tabs.
		/// </summary>
		private void ConfigureView()
		{
			ConfigureGeneralTab();
			ConfigureKeyboardTab();
			ConfigureLogsTab();
			ConfigureAdvancedTab();
		}

		private void ConfigureGeneralTab()
		{
			var uiTabViewItem = new NSTabViewItem()
			{
				Label = UIResources.gbGeneral
			};

			var uiGrid = new UIGrid("Server");
			UIBox box = uiGrid.CreateBox();

			// A null options object means these bindings use the default binding behaviour.
			NSObjectExtensions.BindingOptions genericBindingOption = null;

			// Used for the numeric fields and steppers. ContinuouslyUpdatesValue writes each edit
			// to the model as the user types instead of waiting for the edit to end, and the value
			// passes through a NullToZeroTransformer.
			NSObjectExtensions.BindingOptions encodingBindingOption = new NSObjectExtensions.BindingOptions
			{
				ContinuouslyUpdatesValue = true,
				ValueTransformer = new NullToZeroTransformer()
			};

			var rowSerialLine = box.CreateRow();
			var spaceCellSerialLine = new UILabelCell(UIResources.lblSerialLine, kSpaceWidth, true);
			var popupCellSerialLine = new UIComboBoxCell(kPopupWidth);
			// Content comes from this controller's cached device list, while the selected value
			// goes through SelectedSerialLine, which writes into
			// ConnectionModel.Terminal.SerialLine.
			popupCellSerialLine.NativeComboBox.Bind("contentValues", this, "availableSerialLines", genericBindingOption);
			popupCellSerialLine.NativeComboBox.Bind("value", this, "selectedSerialLine", genericBindingOption);
			rowSerialLine.AddCells(spaceCellSerialLine, popupCellSerialLine);

			var rowBaudRate = box.CreateRow();
			var spaceCellBaudRate = new UILabelCell(UIResources.lblSpeedBaud, kSpaceWidth, true);
			// Each numeric field and its stepper get the same bounds, here 1 to 99999999, and both
			// are bound to the same model key. The two controls stay in step through the model
			// rather than through each other.
			var uiNumFieldCellBaudRate = new UINumFieldCell(kStepperWidth, 1, 99999999) { RightPadding = 1 };
			uiNumFieldCellBaudRate.NativeControl.Bind("value", ConnectionModel.Terminal, "BaudRate", encodingBindingOption);
			var uiStepperCellBaudRate = new UIStepperCell(1, 99999999);
			uiStepperCellBaudRate.NativeControl.Bind("value", ConnectionModel.Terminal, "BaudRate", encodingBindingOption);
			rowBaudRate.AddCells(spaceCellBaudRate, uiNumFieldCellBaudRate, uiStepperCellBaudRate);

			var rowDataBits = box.CreateRow();
			var spaceCelldataBits = new UILabelCell(UIResources.lblDataBits, kSpaceWidth, true);
			// Data bits use the bounds 0 to 10000 for both the field and the stepper.
			var uiNumFieldCellDataBits = new UINumFieldCell(kStepperWidth, 0, 10000) { RightPadding = 1 };
			uiNumFieldCellDataBits.NativeControl.Bind("value", ConnectionModel.Terminal, "DataBits", encodingBindingOption);
			var uiStepperCellDataBits = new UIStepperCell(0, 10000);
			uiStepperCellDataBits.NativeControl.Bind("value", ConnectionModel.Terminal, "DataBits", encodingBindingOption);
			rowDataBits.AddCells(spaceCelldataBits, uiNumFieldCellDataBits, uiStepperCellDataBits);

			var rowStopBits = box.CreateRow();
			var spaceCellStopBits = new UILabelCell(UIResources.lblStopBits, kSpaceWidth, true);
			// Stop bits use the bounds 1 to 1000 for both the field and the stepper.
			var uiNumFieldCellStopBits = new UINumFieldCell(kStepperWidth, 1, 1000) { RightPadding = 1 };
			uiNumFieldCellStopBits.NativeControl.Bind("value", ConnectionModel.Terminal, "StopBits", encodingBindingOption);
			var uiStepperCellStopBits = new UIStepperCell(1, 1000);
			uiStepperCellStopBits.NativeControl.Bind("value", ConnectionModel.Terminal, "StopBits", encodingBindingOption);
			rowStopBits.AddCells(spaceCellStopBits, uiNumFieldCellStopBits, uiStepperCellStopBits);

			// An empty row that only adds vertical space between the numeric settings and the
			// popups.
			var rowSingleSpace2 = box.CreateRow();
			var spaceCellSwitch2 = new UISpaceCell();
			rowSingleSpace2.AddCell(spaceCellSwitch2);

			var rowParity = box.CreateRow();
			var spaceCellParity = new UILabelCell(UIResources.lblParity, kSpaceWidth, true);
			var popupCellParity = new UIPopUpButtonCell(kPopupWidth);
			// Every popup in this class is bound three ways: its items to an Available... list,
			// its selected title to the value key, and its selected position to a separate
			// ...Index key on the same model.
			popupCellParity.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableParities", genericBindingOption);
			popupCellParity.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "Parity", genericBindingOption);
			popupCellParity.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "ParityIndex", genericBindingOption);
			rowParity.AddCells(spaceCellParity, popupCellParity);

			var rowFlowControl = box.CreateRow();
			var spaceCellFlowControl = new UILabelCell(UIResources.lblFlowControl, kSpaceWidth, true);
			var popupCellFlowControl = new UIPopUpButtonCell(kPopupWidth);
			popupCellFlowControl.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableFlowControls", genericBindingOption);
			popupCellFlowControl.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "FlowControl", genericBindingOption);
			popupCellFlowControl.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "FlowControlIndex", genericBindingOption);
			rowFlowControl.AddCells(spaceCellFlowControl, popupCellFlowControl);

			// Places the finished grid inside the tab item's view before the item is added to the
			// tab view.
			uiGrid.EmbedUnder(uiTabViewItem.View, null, null);
			tabViewSerial.Add(uiTabViewItem);
		}

		private void ConfigureKeyboardTab()
		{
			var uiTabViewItem = new NSTabViewItem()
			{
				Label = UIResources.lblKeyboard
			};

			var uiGrid = new UIGrid("Server");
			UIBox box = uiGrid.CreateBox();

			// The keyboard tab has only popup rows, so it needs no transformer options.
			NSObjectExtensions.BindingOptions genericBindingOption = null;

			var rowCursorMode = box.CreateRow();
			var spaceCellCursorMode = new UILabelCell(UIResources.lblCursorKeyMode, kSpaceWidth, true);
			var popupCellCursorMode = new UIPopUpButtonCell(kPopupWidth);
			// The cursor, backspace, home/end and function-key popups all follow the same
			// three-binding pattern against their own keys.
			popupCellCursorMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableCursorKeyModes", genericBindingOption);
			popupCellCursorMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "CursorKeyMode", genericBindingOption);
			popupCellCursorMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "CursorKeyModeIndex", genericBindingOption);
			rowCursorMode.AddCells(spaceCellCursorMode, popupCellCursorMode);

			var rowBackspaceMode = box.CreateRow();
			var spaceCellBackspaceMode = new UILabelCell(UIResources.lblBackspaceKeyMode, kSpaceWidth, true);
			var popupCellBackspaceMode = new UIPopUpButtonCell(kPopupWidth);
			popupCellBackspaceMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableBackspaceKeyModes", genericBindingOption);
			popupCellBackspaceMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "BackspaceKeyMode", genericBindingOption);
			popupCellBackspaceMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "BackspaceKeyModeIndex", genericBindingOption);
			rowBackspaceMode.AddCells(spaceCellBackspaceMode, popupCellBackspaceMode);

			var rowHomeEndKeyMode = box.CreateRow();
			var spaceCellHomeEndKeyMode = new UILabelCell(UIResources.lblHomeEndKeyMode, kSpaceWidth, true);
			var popupCellHomeEndKeyMode = new UIPopUpButtonCell(kPopupWidth);
			popupCellHomeEndKeyMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableHomeEndKeyModes", genericBindingOption);
			popupCellHomeEndKeyMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "HomeEndKeyMode", genericBindingOption);
			popupCellHomeEndKeyMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "HomeEndKeyModeIndex", genericBindingOption);
			rowHomeEndKeyMode.AddCells(spaceCellHomeEndKeyMode, popupCellHomeEndKeyMode);

			var rowFunctionKeysMode = box.CreateRow();
			var spaceCellFunctionKeysMode = new UILabelCell(UIResources.lblFunctionKeysMode, kSpaceWidth, true);
			var popupCellFunctionKeysMode = new UIPopUpButtonCell(kPopupWidth);
			popupCellFunctionKeysMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableFunctionKeysModes", genericBindingOption);
			popupCellFunctionKeysMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "FunctionKeysMode", genericBindingOption);
			popupCellFunctionKeysMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "FunctionKeysModeIndex", genericBindingOption);
			rowFunctionKeysMode.AddCells(spaceCellFunctionKeysMode, popupCellFunctionKeysMode);

			// The returned scroll view is not used further here.
			NSScrollView scrollView = uiGrid.EmbedUnder(uiTabViewItem.View, null, null);
			tabViewSerial.Add(uiTabViewItem);
		}

		private void ConfigureLogsTab()
		{
			var uiTabViewItem = new NSTabViewItem()
			{
				Label = UIResources.lblLogs
			};

			var uiGrid = new UIGrid("Server");
			UIBox box = uiGrid.CreateBox();

			NSObjectExtensions.BindingOptions genericBindingOption = null;

			// Uses AppKit's standard negate-boolean transformer, so a bound "hidden" flag is the
			// opposite of the property it reads.
			NSObjectExtensions.BindingOptions negateBoolBindingOption = new NSObjectExtensions.BindingOptions
			{
				ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
			};

			var rowLogging = box.CreateRow();
			// The checkbox is the only control in the logging rows that is not disabled by
			// EnableLogging; the popups, path field and browse button below all bind "enabled" to
			// it.
			var checkboxCellLogging = new UICheckBoxCell(UIResources.lblEnableLogging, kSpaceWidth);
			checkboxCellLogging.NativeButton.Bind("value", ConnectionModel.Terminal, "EnableLogging", genericBindingOption);
			// This popup shares the row with the checkbox and uses the narrower stepper width
			// instead of the popup width.
			var popupCellLoggingMode = new UIPopUpButtonCell(kStepperWidth);
			popupCellLoggingMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableLogPaths", genericBindingOption);
			popupCellLoggingMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "LogPath", genericBindingOption);
			// Its selected index is LogPathIndex, the key AwakeFromNib observes to decide whether
			// the browse button is shown.
			popupCellLoggingMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "LogPathIndex", genericBindingOption);
			popupCellLoggingMode.NativeButton.Bind("enabled", ConnectionModel.Terminal, "EnableLogging", genericBindingOption);
			rowLogging.AddCells(checkboxCellLogging, popupCellLoggingMode);

			var rowLogPath = box.CreateRow();
			var spaceCellLogPath = new UILabelCell(UIResources.lblLogFilename, kSpaceWidth, true);
			var textFieldPath = new UITextFieldCell(kPopupWidth) { RightPadding = 0 };
			textFieldPath.NativeTextField.Bind("value", ConnectionModel.Terminal, "LogFilename", genericBindingOption);
			textFieldPath.NativeTextField.Bind("enabled", ConnectionModel.Terminal, "EnableLogging", genericBindingOption);

			// An icon-only button using the system action template image, placed after the path
			// field with one point of left padding.
			var browsePushButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true)
			{
				LeftPadding = 1
			};
			browsePushButton.Activated += new EventHandler((sender, e) =>
			{
				// path stays empty unless the panel callback reports at least one file; then the
				// first selected file is taken.
				string path = string.Empty;
				DialogHelper.ShowOpenPanel(new[] { "log", "txt" }, false, (file) => { if (file != null && file.Length > 0) path = file[0]; }, false, true);
				
				// path is read right after ShowOpenPanel returns, so LogFilename changes only if
				// the callback has run by that point. Cancelling, or picking nothing, leaves the
				// existing filename as it was.
				if (!string.IsNullOrEmpty(path))
				{
					ConnectionModel.Terminal.LogFilename = path;
				}
			});

			// Through the negate transformer the button is visible only while ShowBrowseButton is
			// true, that is, when the log path type is TERM_FILE.
			browsePushButton.NativeButton.Bind("hidden", this, "showBrowseButton", negateBoolBindingOption);
			browsePushButton.NativeButton.Bind("enabled", ConnectionModel.Terminal, "EnableLogging", genericBindingOption);

			rowLogPath.AddCells(spaceCellLogPath, textFieldPath, browsePushButton);

			var rowLogMode = box.CreateRow();
			var spaceCellLogMode = new UILabelCell(UIResources.lblLogMode, kSpaceWidth, true);
			var popupCellLogMode = new UIPopUpButtonCell(kPopupWidth);
			// The log-mode popup's selected index is LogModeIndex, which AwakeFromNib observes to
			// switch the overwrite-mode row.
			popupCellLogMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableLogModes", genericBindingOption);
			popupCellLogMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "LogMode", genericBindingOption);
			popupCellLogMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "LogModeIndex", genericBindingOption);
			popupCellLogMode.NativeButton.Bind("enabled", ConnectionModel.Terminal, "EnableLogging", genericBindingOption);
			rowLogMode.AddCells(spaceCellLogMode, popupCellLogMode);

			var rowLogOverwriteMode = box.CreateRow();
			var spaceCellLogOverwriteMode = new UILabelCell(UIResources.lblLogOverwriteMode, kSpaceWidth, true);
			var popupCellLogOverwriteMode = new UIPopUpButtonCell(kPopupWidth);
			popupCellLogOverwriteMode.NativeControl.Bind("contentValues", ConnectionModel.Terminal, "AvailableLogOverwriteModes", genericBindingOption);
			popupCellLogOverwriteMode.NativeControl.Bind("selectedValue", ConnectionModel.Terminal, "LogOverwriteMode", genericBindingOption);
			popupCellLogOverwriteMode.NativeControl.Bind("selectedIndex", ConnectionModel.Terminal, "LogOverwriteModeIndex", genericBindingOption);
			// The popup can be both disabled by EnableLogging and hidden by the binding below; the
			// two bindings act independently of each other.
			popupCellLogOverwriteMode.NativeControl.Bind("enabled", ConnectionModel.Terminal, "EnableLogging", genericBindingOption);
			// "hidden" is bound to enableLogOverwriteMode through the negate transformer: the popup is
			// shown only when LogMode is TERM_OVERWRITE.
			popupCellLogOverwriteMode.NativeControl.Bind("hidden", this, "enableLogOverwriteMode", negateBoolBindingOption);
			// The label of this row is never hidden, only the popup next to it.
			rowLogOverwriteMode.AddCells(spaceCellLogOverwriteMode, popupCellLogOverwriteMode);

			uiGrid.EmbedUnder(uiTabViewItem.View, null, null);
			tabViewSerial.Add(uiTabViewItem);
		}

		private void ConfigureAdvancedTab()
		{
			var uiTabViewItem = new NSTabViewItem()
			{
				Label = UIResources.lblAdvanced
			};

			// Unlike the other tabs, this grid holds two titled boxes. The first five rows go in
			// the general box and the font and bell rows go in the advanced box.
			var uiGrid = new UIGrid("Server");

			NSObjectExtensions.BindingOptions genericBindingOption = null;

			UIBox box = uiGrid.CreateBox(UIResources.gbGeneral);
			UIBox advancedBox = uiGrid.CreateBox(UIResources.gbAdvanced);

			var rowEncoding = box.CreateRow();
			var spaceCellEncoding = new UILabelCell(UIResources.lblEncoding, kSpaceWidth, true);
			var popupCellEncoding = new UIPopUpButtonCell(kPopupWidth);
			popupCellEncoding.NativeControl.Bind("contentValues", ConnectionModel.Terminal, "AvailableEncodings", genericBindingOption);
			popupCellEncoding.NativeControl.Bind("selectedValue", ConnectionModel.Terminal, "Encoding", genericBindingOption);
			popupCellEncoding.NativeControl.Bind("selectedIndex", ConnectionModel.Terminal, "EncodingIndex", genericBindingOption);
			rowEncoding.AddCells(spaceCellEncoding, popupCellEncoding);

			var rowAutoWrap = box.CreateRow();
			var spaceCellAutoWrap = new UILabelCell(UIResources.lblAutoWrap, kSpaceWidth, true);
			var popupCellAutoWrap = new UIPopUpButtonCell(kPopupWidth);
			popupCellAutoWrap.NativeControl.Bind("contentValues", ConnectionModel.Terminal, "AvailableAutoWrapModes", genericBindingOption);
			popupCellAutoWrap.NativeControl.Bind("selectedValue", ConnectionModel.Terminal, "AutoWrapMode", genericBindingOption);
			popupCellAutoWrap.NativeControl.Bind("selectedIndex", ConnectionModel.Terminal, "AutoWrapModeIndex", genericBindingOption);
			rowAutoWrap.AddCells(spaceCellAutoWrap, popupCellAutoWrap);

			var rowLocalEcho = box.CreateRow();
			var spaceCellLocalEcho = new UILabelCell(UIResources.lblLocalEcho, kSpaceWidth, true);
			var popupCellLocalEcho = new UIPopUpButtonCell(kPopupWidth);
			popupCellLocalEcho.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableLocalEchoModes", genericBindingOption);
			popupCellLocalEcho.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "LocalEchoMode", genericBindingOption);
			popupCellLocalEcho.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "LocalEchoModeIndex", genericBindingOption);
			rowLocalEcho.AddCells(spaceCellLocalEcho, popupCellLocalEcho);

			var rowApplicationKeypadMode = box.CreateRow();
			var spaceCellApplicationKeypadMode = new UILabelCell(UIResources.lblApplicationKeypadMode, kSpaceWidth, true);
			var popupCellApplicationKeypadMode = new UIPopUpButtonCell(kPopupWidth);
			popupCellApplicationKeypadMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableApplicationKeypadModes", genericBindingOption);
			popupCellApplicationKeypadMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "ApplicationKeypadMode", genericBindingOption);
			popupCellApplicationKeypadMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "ApplicationKeypadModeIndex", genericBindingOption);
			rowApplicationKeypadMode.AddCells(spaceCellApplicationKeypadMode, popupCellApplicationKeypadMode);

			// Each checkbox row begins with a spacer as wide as the label column, so the
			// checkboxes line up with the popups above. The checkboxes use a fixed 400-point width
			// so their longer labels fit.
			var rowForceNonDestructiveBackspace = box.CreateCheckboxRow();
			var checkboxCellForceNonDestructiveBackspace = new UICheckBoxCell(UIResources.lblForceNonDestructiveBackspace, 400);
			checkboxCellForceNonDestructiveBackspace.NativeButton.Bind("value", ConnectionModel.Terminal, "ForceNonDestructiveBackspace", genericBindingOption);
			rowForceNonDestructiveBackspace.AddCells(new UISpaceCell(kSpaceWidth), checkboxCellForceNonDestructiveBackspace);

			var rowImplicitLinefeedInCarriageReturn = box.CreateCheckboxRow();
			var checkboxCellImplicitLinefeedInCarriageReturn = new UICheckBoxCell(UIResources.lblImplicitLinefeedInCarriageReturn, 400);
			checkboxCellImplicitLinefeedInCarriageReturn.NativeButton.Bind("value", ConnectionModel.Terminal, "ImplicitLinefeedInCarriageReturn", genericBindingOption);
			rowImplicitLinefeedInCarriageReturn.AddCells(new UISpaceCell(kSpaceWidth), checkboxCellImplicitLinefeedInCarriageReturn);

			var rowImplicitCarriageReturnInLinefeed = box.CreateCheckboxRow();
			var checkboxCellImplicitCarriageReturnInLinefeed = new UICheckBoxCell(UIResources.lblImplicitCarriageReturnInLinefeed, 400);
			checkboxCellImplicitCarriageReturnInLinefeed.NativeButton.Bind("value", ConnectionModel.Terminal, "ImplicitCarriageReturnInLinefeed", genericBindingOption);
			rowImplicitCarriageReturnInLinefeed.AddCells(new UISpaceCell(kSpaceWidth), checkboxCellImplicitCarriageReturnInLinefeed);

			// Rows created from advancedBox appear under the advanced heading no matter where in
			// this method they are built.
			var rowFontMode = advancedBox.CreateRow();
			var spaceCellFontMode = new UILabelCell(UIResources.lblFontMode, kSpaceWidth, true);
			var popupCellFontMode = new UIPopUpButtonCell(kPopupWidth);
			popupCellFontMode.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableFontModes", genericBindingOption);
			popupCellFontMode.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "FontMode", genericBindingOption);
			popupCellFontMode.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "FontModeIndex", genericBindingOption);
			rowFontMode.AddCells(spaceCellFontMode, popupCellFontMode);

			var rowBellBehavior = advancedBox.CreateRow();
			var spaceCellBellBehavior = new UILabelCell(UIResources.lblBellBehavior, kSpaceWidth, true);
			var popupCellBellBehavior = new UIPopUpButtonCell(kPopupWidth);
			popupCellBellBehavior.NativeButton.Bind("contentValues", ConnectionModel.Terminal, "AvailableBellModes", genericBindingOption);
			popupCellBellBehavior.NativeButton.Bind("selectedValue", ConnectionModel.Terminal, "BellMode", genericBindingOption);
			popupCellBellBehavior.NativeButton.Bind("selectedIndex", ConnectionModel.Terminal, "BellModeIndex", genericBindingOption);
			rowBellBehavior.AddCells(spaceCellBellBehavior, popupCellBellBehavior);

			NSScrollView scrollView = uiGrid.EmbedUnder(uiTabViewItem.View, null, null);
			tabViewSerial.Add(uiTabViewItem);
		}

		/// <summary>
		/// Reads LogMode through ConnectionModel.Connection.Terminal even though the observer is
		/// registered on ConnectionModel.Terminal. It assigns through the property so that the
		/// "hidden" binding is notified.
		/// </summary>
		private void ObserveLogMode()
		{
			EnableLogOverwriteMode = ConnectionModel.Connection.Terminal.LogMode == TerminalLogMode.TERM_OVERWRITE;
		}
	
		/// <summary>
		/// Shows the browse button only when the log path type is TERM_FILE; any other type hides
		/// it through the negated binding.
		/// </summary>
		private void ObserveLogPathType()
		{
			ShowBrowseButton = ConnectionModel.Connection.Terminal.LogPathType == TerminalLogPathType.TERM_FILE;
		}

		/// <summary>
		/// The order matters: base.AwakeFromNib first, then the outlet-dependent tab building, then
		/// the observers. Starting the observers last means their first calls find the bound
		/// controls already in place.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			ConfigureView();

			// NSKeyValueObservingOptions.Initial runs each handler once at registration, so the
			// browse button and overwrite popup start in the right state. After that the handlers
			// run on every change to the index keys, not the value keys.
			ObservingHandler.StartObserving(ConnectionModel.Terminal, "LogPathIndex", NSKeyValueObservingOptions.Initial, ObserveLogPathType);
			ObservingHandler.StartObserving(ConnectionModel.Terminal, "LogModeIndex", NSKeyValueObservingOptions.Initial, ObserveLogMode);
		}

		/// <summary>
		/// Disposes the nib-supplied tab view and clears the outlet; after this the Configure
		/// methods cannot be run again.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (tabViewSerial != null)
			{
				tabViewSerial.Dispose();
				tabViewSerial = null;
			}
		}
	}
}
