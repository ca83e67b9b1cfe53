/*
 * Shows and edits a root connection's documentation settings: the default template type, the
 * chosen template, the title, the documentation type and one style sheet. LoadView lays out the
 * controls with UIGrid and ties most of them to the connection model through Cocoa bindings, so
 * those values update without extra code. ViewDidLoad copies the first style sheet into a field
 * and starts observing the template type, whose changes show or hide the template row. Templates
 * are edited in a sheet and written to the root at once. The style sheet is edited into the field
 * and only written back in ViewWillDisappear.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    public class RootDocumentationViewController : ConnectionModelViewController
    {
        /// <summary>
        /// Working copy of the single style sheet edited here; null means none, and
        /// ViewWillDisappear stores it on the root.
        /// </summary>
        private HandbookStyleSheet handbookStyleSheet;

        /// <summary>
        /// Kept so SetControlStates can show or hide the template row after layout.
        /// </summary>
        private UIRow templateRow;

        /// <summary>
        /// Set only once the observer is added, so Release removes it at most once and never
        /// removes an observer that was never added.
        /// </summary>
        private bool observingTemplateType;

        public RootDocumentationViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        public RootDocumentationViewController(ObjCRuntime.NativeHandle handle)
            : base(handle)
        {
        }

        public RootDocumentationViewController(NSCoder coder)
            : base(coder)
        {
        }

        public override void LoadView()
        {
            var uigrid = new UIGrid(this.Class.Name);

            var groupDocumentation = uigrid.CreateBox(UIResources.lblDocumentation);

            UIPopUpButtonCell defaultTemplateCell = new UIPopUpButtonCell(200f);
            // content supplies the popup's objects, contentValues the text shown for each, and
            // selectedObject two-way binds the choice to the model.
            defaultTemplateCell.NativeButton.Bind("content", this, "self.connectionModel.root.availableHandbookTemplateTypes");
            defaultTemplateCell.NativeButton.Bind("contentValues", this, "self.connectionModel.root.availableHandbookTemplateTypes.text");
            defaultTemplateCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.root.templateType");

            groupDocumentation.CreateStandardRow(
                new UILabelCell(UIResources.lblDefaultTemplate, 200f, true),
                defaultTemplateCell
            );

            UIPopUpButtonCell templateCell = new UIPopUpButtonCell(200f);
            templateCell.NativeButton.Bind("content", this, "self.connectionModel.root.handbookTemplates");
            templateCell.NativeButton.Bind("contentValues", this, "self.connectionModel.root.handbookTemplates.name");
            templateCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.root.selectedTemplate");

            templateRow = groupDocumentation.CreateStandardRow(
                new UILabelCell(UIResources.lblTemplate, 200f, true),
                templateCell
            );

            var manageTemplateCell = new UIButtonCell(UIResources.butManageDocumentationTemplates, 200f, false);
            manageTemplateCell.Activated += ManageTemplatesClick;

            groupDocumentation.CreateStandardRow(
                new UISpaceCell(200f),
                manageTemplateCell
            );

            var titleCell = new UITextFieldCell(200f);
            // Pushes each keystroke to the model instead of waiting for editing to end.
            titleCell.NativeTextField.Bind("value", this, "self.connectionModel.documentationTitle", new BindingOptions { ContinuouslyUpdatesValue = true });

            groupDocumentation.CreateStandardRow(
                new UILabelCell(UIResources.lblDocumentationTitle, 200f, true),
                titleCell
            );

            UIPopUpButtonCell typeCell = new UIPopUpButtonCell(200f);
            typeCell.NativeButton.Bind("content", this, "self.connectionModel.availableDocumentationTypes");
            typeCell.NativeButton.Bind("contentValues", this, "self.connectionModel.availableDocumentationTypes.text");
            typeCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.selectedDocumentationType");

            groupDocumentation.CreateStandardRow(
                new UILabelCell(UIResources.lblDocumentationType, 200f, true),
                typeCell
            );

            var groupStyleSheet = uigrid.CreateBox(UIResources.gbDocumentationStyleSheet);

            var styleSheetCell = new UIButtonCell(UIResources.butDocumentationStyleSheet, 200f, false);
            styleSheetCell.Activated += StyleSheetClick;

            groupStyleSheet.CreateStandardRow(
                new UISpaceCell(200f),
                styleSheetCell
            );

            // Gives the controller its own 600 by 300 view before the grid is embedded under
            // this.View.
            LoadView(new CoreGraphics.CGRect(0, 0, 600, 300));

            uigrid.EmbedUnder(this.View, null, null);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, nint context)
        {
            // Only the template type key path is acted on; other notifications are ignored.
            if ((string)keyPath == "self.connectionModel.root.templateType")
            {
                SetControlStates();
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Only the first style sheet is taken, so if the root held several, ViewWillDisappear
            // leaves just this one.
            if (this.ConnectionModel.Connection.Root.HandbookStyleSheets != null && this.ConnectionModel.Connection.Root.HandbookStyleSheets.Length > 0)
            {
                this.handbookStyleSheet = this.ConnectionModel.Connection.Root.HandbookStyleSheets[0];
            }

            // Registered after LoadView has run, so templateRow is already set when
            // SetControlStates runs here or from ObserveValue.
            this.AddObserver(this, new NSString("self.connectionModel.root.templateType"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.observingTemplateType = true;
            this.SetControlStates();
        }

        public override bool Release()
        {
            // When the base refuses the release, the observer stays registered.
            if (!base.Release())
            {
                return false;
            }

            if (this.observingTemplateType)
            {
                this.observingTemplateType = false;
                this.RemoveObserver(this, new NSString("self.connectionModel.root.templateType"));
            }

            return true;
        }

        public override void ViewWillDisappear()
        {
            // No style sheet is stored as null rather than an empty array.
            if (handbookStyleSheet == null)
            {
                this.ConnectionModel.Connection.Root.HandbookStyleSheets = null;
            }
            else
            {
                this.ConnectionModel.Connection.Root.HandbookStyleSheets = new HandbookStyleSheet[] { this.handbookStyleSheet };
            }
        }

        private void ManageTemplatesClick(object sender, EventArgs e)
        {
            ConnectionHandbookTemplatesViewController vc = new Daldevel.RemoteDesktopManager.ConnectionHandbookTemplatesViewController
                (this.ConnectionModel.Connection.Root.HandbookTemplates);

            var result = Daldevel.RemoteDesktopManager.DialogHelper.RunSheetForController(vc, true);

            // Any result other than OK leaves the root's templates untouched.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // An empty template list is stored as null, matching the style sheet handling.
            if (vc.Templates.Length == 0)
            {
                this.ConnectionModel.Connection.Root.HandbookTemplates = null;
            }
            else
            {
                this.ConnectionModel.Connection.Root.HandbookTemplates = vc.Templates;
            }

            // Also replaces the model's wrapper, whose handbookTemplates key path feeds the
            // template popup, so the popup lists the edited templates.
            this.ConnectionModel.Root.HandbookTemplates = vc.TemplatesMacWrapper;
        }

        private void SetControlStates()
        {
            // The row is shown only for the Template type; any other type hides it.
            this.templateRow.Visible = (this.ConnectionModel.Connection.Root.HandbookTemplateType == Daldevel.RemoteDesktopManager.HandbookTemplateType.Template);
        }

        private void StyleSheetClick(object sender, EventArgs e)
        {
            // With no style sheet, the editor opens on an empty string.
            string stylesheetString = string.Empty;

            if (handbookStyleSheet != null)
            {
                stylesheetString = this.handbookStyleSheet.Data;
            }

            StyleSheetEditorViewController vc = new Daldevel.RemoteDesktopManager.StyleSheetEditorViewController(stylesheetString);

            var result = Daldevel.RemoteDesktopManager.DialogHelper.RunSheetForController(vc, true);

            // On OK a missing style sheet is created with the name "stylesheet" before the edited
            // data is stored; the root changes only later, in ViewWillDisappear.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                if (handbookStyleSheet == null)
                {
                    this.handbookStyleSheet = new HandbookStyleSheet();
                    this.handbookStyleSheet.Name = "stylesheet";
                }

                handbookStyleSheet.Data = vc.Data;
            }

            // Ignore discards the style sheet, so the root's list becomes null when the view
            // disappears; other results keep the field as it was.
            if (result == System.Windows.Forms.DialogResult.Ignore)
            {
                handbookStyleSheet = null;
            }
        }
    }
}
