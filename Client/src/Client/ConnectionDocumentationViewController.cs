/*
 * Builds a documentation settings form in code when the view loads, with three grid boxes:
 * documentation tab and type, external documentation service and URL, and the documentation title.
 * Every control is tied through Cocoa bindings to key paths under connectionModel, so the model is
 * read and written without any copy step in this class. Every control's enabled state is bound to
 * isEditable. The button beside the URL field expands variables in the stored URL for this
 * connection and opens the result in a browser.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using System.CodeDom.Compiler;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
    public class ConnectionDocumentationViewController : ConnectionModelViewController
    {
        /// <summary>
        /// Only this constructor sets editability; the handle and coder constructors leave it
        /// false, which disables every control through the enabled bindings.
        /// </summary>
        public ConnectionDocumentationViewController(ConnectionEngine engine, bool isEditable) : base(engine)
        {
            this.IsEditable = isEditable; 
        }

        public ConnectionDocumentationViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        public ConnectionDocumentationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Exported under the key "isEditable" so the enabled bindings can observe the property
        /// through key-value coding, even though the C# property is private.
        /// </summary>
        [Export("isEditable")]
        bool IsEditable { get; set; }

        public override void LoadView()
        {
            UIGrid grid = new UIGrid(this.Class.Name);

            UIBox box = grid.CreateBox(UIResources.lblDocumentation);

            var presentationTypeCell = new UIPopUpButtonCell(200);

            // The content binding supplies the objects, contentValues shows each object's text,
            // and selectedObject writes the chosen object back to the model. The other two popups
            // repeat this pattern with their own key paths.
            presentationTypeCell.NativeButton.Bind(new NSString("content"), this, "self.connectionModel.availableDocumentationTabs", null);
            presentationTypeCell.NativeButton.Bind(new NSString("contentValues"), this, "self.connectionModel.availableDocumentationTabs.text", null);
            presentationTypeCell.NativeButton.Bind(new NSString("selectedObject"), this, "self.connectionModel.selectedDocumentationTab", null);
            presentationTypeCell.NativeButton.Bind(new NSString("enabled"), this, "isEditable", null);

            box.CreateStandardRow(new UILabelCell(UIResources.lblShowDocumentationTab, 200, true), presentationTypeCell);

            var documentationTypeCell = new UIPopUpButtonCell(200);

            documentationTypeCell.NativeButton.Bind(new NSString("content"), this, "self.connectionModel.availableDocumentationTypes", null);
            documentationTypeCell.NativeButton.Bind(new NSString("contentValues"), this, "self.connectionModel.availableDocumentationTypes.text", null);
            documentationTypeCell.NativeButton.Bind(new NSString("selectedObject"), this, "self.connectionModel.selectedDocumentationType", null);
            documentationTypeCell.NativeButton.Bind(new NSString("enabled"), this, "isEditable", null);

            box.CreateStandardRow(new UILabelCell(UIResources.lblDocumentationType, 200, true), documentationTypeCell);

            UIBox boxExt = grid.CreateBox(UIResources.gbExternalDocumentation);

            var extDocumentationTypeCell = new UIPopUpButtonCell(200);

            extDocumentationTypeCell.NativeButton.Bind(new NSString("content"), this, "self.connectionModel.availableExternalDocumentationType", null);
            extDocumentationTypeCell.NativeButton.Bind(new NSString("contentValues"), this, "self.connectionModel.availableExternalDocumentationType.text", null);
            extDocumentationTypeCell.NativeButton.Bind(new NSString("selectedObject"), this, "self.connectionModel.selectedExternalDocumentationType", null);
            extDocumentationTypeCell.NativeButton.Bind(new NSString("enabled"), this, "isEditable", null);

            boxExt.CreateStandardRow(new UILabelCell(UIResources.lblServiceType, 200, true), extDocumentationTypeCell);

            var confluenceDocumentationUrlCell = new UITextFieldCell(200)
            {
                RightPadding = 1,
            };

            // ContinuouslyUpdatesValue pushes every keystroke into the model instead of waiting
            // for editing to end, so the URL button reads the current text even while the field
            // still has focus.
            confluenceDocumentationUrlCell.NativeTextField.Bind(new NSString("value"), this, "self.connectionModel.confluenceDocumentationUrl", new BindingOptions() { ContinuouslyUpdatesValue = true });
            confluenceDocumentationUrlCell.NativeTextField.Bind(new NSString("enabled"), this, "isEditable", null);

            // The button sits in the same row as the URL field and uses the same editability
            // binding as the field.
            var confluenceDocumentationUrlActionCell = new UIButtonCell(Resources.URLTemplate, true);
            confluenceDocumentationUrlActionCell.NativeButton.Bind(new NSString("enabled"), this, "isEditable", null);
            confluenceDocumentationUrlActionCell.Activated += NavigateConfluence_Click;
            boxExt.CreateStandardRow(new UILabelCell(UIResources.lblServerUrl, 200, true), confluenceDocumentationUrlCell, confluenceDocumentationUrlActionCell);

            UIBox boxSettings = grid.CreateBox(UIResources.lblSettings);
            var documentationTitleCell = new UITextFieldCell(200);

            documentationTitleCell.NativeTextField.Bind(new NSString("value"), this, "self.connectionModel.documentationTitle", new BindingOptions() { ContinuouslyUpdatesValue = true });
            documentationTitleCell.NativeTextField.Bind(new NSString("enabled"), this, "isEditable", null);

            boxSettings.CreateStandardRow(new UILabelCell(UIResources.lblDocumentationTitle, 200, true), documentationTitleCell);

            // The root view is created at 600 by 300 first, because the grid is then embedded
            // under this.View.
            this.LoadView(new CGRect(0, 0, 600, 300));
            grid.EmbedUnder(this.View);
        }

        void NavigateConfluence_Click(object sender, EventArgs e)
        {
            // Variables in the stored URL are replaced for this connection before the browser
            // opens, so the browser receives the expanded address rather than the template.
            var url = VariableManager.ReplaceVariables(Engine, ConnectionModel.ConfluenceDocumentationUrl, ConnectionModel.Connection, 0, true, false);
            WebBrowserService.OpenBrowser(url);
        }
    }
}
