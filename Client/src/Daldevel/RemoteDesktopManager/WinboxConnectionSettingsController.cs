/*
 * Builds the Winbox add-on settings form with UIGrid, editing the host, port, username, password
 * and extra parameters of the connection's add-on. LoadView wraps ConnectionModel.Connection.AddOn
 * in a WinboxConfigurationModel, publishes it through the exported configurationModel property,
 * and binds each field to a key path under self.configurationModel. The nested model forwards
 * every read and write to the AddOnConnection and raises key-value change notifications. Edits
 * therefore land in the add-on at once, and values set in code, such as a host picked with the
 * browse button, show up in the bound fields.
 */
using System;
using Client;
using Daldevel.UIGrid;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using EventHandler = System.EventHandler;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForAddOn(typeof(WinboxAddOnDescriptor))]
    public class WinboxConnectionSettingsController : BaseSettingsViewController
    {
        #region Constructors

        public WinboxConnectionSettingsController(ObjCRuntime.NativeHandle handle) : base(handle)
        {

        }
        
        public WinboxConnectionSettingsController(NSCoder coder) : base(coder)
        {

        }
        
        public WinboxConnectionSettingsController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {

        }
        
        public WinboxConnectionSettingsController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(engine, descriptor, nibName, bundle)
        {

        }
        
        #endregion
        
        #region NSObject Loose-Coupled Properties

        private WinboxConfigurationModel configurationModel;

        /// <summary>
        /// Exported so Cocoa bindings can reach it by key path even though it is private in C#. The
        /// Will/Did notifications tell observers of configurationModel.* paths that the whole model
        /// was replaced.
        /// </summary>
        [Export("configurationModel")]
        private WinboxConfigurationModel ConfigurationModel
        {
            get => this.configurationModel;
            set
            {
                WillChangeValue("configurationModel");
                this.configurationModel = value;
                DidChangeValue("configurationModel");
            }
        }
        
        #endregion

        /// <summary>
        /// A key-value compliant adapter over an AddOnConnection. It holds no values of its own,
        /// and each exported property reads from and writes to the wrapped add-on.
        /// </summary>
        public class WinboxConfigurationModel : NSObject
        {
            private readonly AddOnConnection addOnConnection = new AddOnConnection();

            public WinboxConfigurationModel(AddOnConnection addOnConnection)
            {
                // LoadView passes the connection's own add-on, so edits change it directly.
                this.addOnConnection = addOnConnection;
            }
            
            [Export("host")]
            public string Host
            {
                get => this.addOnConnection.Host;
                set
                {
                    // Wrapping the write in WillChangeValue/DidChangeValue lets the bound host
                    // field refresh when Browse assigns Host in code.
                    WillChangeValue("host");
                    this.addOnConnection.Host = value;
                    DidChangeValue("host");   
                }
            }
            
            [Export("port")]
            public int Port
            {
                get => this.addOnConnection.Port;
                set
                {
                    WillChangeValue("port");
                    this.addOnConnection.Port = value;
                    DidChangeValue("port");
                }
            }
            
            [Export("otherparameters")]
            private string Otherparameters
            {
                // Other parameters have no dedicated property. They live in a string field named
                // OtherParameters, read with an empty string as the default argument.
                get => this.addOnConnection.GetStringField("OtherParameters", "");
                set
                {
                    WillChangeValue("otherparameters");
                    this.addOnConnection.SetStringField("OtherParameters", value);
                    DidChangeValue("otherparameters");
                }
            }
            
            /// <summary>
            /// This property is private in C#, but the Export attribute still exposes it to the
            /// password field's binding.
            /// </summary>
            [Export("password")]
            private string Password
            {
                get => addOnConnection.Password;
                set
                {
                    WillChangeValue("password");
                    this.addOnConnection.Password = value;
                    DidChangeValue("password");
                }
            }
            
            [Export("username")]
            private string Username
            {
                get => this.addOnConnection.UserName;
                set
                {
                    WillChangeValue("username");
                    this.addOnConnection.UserName = value;
                    DidChangeValue("username");
                }
            }
        }
        
        public override void LoadView()
        {
            base.LoadView();

            // The model is created before the bindings below, so each key path under
            // self.configurationModel resolves to the connection's add-on.
            this.ConfigurationModel = new WinboxConfigurationModel(ConnectionModel.Connection.AddOn);
            
            var uiGrid = new UIGrid.UIGrid(Class.Name);
            
            var standardBox = uiGrid.CreateBox();

            var bindingOptions = new BindingOptions
            {
                ContinuouslyUpdatesValue = true
            };

            var hostField = new UITextFieldCell();
            // Bound with ContinuouslyUpdatesValue, so each keystroke writes straight into the
            // add-on's Host.
            hostField.NativeTextField.Bind("value", this, "self.configurationModel.host", bindingOptions);

            hostField.RightPadding = 1;
            
            var browseButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), false);
            browseButton.NativeButton.ToolTip = UIResources.butBrowseMac;
            // The Activated handler is registered through EventSubscriptionHandler, with both an
            // attach and a detach action, rather than subscribed directly.
            EventSubscriptionHandler.RegisterEventHandler((sender, args) => Browse(sender, args), h => browseButton.NativeButton.Activated += h, h => browseButton.NativeButton.Activated -= h);
            
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblHost, leftPadding: LeftPadding, prefWidth: FormStandardLabelWidth), hostField, browseButton);

            var portCell = new UIPortSelectorViewCell();
            // The port selector uses its own port binding, without the continuous-update options
            // used by the text fields.
            portCell.NativePortSelectorView.Bind("port", this, "self.configurationModel.port");

            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblPort, leftPadding: LeftPadding, prefWidth: FormStandardLabelWidth), portCell);

            var usernameField = new UITextFieldCell();
            usernameField.NativeTextField.Bind("value", this, "self.configurationModel.username", bindingOptions);
            
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblUserName, leftPadding: LeftPadding, prefWidth: FormStandardLabelWidth), usernameField);

            var passwordField = new UIPasswordViewCell(Engine);
            passwordField.NativePasswordView.ShowOptionButton = false;
            passwordField.NativePasswordView.ShowToggleButton = true;
            passwordField.NativePasswordView.TextField.Bind("value", this, "self.configurationModel.password", bindingOptions);
            
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblPassword, leftPadding: LeftPadding, prefWidth: FormStandardLabelWidth), passwordField);

            var otherParametersField = new UITextFieldCell();
            otherParametersField.NativeTextField.Bind("value", this, "self.configurationModel.otherparameters", bindingOptions);
            
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblOtherParameters, leftPadding: LeftPadding, prefWidth: FormStandardLabelWidth), otherParametersField);
            
            // The size is taken from the grid's minimum size before the grid is embedded, and the
            // same size becomes the controller's preferred content size.
            View.PreferredSize = uiGrid.GetMinimumSize();
            PreferredContentSize = View.PreferredSize;
            
            uiGrid.EmbedUnder(View);
        }

        private void Browse(object sender, EventArgs args)
        {
            // The host picker is parented to the controller's window when the view is in one;
            // otherwise null is passed.
            var host = Kernel.UIService.SelectHost(Engine, View.Window?.ToIWindow());
            
            // A null result leaves the host unchanged. A selected host goes through the Host
            // setter, whose change notification updates the bound host field.
            if (host != null)
            {
                this.configurationModel.Host = host;
            }
        }
    }
}
