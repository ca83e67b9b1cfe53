/*
 * Shows a prompt with up to five command-line parameter fields, and builds the tabbed settings
 * editor for command-line connections. PromptCmdParametersViewController wraps a CmdConnection in
 * a CmdConnectionModel. When its nib wakes, it binds each used field two-way to a key-value
 * observed string property, fills in the default value and label, and hides unused rows, shrinking
 * the view for them. CmdConnectionSettingsViewController builds three tab editors and binds each
 * one's ConnectionModel to its own. It resizes its preferred size whenever a tab is selected, and
 * it passes OK validation and Release on to every tab. CmdGeneralTabView is a nib-backed view with
 * no outlets.
 */
using System;
using System.Linq;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The nib loaded by the CmdConnection constructor carries this registered name, so nib objects
    /// and outlets connect to this class.
    /// </summary>
    [Register("PromptCmdParametersViewController")]
    public class PromptCmdParametersViewController : Client.BaseViewController
    {   
        #region outlets
        /// <summary>
        /// The five label and field outlet pairs are numbered 1 to 5. AwakeFromNib shows or hides
        /// each pair together, based on the data type of the matching parameter.
        /// </summary>
        [Outlet]
        AppKit.NSTextField lblParameter1 { get; set; }

        [Outlet]
        AppKit.NSTextField lblParameter2 { get; set; }

        [Outlet]
        AppKit.NSTextField lblParameter3 { get; set; }

        [Outlet]
        AppKit.NSTextField lblParameter4 { get; set; }

        [Outlet]
        AppKit.NSTextField lblParameter5 { get; set; }

        /// <summary>
        /// A password view's TextField takes the binding, and its option and toggle buttons are
        /// turned off for password parameters.
        /// </summary>
        [Outlet]
        Client.Controls.RDMPasswordView pvParameter1Value { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvParameter2Value { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvParameter3Value { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvParameter4Value { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvParameter5Value { get; set; }

        /// <summary>
        /// AwakeFromNib reads every parameter property from this model, so the model must be set
        /// before the view loads. Only the CmdConnection constructor assigns it.
        /// </summary>
        [Export("cmdModel")]
        public Client.Scaffolds.CmdConnectionModel CmdModel { get; private set; }

        /// <summary>
        /// WillChangeValue and DidChangeValue tell observers about the change. The key must match
        /// the Export name and the key given to Bind in AwakeFromNib, or the bound field will not
        /// show values set in code, such as the default.
        /// </summary>
        [Export("parameter1Value")]
        public string Parameter1Value{
            get{
                return this.parameter1Value;
            }set{
                this.WillChangeValue("parameter1Value");
                this.parameter1Value = value;
                this.DidChangeValue("parameter1Value");
            }
        }

        /// <summary>
        /// Same key-value pattern as parameter 1. The key string appears three times, and the
        /// Export, the notifications and the Bind call must stay identical.
        /// </summary>
        [Export("parameter2Value")]
        public string Parameter2Value
        {
            get
            {
                return this.parameter2Value;
            }
            set
            {
                this.WillChangeValue("parameter2Value");
                this.parameter2Value = value;
                this.DidChangeValue("parameter2Value");
            }
        }

        [Export("parameter3Value")]
        public string Parameter3Value
        {
            get
            {
                return this.parameter3Value;
            }
            set
            {
                this.WillChangeValue("parameter3Value");
                this.parameter3Value = value;
                this.DidChangeValue("parameter3Value");
            }
        }

        [Export("parameter4Value")]
        public string Parameter4Value
        {
            get
            {
                return this.parameter4Value;
            }
            set
            {
                this.WillChangeValue("parameter4Value");
                this.parameter4Value = value;
                this.DidChangeValue("parameter4Value");
            }
        }

        [Export("parameter5Value")]
        public string Parameter5Value
        {
            get
            {
                return this.parameter5Value;
            }
            set
            {
                this.WillChangeValue("parameter5Value");
                this.parameter5Value = value;
                this.DidChangeValue("parameter5Value");
            }
        }
        #endregion outlets

        /// <summary>
        /// Starting empty means the getters return an empty string, not null, until AwakeFromNib
        /// assigns the defaults.
        /// </summary>
        string parameter1Value = string.Empty;

        string parameter2Value = string.Empty;

        string parameter3Value = string.Empty;

        string parameter4Value = string.Empty;

        string parameter5Value = string.Empty;

        /// <summary>
        /// The cast throws InvalidCastException if the nib's view is not a PromptCmdParametersView.
        /// </summary>
        public new PromptCmdParametersView View
        {
            get
            {
                return (PromptCmdParametersView)base.View;
            }
        }

        /// <summary>
        /// Used when the runtime wraps an existing native object. CmdModel stays null on this path.
        /// </summary>
        public PromptCmdParametersViewController (IntPtr handle) : base (handle)
        {
        
        }
        
        /// <summary>
        /// Used when the controller is decoded from a nib. CmdModel is not set here either.
        /// </summary>
        [Export ("initWithCoder:")]
        public PromptCmdParametersViewController (NSCoder coder) : base (coder)
        {

        }
        
        /// <summary>
        /// Loads the nib named like the registered class from the main bundle, then wraps the
        /// connection for binding.
        /// </summary>
        public PromptCmdParametersViewController (CmdConnection cmdModel, bool isNew):base("PromptCmdParametersViewController", NSBundle.MainBundle){
            CmdModel = new Client.Scaffolds.CmdConnectionModel(cmdModel);
        }

        /// <summary>
        /// Disposes each outlet's managed wrapper and clears the reference. The null checks make a
        /// second call do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (lblParameter1 != null)
            {
                lblParameter1.Dispose();
                lblParameter1 = null;
            }

            if (lblParameter2 != null)
            {
                lblParameter2.Dispose();
                lblParameter2 = null;
            }

            if (lblParameter3 != null)
            {
                lblParameter3.Dispose();
                lblParameter3 = null;
            }

            if (lblParameter4 != null)
            {
                lblParameter4.Dispose();
                lblParameter4 = null;
            }

            if (lblParameter5 != null)
            {
                lblParameter5.Dispose();
                lblParameter5 = null;
            }

            if (pvParameter1Value != null)
            {
                pvParameter1Value.Dispose();
                pvParameter1Value = null;
            }

            if (pvParameter2Value != null)
            {
                pvParameter2Value.Dispose();
                pvParameter2Value = null;
            }

            if (pvParameter3Value != null)
            {
                pvParameter3Value.Dispose();
                pvParameter3Value = null;
            }

            if (pvParameter4Value != null)
            {
                pvParameter4Value.Dispose();
                pvParameter4Value = null;
            }

            if (pvParameter5Value != null)
            {
                pvParameter5Value.Dispose();
                pvParameter5Value = null;
            }
        }

        /// <summary>
        /// Repeats the same steps for each of the five slots. A slot with data type None is hidden
        /// and counted. Any other type gets a bound field, password-style display when the type is
        /// Password, a default value and a label. The count then shrinks the view.
        /// </summary>
        public override void AwakeFromNib(){
            base.AwakeFromNib();
            // Counts the hidden rows so the preferred height can drop by a fixed amount per row.
            int missingParameters = 0;

            if (CmdModel.Parameter1DataType.Value != CmdParameterDataType.None)
            {
                bool isPassword = CmdModel.Parameter1DataType.Value == CmdParameterDataType.Password;
                // The continuously-updates option pushes every keystroke into parameter1Value
                // rather than waiting for editing to end. The binding is made before the default
                // is assigned, so the change notification puts the default into the field.
                this.pvParameter1Value.TextField.Bind("StringValue".ToNSString(), this, "parameter1Value", NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
                // Password parameters hide the option and toggle buttons and mask the text. Every
                // other type shows all three.
                this.pvParameter1Value.ShowOptionButton = !isPassword;
                this.pvParameter1Value.ShowToggleButton = !isPassword;
                this.pvParameter1Value.TextField.ShowsText = !isPassword;
                // Goes through the property rather than the field, so the bound text field is
                // notified and shows the default.
                this.Parameter1Value = CmdModel.Parameter1DefaultValue;
                // The label is the model's label with Resources.Colon appended.
                this.lblParameter1.StringValue = CmdModel.Parameter1Label + Resources.Colon;
            } 
            else
            {
                lblParameter1.Hidden = true;
                pvParameter1Value.Hidden = true;
                missingParameters++;
            }

            if (CmdModel.Parameter2DataType.Value != CmdParameterDataType.None)
            {
                bool isPassword = CmdModel.Parameter2DataType.Value == CmdParameterDataType.Password;
                this.pvParameter2Value.TextField.Bind("StringValue".ToNSString(), this, "parameter2Value", NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
                this.pvParameter2Value.ShowOptionButton = !isPassword;
                this.pvParameter2Value.ShowToggleButton = !isPassword;
                this.pvParameter2Value.TextField.ShowsText = !isPassword;
                this.Parameter2Value = CmdModel.Parameter2DefaultValue;
                this.lblParameter2.StringValue = CmdModel.Parameter2Label + Resources.Colon;
            } 
            else
            {
                lblParameter2.Hidden = true;
                pvParameter2Value.Hidden = true;
                missingParameters++;
            }

            if (CmdModel.Parameter3DataType.Value != CmdParameterDataType.None)
            {
                bool isPassword = CmdModel.Parameter3DataType.Value == CmdParameterDataType.Password;
                this.pvParameter3Value.TextField.Bind("StringValue".ToNSString(), this, "parameter3Value", NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
                this.pvParameter3Value.ShowOptionButton = !isPassword;
                this.pvParameter3Value.ShowToggleButton = !isPassword;
                this.pvParameter3Value.TextField.ShowsText = !isPassword;
                this.Parameter3Value = CmdModel.Parameter3DefaultValue;
                this.lblParameter3.StringValue = CmdModel.Parameter3Label + Resources.Colon;
            } 
            else
            {
                lblParameter3.Hidden = true;
                pvParameter3Value.Hidden = true;
                missingParameters++;
            }

            if (CmdModel.Parameter4DataType.Value != CmdParameterDataType.None)
            {
                bool isPassword = CmdModel.Parameter4DataType.Value == CmdParameterDataType.Password;
                this.pvParameter4Value.TextField.Bind("StringValue".ToNSString(), this, "parameter4Value", NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
                this.pvParameter4Value.ShowOptionButton = !isPassword;
                this.pvParameter4Value.ShowToggleButton = !isPassword;
                this.pvParameter4Value.TextField.ShowsText = !isPassword;
                this.Parameter4Value = CmdModel.Parameter4DefaultValue;
                this.lblParameter4.StringValue = CmdModel.Parameter4Label + Resources.Colon;
            } 
            else
            {
                lblParameter4.Hidden = true;
                pvParameter4Value.Hidden = true;
                missingParameters++;
            }

            if (CmdModel.Parameter5DataType.Value != CmdParameterDataType.None)
            {
                bool isPassword = CmdModel.Parameter5DataType.Value == CmdParameterDataType.Password;
                this.pvParameter5Value.TextField.Bind("StringValue".ToNSString(), this, "parameter5Value", NSDictionary.FromObjectAndKey(Foundation.NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
                this.pvParameter5Value.ShowOptionButton = !isPassword;
                this.pvParameter5Value.ShowToggleButton = !isPassword;
                this.pvParameter5Value.TextField.ShowsText = !isPassword;
                this.Parameter5Value = CmdModel.Parameter5DefaultValue;
                this.lblParameter5.StringValue = CmdModel.Parameter5Label + Resources.Colon;
            } 
            else
            {
                lblParameter5.Hidden = true;
                pvParameter5Value.Hidden = true;
                missingParameters++;
            }

            // Each hidden row takes 32 points off the height, and the width stays the same. For
            // example, a 200-point-high frame with parameters 4 and 5 set to None gives 200 - 2 ×
            // 32 = 136.
            this.View.PreferredSize = new CGSize(View.Frame.Width, View.Frame.Height - (32 * missingParameters));
        }
    }
    /// <summary>
    /// Registers this controller as the editor for connections described by
    /// CommandLineConnectionTypeDescriptor.
    /// </summary>
    [Client.EditorForTypeDescriptor(typeof(CommandLineConnectionTypeDescriptor))]
    public class CmdConnectionSettingsViewController : BaseSettingsViewController
    {

        /// <summary>
        /// Three tabs in fixed order: general, host and credentials, then parameters. Only the
        /// descriptor constructor fills this array, so on the handle and coder paths it stays null.
        /// </summary>
        private readonly Client.TabPage<BaseSettingsViewController>[] editors;
        private AppKit.NSTabView tabView;
        /// <summary>
        /// The default name comes from the first tab, the general editor.
        /// </summary>
        public override string DefaultName
        {
            get
            {
                return editors[0].ViewController.DefaultName;
            }
        }

        public CmdConnectionSettingsViewController(IntPtr handle) : base(handle) { }
        
        [Foundation.Export("initWithCoder:")]
        public CmdConnectionSettingsViewController(NSCoder coder) : base(coder) { }
        
        /// <summary>
        /// Each tab controller gets the same descriptor this controller received.
        /// </summary>
        public CmdConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, NSBundle.MainBundle)
        {
            editors = new[]
            {
                new Client.TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new CmdGeneralTabViewController(ConnectionTypeDescriptor)),
                new Client.TabPage<BaseSettingsViewController>(UIResources.gbHostAndCredentials,new CmdHostTabViewController(ConnectionTypeDescriptor)),
                new Client.TabPage<BaseSettingsViewController>(UIResources.gbParameters, new CmdPrametersTabViewController(ConnectionTypeDescriptor))
            };
        }

        /// <summary>
        /// Builds the view in code rather than from a nib. The tab view matches the base view's
        /// frame and resizes with it in both directions.
        /// </summary>
        public override void LoadView()
        {
            View = new Client.BaseView();
            tabView = new AppKit.NSTabView();
            tabView.Frame = View.Frame;
            tabView.AutoresizingMask = AppKit.NSViewResizingMask.WidthSizable | AppKit.NSViewResizingMask.HeightSizable;
            // Selecting a tab recomputes this view's preferred size from that tab's content.
            tabView.DidSelect += (s, e) => FittingWindowToTab();
         
            editors.ForEach(editor =>
            {

                var tab = new AppKit.NSTabViewItem();
                tab.Label = editor.Label;
                if (editor.ViewController != null)
                {
                    // Binds each tab's ConnectionModel to this controller's, so all three tabs
                    // edit the same model object.
                    editor.ViewController.Bind("ConnectionModel".ToNSString(), this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
                    tab.View = editor.ViewController.View; 
                }

                // A page whose controller is null still gets a tab, with a label but no content
                // view.
                tabView.Add(tab);
            });
            View.AddSubview(tabView);
        }
     
        void FittingWindowToTab()
        {
            // Single finds the page by label, so it throws if no page or more than one page has
            // the selected label. Tab labels must be distinct.
            var tabpage = editors.Single(page => page.Label == tabView.Selected.Label);
            // Adds 20 points of width and 46 of height around the tab content. For example, a 400
            // × 300 tab view gives a preferred size of 420 × 346.
            View.PreferredSize = new CGSize(tabpage.ViewController.View.PreferredSize.Width + 20, tabpage.ViewController.View.PreferredSize.Height + 46);
        }

        /// <summary>
        /// For any connection type other than CommandLine, the command line is cleared and true is
        /// returned, whatever the base check returned and without asking the tabs.
        /// </summary>
        public override bool OnBeforeOKClick()
        {   
            bool retVal = base.OnBeforeOKClick();
            if (ConnectionModel.Connection.ConnectionType != ConnectionType.CommandLine)
            {
                ConnectionModel.CommandLine = string.Empty;
                return true;
            }
            
            // The non-short-circuit &= still calls every tab's OnBeforeOKClick after an earlier
            // one fails, so each tab runs its own check. One false from the base or from any tab
            // makes the result false.
            editors.ForEach(editor => retVal &= editor.ViewController.OnBeforeOKClick());
            if (!retVal)
            {
                return false;
            }

            return retVal;
        }

        /// <summary>
        /// If the base release refuses, no tab is released and false is returned. Otherwise each
        /// non-null tab controller is released, their results are ignored, and true is returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release()) { return false; }

            editors.ForEach(editor =>
            {
                var controller = editor.ViewController;
                if (controller == null) return;
                controller.Release();
            });

            return true;
        }
    }

    /// <summary>
    /// The registered name lets nibs create this view class. It has no outlets, so releasing
    /// designer outlets does nothing.
    /// </summary>
    [Register ("CmdGeneralTabView")]
    public class CmdGeneralTabView : Client.BaseView
    {
        public CmdGeneralTabView (IntPtr handle) : base (handle)
        {
			
        }
        
        [Export ("initWithCoder:")]
        public CmdGeneralTabView (NSCoder coder) : base (coder)
        {
        
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
