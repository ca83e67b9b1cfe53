/*
 * Builds the TN5250 connection editor in code as a two-tab view, General and Advanced. Each
 * control is bound by key path to properties under self.connectionModel.terminal, so edits flow to
 * the model without explicit save code. The Advanced tab also registers observers that call
 * SetControlState. SetControlState reads the same model to enable the overwrite-mode popup and to
 * show whichever log path row matches the selected path type. Both tab builders run from LoadView,
 * and SetControlState depends on the fields the Advanced tab assigns.
 */
#pragma warning disable 1591

using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Business.ModelNames;
using static Client.AppkitConstants;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(TN5250ConnectionTypeDescriptor))]
	public class TN5250ConnectionSettingsViewController : BaseSettingsViewController
	{
		private const int LABEL_WIDTH   = 150;
		private const int NUMFIELD_WIDTH = 50;
		private const int TEXTFIELD_WIDTH = 200;

		private UIRow filenamePathRow, globalPathRow;
		private UIPopUpButtonCell popLogOverwriteMode;

		#region Constructors

		/// <summary>
		/// Called when created from unmanaged code
		/// </summary>
		/// <param name="handle"></param>
		public TN5250ConnectionSettingsViewController(NativeHandle handle) : base(handle) { }

		/// <summary>
		/// Called when created directly from a XIB file
		/// </summary>
		/// <param name="coder"></param>
		[Export("initWithCoder:")]
		public TN5250ConnectionSettingsViewController(NSCoder coder) : base(coder) { }

		#endregion

		/// <summary>
		/// NSNegateBooleanTransformerName is the Cocoa transformer that inverts a boolean binding
		/// value.
		/// </summary>
		private readonly BindingOptions negateBooleans = new BindingOptions() { ValueTransformerName = NSNegateBooleanTransformerName, };
		/// <summary>
		/// ContinuouslyUpdatesValue pushes each keystroke to the model instead of waiting for
		/// editing to end; this shared instance is passed to the text and port bindings.
		/// </summary>
		private readonly BindingOptions updateContinuously = new BindingOptions() { ContinuouslyUpdatesValue = true };

		#region Constructors

		public TN5250ConnectionSettingsViewController(Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor) { }

		#endregion

		#region Public Methods

		/// <summary>
		/// base.LoadView must run first, because the tab view is embedded under the View it
		/// provides.
		/// </summary>
		public override void LoadView()
		{
			base.LoadView();

			// The class name is passed as the tab view's identifier.
			UITabView tabView = new UITabView(Class.Name, false);
			BuildGeneralTab(tabView);
			BuildAdvancedTab(tabView);
			tabView.EmbedUnder((NSView)View);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Opens a file panel filtered by LOG_FILTER and writes the first chosen path into
		/// LogFilename, or an empty string if that entry is null.
		/// </summary>
		private void BrowseFilename(object sender, EventArgs e)
		{
			Kernel.UIService.ShowOpenPanel(
				FilterConsts.LOG_FILTER,
				false,
				(result) => {
				ConnectionModel.Terminal.LogFilename = result[0] ?? String.Empty;
			}, true, true);
		}

		/// <summary>
		/// The control fields filenamePathRow, globalPathRow and popLogOverwriteMode are assigned
		/// here before the observers at the end are registered. The Initial observer can call
		/// SetControlState during registration, so that order matters.
		/// </summary>
		private void BuildAdvancedTab(UITabView tabView)
		{
			UITabViewItem tabView1 = tabView.AddTab(UIResources.lblAdvanced);
			var uiBox = tabView1.TabGrid.CreateBox(false);

			var enableLogging = new UICheckBoxCell(UIResources.lblEnableLogging, 200);
			enableLogging.NativeButton.Bind("value", this, "self.connectionModel.terminal.enableLogging");
			uiBox.CreateCheckboxRow(enableLogging);

			var popLogPathType = new UIPopUpButtonCell(100);
			popLogPathType.NativeButton.Bind("content", this, "self.connectionModel.terminal.availableLogPathType");
			popLogPathType.NativeButton.Bind("contentValues", this, "self.connectionModel.terminal.availableLogPathType.text");
			popLogPathType.NativeButton.Bind("selectedObject", this, "self.connectionModel.terminal.selectedLogPathType");
			// Every logging control except the overwrite-mode popup binds enabled to
			// enableLogging; that popup's state is set in SetControlState instead.
			popLogPathType.NativeButton.Bind("enabled", this, "self.connectionModel.terminal.enableLogging");

			// A blank cell of LABEL_WIDTH stands in for a label so the popup lines up with the
			// labelled rows below it.
			uiBox.CreateStandardRow(new UISpaceCell(LABEL_WIDTH), popLogPathType);

			var filenameTextField = new UITextFieldCell(TEXTFIELD_WIDTH);
			filenameTextField.NativeTextField.Bind("value", this, "self.connectionModel.terminal.logFilename", this.updateContinuously);
			filenameTextField.NativeTextField.Bind("enabled", this, "self.connectionModel.terminal.enableLogging");
			filenameTextField.RightPadding = 1;

			var butBrowseFilename = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
			butBrowseFilename.NativeButton.Bind("enabled", this, "self.connectionModel.terminal.enableLogging");
			EventSubscriptionHandler.RegisterEventHandler(this.BrowseFilename, handler => butBrowseFilename.NativeButton.Activated += handler, handler => butBrowseFilename.NativeButton.Activated -= handler);

			// The filename row and the global path row both edit logFilename; SetControlState
			// shows at most one of them, depending on the path type.
			filenamePathRow = uiBox.CreateStandardRow(new UILabelCell(UIResources.lblLogFilename, LABEL_WIDTH, true), filenameTextField, butBrowseFilename);

			var globalPathTextField = new UITextFieldCell(TEXTFIELD_WIDTH);
			globalPathTextField.NativeTextField.Bind("value", this, "self.connectionModel.terminal.logFilename", this.updateContinuously);
			globalPathTextField.NativeTextField.Bind("enabled", this, "self.connectionModel.terminal.enableLogging");

			globalPathRow = uiBox.CreateStandardRow(new UILabelCell(UIResources.lblLogPath, LABEL_WIDTH, true), globalPathTextField);

			var popLogMode = new UIPopUpButtonCell(200);
			popLogMode.NativeButton.Bind("content", this, "self.connectionModel.terminal.availableLogModes");
			popLogMode.NativeButton.Bind("contentValues", this, "self.connectionModel.terminal.availableLogModes.text");
			popLogMode.NativeButton.Bind("selectedObject", this, "self.connectionModel.terminal.logMode");
			popLogMode.NativeButton.Bind("enabled", this, "self.connectionModel.terminal.enableLogging");

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblLogMode, LABEL_WIDTH, true), popLogMode);

			popLogOverwriteMode = new UIPopUpButtonCell(200);
			popLogOverwriteMode.NativeButton.Bind("content", this, "self.connectionModel.terminal.availableLogOverwriteModes");
			popLogOverwriteMode.NativeButton.Bind("contentValues", this, "self.connectionModel.terminal.availableLogOverwriteModes.text");
			popLogOverwriteMode.NativeButton.Bind("selectedObject", this, "self.connectionModel.terminal.logOverwriteMode");

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblLogOverwriteMode, LABEL_WIDTH, true), popLogOverwriteMode);

			// Field and stepper share verboseLevel and both cover 0 to 4, so moving the stepper
			// updates the field and the reverse. Each binding converts the value through
			// NullToZeroTransformer.
			var verbText = new UINumFieldCell(NUMFIELD_WIDTH, 0, 4);
			verbText.NativeControl.Bind("value", this, "self.connectionModel.terminal.verboseLevel", new BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
			verbText.RightPadding = 1;
			var verbStepper = new UIStepperCell(0, 4);
			verbStepper.NativeControl.Bind("value", this, "self.connectionModel.terminal.verboseLevel", new BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblVerbose, LABEL_WIDTH, true), verbText, verbStepper);

			// The first two observers use only New, so they fire on later changes. The logMode
			// observer uses Initial, which calls SetControlState once right away, so controls
			// start in the correct state.
			ObservingHandler.StartObserving(this, "self.connectionModel.terminal.selectedLogPathType", NSKeyValueObservingOptions.New, SetControlState);
			ObservingHandler.StartObserving(this, "self.connectionModel.terminal.enableLogging", NSKeyValueObservingOptions.New, SetControlState);
			ObservingHandler.StartObserving(this, "self.connectionModel.terminal.logMode", NSKeyValueObservingOptions.Initial, SetControlState);
		}

		private void BuildGeneralTab(UITabView tabView)
		{
			UITabViewItem tabView1 = tabView.AddTab(UIResources.lblGeneral);
			var uiBox = tabView1.TabGrid.CreateBox(false);

			var hostTextField = new UITextFieldCell(TEXTFIELD_WIDTH);
			hostTextField.NativeTextField.Bind("value", this, "self.connectionModel.terminal.host", this.updateContinuously);
			var portSelector = new UIPortSelectorViewCell(100);
			portSelector.NativePortSelectorView.Bind("port", this, "self.connectionModel.terminal.hostPort", this.updateContinuously);
			// Sets the port number shown as the default label in the port selector.
			portSelector.NativePortSelectorView.DefaultPortLabel = 23;

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblHost, LABEL_WIDTH, true), hostTextField, new UILabelCell(UIResources.lblPort, 100, true), portSelector);

			var userNameTextField = new UITextFieldCell(TEXTFIELD_WIDTH);
			userNameTextField.NativeTextField.Bind("value", this, "self.connectionModel.terminal.username", this.updateContinuously);

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblUserName, LABEL_WIDTH, true), userNameTextField);

			var passwordTextField = new UIPasswordViewCell(Engine,TEXTFIELD_WIDTH);
			passwordTextField.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.terminal.password", this.updateContinuously);
			// The password reveal toggle appears only if the engine's role allows viewing
			// passwords for this connection.
			passwordTextField.NativePasswordView.ShowToggleButton = Engine.Role.CanViewPassword(ConnectionModel.Connection);
			passwordTextField.NativePasswordView.ShowOptionButton = true;

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblPassword, LABEL_WIDTH, true), passwordTextField);
		}

		/// <summary>
		/// Example: with logging on and LogMode Log, the overwrite popup is enabled; with any other
		/// mode, or logging off, it is disabled. With LogPathType Filename, only the filename row
		/// shows; with GlobalPath, only the global path row; with any other value, both rows are
		/// hidden.
		/// </summary>
		private void SetControlState()
		{
			popLogOverwriteMode.Enabled = ConnectionModel.Terminal.EnableLogging && ConnectionModel.Terminal.TerminalConnection.LogMode == TerminalLogMode.Log;
			filenamePathRow.Visible = ConnectionModel.Terminal.TerminalConnection.LogPathType == TerminalLogPathType.Filename;
			globalPathRow.Visible = ConnectionModel.Terminal.TerminalConnection.LogPathType == TerminalLogPathType.GlobalPath;
		}

		#endregion
	}
}
