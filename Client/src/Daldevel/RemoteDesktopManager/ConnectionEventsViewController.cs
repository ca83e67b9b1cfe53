/*
 * Edits a connection's event settings: the action run before connecting, power-on and Wake-on-LAN,
 * port knocks before connecting and after disconnecting, and the typing macro run after
 * connecting. LoadView binds the two password views to exported keys on this controller and to key
 * paths on the connection model. AwakeFromNib starts two key-value observers that keep the
 * before-connect tab and the variable-mode flag in step with the model. It also embeds one
 * PortKnocksViewController for each knock list. OnBeforeOKClick clears the settings that belong to
 * event types other than the selected one and writes the edited knock lists back into the model.
 * SaveConnectionFromControls then copies the relevant values from ConnectionModel into a target
 * Connection.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    using AppKit;
    using Client;
using Client.Utils.Extensions;
    using Daldevel.RemoteDesktopManager.Business;

    using Foundation;

    [Register("ConnectionEventsViewController")]
    public partial class ConnectionEventsViewController : ConnectionModelViewController
    {
        #region Fields

        /// <summary>
        /// Backing field for isVariableMode, which pvPassword binds to; only
        /// OnMessagePromptModeDidChange sets it.
        /// </summary>
        bool variable;

        /// <summary>
        /// Starts true, so both password views begin enabled until something sets Enabled to false.
        /// </summary>
        bool enabled = true;

        /// <summary>
        /// Edits the knocks sent before connecting; portKnocksViewController2 edits the knocks sent
        /// after disconnecting.
        /// </summary>
        PortKnocksViewController portKnocksViewController;
        PortKnocksViewController portKnocksViewController2;

        #endregion

        #region Constructors

        public ConnectionEventsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionEventsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public ConnectionEventsViewController()
            : base("ConnectionEventsView")
        {
        }

        #endregion

        #region Properties

        #region UI Bindings
        
        [Outlet]
        AppKit.NSTabView tabSections { get; set; }

        [Outlet]
        private AppKit.NSTextField txtPromptMessage { get; set; }

        [Outlet]
        private Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private Client.Controls.RDMPasswordView pvMacroPassword { get; set; }

        [Outlet]
        private AppKit.NSTextField lblPasscode { get; set; }

        [Outlet]
        private AppKit.NSTextField lblMessage { get; set; }

        [Outlet]
        private NSTabView tbBeforeConnect { get; set; }

        [Outlet]
        private NSView portKnockView { get; set; }

        [Outlet]
        private NSView portKnockViewAfter { get; set; }
        #endregion

        [Export("enabled")]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }

            set
            {
                // The Will/DidChangeValue pair raises the key-value notification that makes the
                // bound password views pick up the new value.
                WillChangeValue("enabled");
                this.enabled = value;
                DidChangeValue("enabled");
            }
        }

        [Export("isVariableMode")]
        public bool IsVariableMode
        {
            get
            {
                return this.variable;
            }

            set
            {
                // Notifies the isVariableMode binding on pvPassword, so its display follows the
                // prompt mode.
                WillChangeValue("isVariableMode");
                this.variable = value;
                DidChangeValue("isVariableMode");
            }
        }

        public new ConnectionEventsView View
        {
            get
            {
                return (ConnectionEventsView)base.View;
            }
        }

        #endregion

        #region Methods

        void ReleaseDesignerOutlets()
        {
            if (lblMessage != null)
            {
                lblMessage.Dispose();
                lblMessage = null;
            }

            if (lblPasscode != null)
            {
                lblPasscode.Dispose();
                lblPasscode = null;
            }

            if (portKnockView != null)
            {
                portKnockView.Dispose();
                portKnockView = null;
            }

            if (portKnockViewAfter != null)
            {
                portKnockViewAfter.Dispose();
                portKnockViewAfter = null;
            }

            if (pvMacroPassword != null)
            {
                pvMacroPassword.Dispose();
                pvMacroPassword = null;
            }

            if (tbBeforeConnect != null)
            {
                tbBeforeConnect.Dispose();
                tbBeforeConnect = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tabSections != null)
            {
                tabSections.Dispose();
                tabSections = null;
            }

            if (txtPromptMessage != null)
            {
                txtPromptMessage.Dispose();
                txtPromptMessage = null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // NSKeyValueObservingOptions.Initial makes each handler run once right away, so the
            // selected tab and the variable-mode flag reflect the loaded connection before any
            // edit.
            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.Events.BeforeConnectionEvent", NSKeyValueObservingOptions.Initial, OnAfterBeforeConnectionEventChange);
            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.Events.BeforeConnectionMessagePromptMode", NSKeyValueObservingOptions.Initial, OnMessagePromptModeDidChange);

            // A null knock list becomes an empty array, so the sub-controller always gets a
            // collection; its edits return to the model only in OnBeforeOKClick.
            this.portKnocksViewController = new PortKnocksViewController(this.ConnectionModel.Connection.Events.BeforeConnectionPortKnocks ?? new PortKnock[0]);
            this.portKnockView.AddSubview(this.portKnocksViewController.View);

            this.portKnocksViewController2 = new PortKnocksViewController(this.ConnectionModel.Connection.Events.AfterDisconnectionPortKnocks ?? new PortKnock[0]);
            this.portKnockViewAfter.AddSubview(this.portKnocksViewController2.View);
        }

        public override void LoadView()
        {
            // The bindings below need the outlets, which are connected only once base.LoadView has
            // loaded the nib.
            base.LoadView();

            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            this.pvPassword.Bind("isVariableMode", this, "isVariableMode", null);
            this.pvPassword.Bind("enabled", this, "enabled", null);
            // The continuously-updates option (value 1) pushes each keystroke into
            // beforeConnectionPassCode instead of waiting for editing to end.
            this.pvPassword.TextField.Bind("value".ToNSString(), this, "connectionModel.events.beforeConnectionPassCode", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.Bind("optionToConnection", this.ConnectionModel, "connection", null);

            this.pvMacroPassword.ShowOptionButton = true;
            this.pvMacroPassword.ShowToggleButton = true;

            // Unlike pvPassword, the macro password view is not bound to isVariableMode, only to
            // enabled, its text and the connection.
            this.pvMacroPassword.Bind("enabled", this, "enabled", null);
            this.pvMacroPassword.TextField.Bind("value".ToNSString(), this, "connectionModel.events.afterConnectionTypingMacroPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvMacroPassword.Bind("optionToConnection".ToNSString(), this.ConnectionModel, "connection", ObjectHelper.NSDictionaryEmpty);
        }

        [Action("butHelpTypingMacro_Click:")]
        void onClickBrowseTypingMacroHelp(NSObject sender)
        {
            Kernel.ActionService.BrowseHelpTypingMacro();
        }

        public override bool OnBeforeOKClick()
        {
            // The base class can veto the OK click; in that case nothing is reset or written back.
            if (!base.OnBeforeOKClick())
                return false;

            // Each block resets the fields of one event type unless that type is selected. For
            // example, with Macro selected the prompt text and pass code are blanked, the command
            // line is emptied, the timeout is set to 60 and the pause to 0, the three flags go
            // false, and the default working directory goes back to true. The copy-to-clipboard
            // text is cleared as well, and only BeforeConnectionMacroScriptID survives.
            if (ConnectionModel.Events.EventTypeValue.Value != (int)ConnectionEventType.PromptMessage)
            {
                ConnectionModel.Events.BeforeConnectionPromptMessage = string.Empty;
                ConnectionModel.Events.BeforeConnectionPassCode = string.Empty;
            }

            if (ConnectionModel.Events.EventTypeValue.Value != (int)ConnectionEventType.Execute)
            {
                ConnectionModel.Events.BeforeConnectionCommandLine = string.Empty;
                ConnectionModel.Events.ConnectionTimeout = 60;
                ConnectionModel.Events.ConnectionPause = 0;
                ConnectionModel.Events.ConnectionRunAsAdmin = false;
                ConnectionModel.Events.ConnectionRunIn64Bits = false;
                ConnectionModel.Events.BeforeConnectionWaitForExit = false;
                ConnectionModel.Events.ConnectionUseDefaultWorkingDirectory = true;
            }

            if (ConnectionModel.Events.EventTypeValue.Value != (int)ConnectionEventType.Macro)
            {
                ConnectionModel.Events.BeforeConnectionMacroScriptID = string.Empty;
            }

            if (ConnectionModel.Events.EventTypeValue.Value != (int)ConnectionEventType.CopyToClipboard)
            {
                ConnectionModel.Events.BeforeConnectionCopyToClipboard = string.Empty;
            }

            // These are the knock lists that SaveConnectionFromControls later reads from
            // ConnectionModel.Connection.Events.
            ConnectionModel.Connection.Events.BeforeConnectionPortKnocks = this.portKnocksViewController.PortKnocks;
            ConnectionModel.Connection.Events.AfterDisconnectionPortKnocks = this.portKnocksViewController2.PortKnocks;

            return true;
        }

        public void SaveConnectionFromControls(Connection connection)
        {
            // The event type is always copied. The switch copies only that type's own settings, so
            // None, Disable, WakeUp and any other value bring over no extra fields.
            connection.Events.BeforeConnectionEvent = ConnectionModel.Connection.Events.BeforeConnectionEvent;

            switch (ConnectionModel.Connection.Events.BeforeConnectionEvent)
            {
                case ConnectionEventType.Execute:
                    connection.Events.BeforeConnectionCommandLine = ConnectionModel.Connection.Events.BeforeConnectionCommandLine;
                    connection.Events.ConnectionTimeout = ConnectionModel.Connection.Events.ConnectionTimeout;
                    connection.Events.ConnectionPause = ConnectionModel.Connection.Events.ConnectionPause;
                    connection.Events.ConnectionRunAsAdmin = ConnectionModel.Connection.Events.ConnectionRunAsAdmin;
                    connection.Events.ConnectionRunIn64Bits = ConnectionModel.Connection.Events.ConnectionRunIn64Bits;
                    connection.Events.BeforeConnectionWaitForExit = ConnectionModel.Connection.Events.BeforeConnectionWaitForExit;
                    connection.Events.ConnectionUseDefaultWorkingDirectory = ConnectionModel.Connection.Events.ConnectionUseDefaultWorkingDirectory;
                    break;
                case ConnectionEventType.PromptMessage:
                    connection.Events.BeforeConnectionPromptMessage = ConnectionModel.Connection.Events.BeforeConnectionPromptMessage;
                    connection.Events.BeforeConnectionPassCode = ConnectionModel.Connection.Events.BeforeConnectionPassCode;
                    break;
                case ConnectionEventType.Macro:
                    connection.Events.BeforeConnectionMacroScriptID = ConnectionModel.Connection.Events.BeforeConnectionMacroScriptID;
                    break;
                case ConnectionEventType.CopyToClipboard:
                    connection.Events.BeforeConnectionCopyToClipboard = ConnectionModel.Connection.Events.BeforeConnectionCopyToClipboard;
                    break;
                case ConnectionEventType.None:
                    break;
                case ConnectionEventType.Disable:
                    break;
            }

            // Power-on mode and the before-connect knocks are copied whatever the event type is.
            connection.Events.BeforeConnectionPowerOnMode = ConnectionModel.Connection.Events.BeforeConnectionPowerOnMode;
            connection.Events.BeforeConnectionPortKnocks = ConnectionModel.Connection.Events.BeforeConnectionPortKnocks;

            // The retry count and port-scan timeout are copied only for WakeOnLan; otherwise the
            // target keeps its own values.
            if (connection.Events.BeforeConnectionPowerOnMode == BeforeConnectionPowerOnMode.WakeOnLan)
            {
                connection.Events.BeforeConnectionWOLRetryCount = ConnectionModel.Connection.Events.BeforeConnectionWOLRetryCount;
                connection.Events.BeforeConnectionWOLPortScanTimeout = ConnectionModel.Connection.Events.BeforeConnectionWOLPortScanTimeout;
            }

            connection.Events.AfterConnectionTypingMacroEnabled = ConnectionModel.Connection.Events.AfterConnectionTypingMacroEnabled;
            connection.Events.AfterConnectionTypingMacroInitialDelay = ConnectionModel.Connection.Events.AfterConnectionTypingMacroInitialDelay;
            // The typing-macro fields from here on are read through ConnectionModel.Events rather
            // than ConnectionModel.Connection.Events, and the linked macro ID is cast to string.
            connection.Events.AfterConnectionTypingMacroID = (string)this.ConnectionModel.Events.AfterConnectionLinkedTypingMacroID;
            connection.Events.AfterConnectionTypingMacro = ConnectionModel.Events.AfterConnectionTypingMacro;
            connection.Events.AfterConnectionTypingMacroPassword = ConnectionModel.Events.AfterConnectionTypingMacroPassword;
            connection.Events.AfterConnectionTypingMacroDelayValue = ConnectionModel.Events.AfterConnectionTypingMacroDelayValue;
            connection.Events.AfterConnectionTypingMacroCommandDelayValue = ConnectionModel.Events.AfterConnectionTypingMacroCommandDelayValue;

            connection.Events.AfterDisconnectionPortKnocks = ConnectionModel.Connection.Events.AfterDisconnectionPortKnocks;
        }

        #endregion

        #region Events

        void OnAfterBeforeConnectionEventChange()
        {
            this.OnBeforeConnectionEventChange();
        }

        void OnMessagePromptModeDidChange()
        {
            // Variable mode turns on only for EventMessagePromptMode.Variable; any other mode
            // turns it off, and the setter notifies pvPassword's binding.
            this.IsVariableMode = ConnectionModel.Connection.Events.BeforeConnectionMessagePromptMode == EventMessagePromptMode.Variable;
        }
        #endregion

        void OnBeforeConnectionEventChange()
        {
            // The case order follows the tab order of tbBeforeConnect, indices 0 to 5. Disable and
            // any value not listed here leave the current tab selected.
            switch (ConnectionModel.Connection.Events.BeforeConnectionEvent)
            {
                case ConnectionEventType.None:
                    this.tbBeforeConnect.SelectAt(0);
                    break;
                case ConnectionEventType.Execute:
                    this.tbBeforeConnect.SelectAt(1);
                    break;
                case ConnectionEventType.PromptMessage:
                    this.tbBeforeConnect.SelectAt(2);
                    break;
                case ConnectionEventType.Macro:
                    this.tbBeforeConnect.SelectAt(3);
                    break;
                case ConnectionEventType.WakeUp:
                    this.tbBeforeConnect.SelectAt(4);
                    break;
                case ConnectionEventType.CopyToClipboard:
                    this.tbBeforeConnect.SelectAt(5);
                    break;
            }
        }
    }
}
