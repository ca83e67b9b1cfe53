/*
 * A macOS view that shows an ordered, editable list of SSH gateways through an NSArrayController,
 * with its layout loaded from a nib into topView. Callers fill it with LoadGateways and read the
 * current order back with GetGateways. LoadGateways wraps each gateway in an SSHGatewayModel while
 * it sits in the controller. Action bar buttons add, remove, edit and reorder entries. Their
 * enabled state is bound both to the view's own Enabled property and to the controller's
 * selection. Add and edit open SSHGatewayConfigurationViewController dialogs with the connection
 * stored by the last LoadGateways call.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SSHGatewayListView")]
    public class SSHGatewayListView : Client.BaseView
    {
        /// <summary>
        /// Stored by LoadGateways and handed to every add or edit dialog, so it stays null until
        /// LoadGateways has run.
        /// </summary>
        private Business.Connection _connection;

        private bool _enabled = true;

        public SSHGatewayListView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SSHGatewayListView(NSCoder coder) : base(coder)
        {
        }

        [Outlet]
        private Client.Controls.ActionBar actionBar { get; set; }

        [Outlet]
        private NSArrayController arrayController { get; set; }

        [Outlet]
        private NSView topView { get; set; }

        [Export("enabled")]
        private bool Enabled
        {
            get => _enabled;
            // The KVO change notifications around the field update let the buttons bound to
            // "enabled" refresh; setting _enabled directly would leave them stale.
            set
            {
                WillChangeValue("enabled");
                _enabled = value;
                DidChangeValue("enabled");
            }
        }

        public Business.SSHGateway[] GetGateways()
        {
            // ArrangedObjects gives the items in the order the controller presents them, which is
            // the order the move buttons change.
            var objects = this.arrayController.ArrangedObjects();

            // A null or empty arrangement yields an empty array, so callers never receive null.
            if (objects == null || objects.Length < 1)
                return new Business.SSHGateway[0];

            return objects.Cast<Client.Scaffolds.SSHGatewayModel>().Select(gw => gw.SSHGateway).ToArray();
        }

        public void LoadGateways(Business.SSHGateway[] gateways, Business.Connection connection)
        {
            // MutableCopy is needed so the controller can add, remove and insert items later; null
            // or empty input gets an empty mutable array instead.
            this.arrayController.Content = gateways != null && gateways.Length > 0
                ? NSArray.FromNSObjects(gateways.Select(gw => new Client.Scaffolds.SSHGatewayModel(gw)).ToArray()).MutableCopy()
                : new NSMutableArray();
            this._connection = connection;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Loading the nib with this view as owner connects the outlets, so it must come before
            // any use of topView or actionBar below.
            NSBundle.MainBundle.LoadNibNamed(nameof(SSHGatewayListView), this, out _);

            this.topView.TranslatesAutoresizingMaskIntoConstraints = false;
            this.AddSubview(this.topView);
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            // Pins all four edges of topView to this view with a multiplier of 1 and a constant of
            // 0, so the nib content always fills the view.
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });

            NSObjectExtensions.BindingOptions hasSelectionOptions = new NSObjectExtensions.BindingOptions()
            {
                ValueTransformer = new Client.HasSelectionTransformer()
            };

            NSObjectExtensions.BindingOptions hasSingleSelectionOptions = new NSObjectExtensions.BindingOptions()
            {
                ValueTransformer = new Client.HasSingleSelectionTransformer()
            };

            // Add depends only on Enabled, since adding needs no selection.
            this.actionBar.AddActionButton(this.buttonAdd_Click, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd)
                .Bind("enabled", this, "enabled");

            var removeButton = this.actionBar.AddActionButton(this.buttonRemove_Click, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
            removeButton.Bind("enabled", this, "enabled");
            // Cocoa ANDs the enabled, enabled2 and enabled3 bindings, so remove is active only
            // when the view is enabled and the selection check passes.
            removeButton.Bind("enabled2", this.arrayController, "selectedObjects", hasSelectionOptions);

            var editButton = this.actionBar.AddActionButton(this.buttonEdit_Click, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
            editButton.Bind("enabled", this, "enabled");
            editButton.Bind("enabled2", this.arrayController, "selectedObjects", hasSelectionOptions);
            // Edit and both move buttons also use the single-selection transformer, which matches
            // their handlers' check for exactly one selected object.
            editButton.Bind("enabled3", this.arrayController, "selectedObjects", hasSingleSelectionOptions);

            var moveUpButton = this.actionBar.AddActionButton(this.buttonMoveUp_Click, '▲', UIResources.butMoveUp);
            moveUpButton.Bind("enabled", this, "enabled");
            moveUpButton.Bind("enabled2", this.arrayController, "selectedObjects", hasSelectionOptions);
            moveUpButton.Bind("enabled3", this.arrayController, "selectedObjects", hasSingleSelectionOptions);

            var moveDownButton = this.actionBar.AddActionButton(this.buttonMoveDown_Click, '▼', UIResources.butMoveDown);
            moveDownButton.Bind("enabled", this, "enabled");
            moveDownButton.Bind("enabled2", this.arrayController, "selectedObjects", hasSelectionOptions);
            moveDownButton.Bind("enabled3", this.arrayController, "selectedObjects", hasSingleSelectionOptions);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            SSHGatewayConfigurationViewController gatewaysConfigurationViewController = new SSHGatewayConfigurationViewController(this._connection);

            try
            {
                // Any result other than Cancel counts as accepted. The finally block releases the
                // dialog controller even if showing it throws.
                if (gatewaysConfigurationViewController.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                    this.arrayController.AddObject(gatewaysConfigurationViewController.Gateway);
            }
            finally
            {
                gatewaysConfigurationViewController.Release();
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // Needs exactly one selected object, because double-clicks also land here and may come
            // with a multi-row selection.
            if (this.arrayController.SelectedObjects == null || this.arrayController.SelectedObjects.Length != 1)
                return;

            var currentModel = this.arrayController.SelectedObjects[0] as Client.Scaffolds.SSHGatewayModel;
            // The index is read before removal so the edited gateway returns to the same slot. For
            // example, editing item 2 of 4 removes it and inserts the result at 2.
            var selectionIndex = this.arrayController.SelectionIndex;

            if (currentModel == null)
                return;

            var viewController = new SSHGatewayConfigurationViewController(this._connection, currentModel.SSHGateway);

            try
            {
                if (viewController.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                {
                    this.arrayController.RemoveObject(currentModel);
                    this.arrayController.Insert(viewController.Gateway, (nint)selectionIndex);
                }
            }
            finally
            {
                viewController.Release();
            }
        }

        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            if (this.arrayController.SelectedObjects == null || this.arrayController.SelectedObjects.Length != 1)
                return;

            var gateway = this.arrayController.SelectedObjects[0] as Client.Scaffolds.SSHGatewayModel;
            var index = this.arrayController.SelectionIndex;

            // The last row cannot move down. With 3 items, index 2 returns at once, while index 1
            // is removed and reinserted at 2.
            if (index >= (this.arrayController.GetCount() - 1))
                return;

            this.arrayController.RemoveObject(gateway);
            this.arrayController.Insert(gateway, (nint)index + 1);
        }

        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            if (this.arrayController.SelectedObjects == null || this.arrayController.SelectedObjects.Length != 1)
                return;

            var gateway = this.arrayController.SelectedObjects[0] as Client.Scaffolds.SSHGatewayModel;
            var index = this.arrayController.SelectionIndex;

            // The first row cannot move up. Index 2 is removed and reinserted at 1.
            if (index <= 0)
                return;

            this.arrayController.RemoveObject(gateway);
            this.arrayController.Insert(gateway, (nint)index - 1);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (this.arrayController.SelectionIndexes == null || this.arrayController.SelectionIndexes.Count < 1)
                return;

            // Removes every selected row in one call, so unlike edit and move this works on a
            // multi-row selection.
            this.arrayController.Remove(this.arrayController.SelectionIndexes);
        }

        [Action("TableViewDoubleClick:")]
        void TableView_DoubleClick(Foundation.NSObject sender)
        {
            // Double-clicking a row runs the same path as the edit button, including its
            // single-selection check.
            buttonEdit_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Each outlet is disposed and then cleared. The null checks make a repeated call do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.actionBar != null)
            {
                this.actionBar.Dispose();
                this.actionBar = null;
            }

            if (this.arrayController != null)
            {
                this.arrayController.Dispose();
                this.arrayController = null;
            }

            if (this.topView != null)
            {
                this.topView.Dispose();
                this.topView = null;
            }
        }
    }
}
