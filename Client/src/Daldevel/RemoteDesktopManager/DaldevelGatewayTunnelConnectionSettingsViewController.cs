/*
 * Edits a gateway tunnel connection: a list of JetsocatListener entries and a list of JmuxRule
 * allow rules. Each list is held in a SortableBindingList and mirrored into an NSArrayController
 * as model wrappers for display. AwakeFromNib wires the action bar buttons, loads both lists from
 * the connection and starts watching the connection's VPN application. Every add, edit or delete
 * goes through a sheet or a confirmation, changes the C# list, rebuilds the matching controller's
 * content and, except after a rule edit, refreshes control state. The C# lists are what get saved:
 * OnBeforeOKClick validates them through CanSaveFromControls and writes them back, clearing the
 * allow rules when no listener lacks a target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(DaldevelGatewayTunnelConnectionTypeDescriptor))]
    [Register("DaldevelGatewayTunnelConnectionSettingsViewController")]
    public class DaldevelGatewayTunnelConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Working copies of the connection's allow rules and listeners; every edit changes these
        /// lists, and they reach the connection only through SaveConnectionFromControls.
        /// </summary>
        private readonly SortableBindingList<JmuxRule> allowRules = new SortableBindingList<JmuxRule>();
        private readonly SortableBindingList<JetsocatListener> listeners = new SortableBindingList<JetsocatListener>();

        /// <summary>
        /// Backing fields for the key-value-observed properties below; they are set only through
        /// those setters so that bound controls get notified.
        /// </summary>
        private bool allowRulesEnabled;
        private NSImage validImage;
        private string validText;

        public DaldevelGatewayTunnelConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DaldevelGatewayTunnelConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public DaldevelGatewayTunnelConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor, "DaldevelGatewayTunnelConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        public new DaldevelGatewayTunnelConnectionSettingsView View => (DaldevelGatewayTunnelConnectionSettingsView)base.View;

        /// <summary>
        /// Exported under the key the rule buttons bind to in AwakeFromNib; the
        /// WillChangeValue/DidChangeValue pair around the assignment is what lets those bindings
        /// pick up the new value.
        /// </summary>
        [Export("allowRulesEnabled")]
        private bool AllowRulesEnabled
        {
            get => allowRulesEnabled;
            set
            {
                WillChangeValue("allowRulesEnabled");
                allowRulesEnabled = value;
                DidChangeValue("allowRulesEnabled");
            }
        }

        /// <summary>
        /// True when any listener has a null or empty Target. Example: one listener with a target
        /// and one with an empty target gives true; with only targeted listeners it is false, so
        /// the rule buttons turn off and the rules are dropped on save.
        /// </summary>
        private bool EnableAllowRules => listeners.Any(x => string.IsNullOrEmpty(x.Target));

        /// <summary>
        /// Reads the cached VPNApplication, which AwakeFromNib and SetControlStates refresh from
        /// the connection.
        /// </summary>
        private bool IsDaldevelGatewayVPN => VPNApplication == VPNApplication.DaldevelGateway;

        /// <summary>
        /// Status image and text bound in the view next to the VPN check; SetControlStates always
        /// sets both together.
        /// </summary>
        [Export("validImage")]
        private NSImage ValidImage
        {
            get => validImage;
            set { WillChangeValue("validImage"); validImage = value; DidChangeValue("validImage"); }
        }

        [Export("validText")]
        private string ValidText
        {
            get => validText;
            set { WillChangeValue("validText"); validText = value; DidChangeValue("validText"); }
        }

        private VPNApplication VPNApplication { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Only a warning: the view still loads and its buttons are still wired when the data
            // source reports the gateway as unsupported.
            if (!EngineCurrencyManager.DataSourceEngine.DataSource.DaldevelGateway.IsSupported)
            {
                UIManager.ShowWarningMessage(MsgResources.DaldevelGatewayIsNotSupported);
            }

            // The add listener button has no bindings. Edit and delete carry several enabled
            // bindings (enabled, enabled2), which AppKit combines with a logical AND, so they need
            // both isEditable and a selection, which HasSelectionTransformer turns into a boolean.
            abListeners.AddActionButton(AddListener, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
            var btnAbListenersEdit = abListeners.AddActionButton(EditListener, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
            btnAbListenersEdit.Bind(new NSString("enabled"), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
            btnAbListenersEdit.Bind(new NSString("enabled2"), acListeners, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            var btnAbListenersDelete = abListeners.AddActionButton(DeleteListener, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
            btnAbListenersDelete.Bind(new NSString("enabled"), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
            btnAbListenersDelete.Bind(new NSString("enabled2"), acListeners, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // The add rule button depends only on allowRulesEnabled, while rule edit and delete
            // also need isEditable and a selection. All rule actions are therefore off while every
            // listener has a target.
            var btnAbRulesAdd = abRules.AddActionButton(AddRule, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
            btnAbRulesAdd.Bind(new NSString("enabled"), this, "allowRulesEnabled", ObjectHelper.NSDictionaryEmpty);
            var btnAbRulesEdit = abRules.AddActionButton(EditRule, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
            btnAbRulesEdit.Bind(new NSString("enabled"), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
            btnAbRulesEdit.Bind(new NSString("enabled2"), acRules, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            btnAbRulesEdit.Bind(new NSString("enabled3"), this, "allowRulesEnabled", ObjectHelper.NSDictionaryEmpty);
            var btnAbRulesRemove = abRules.AddActionButton(DeleteRule, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
            btnAbRulesRemove.Bind(new NSString("enabled"), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
            btnAbRulesRemove.Bind(new NSString("enabled2"), acRules, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            btnAbRulesRemove.Bind(new NSString("enabled3"), this, "allowRulesEnabled", ObjectHelper.NSDictionaryEmpty);

            // Cached before the lists load so that CanSaveFromControls sees the connection's VPN
            // application even before any change notification arrives.
            VPNApplication = ConnectionModel.Connection.VPN.Application;

            // Listeners are copied into the local list, then wrapped one model per listener and
            // handed to the controller as a mutable array.
            listeners.Clear();
            listeners.AddRange(ConnectionModel.Connection.DaldevelGatewayTunnel.Listeners);
            acListeners.Content = NSArray.FromNSObjects(listeners.Select(g => new JetsocatListenerModel(Engine, g)).ToArray()).MutableCopy();

            allowRules.Clear();
            allowRules.AddRange(ConnectionModel.Connection.DaldevelGatewayTunnel.AllowRules);
            acRules.Content = NSArray.FromNSObjects(allowRules.Select(g => new JmuxRuleModel(Engine, g)).ToArray()).MutableCopy();

            // Reruns SetControlStates whenever the VPN application on the connection model
            // changes, so the status text and icon follow that choice while the view is open.
            ObservingHandler.StartObserving(ConnectionModel.VPN, "application", NSKeyValueObservingOptions.New, SetControlStates);

            // Initial pass is needed because only the New option is requested, so the observer
            // reports later changes but not the starting value.
            SetControlStates();
        }

        /// <summary>
        /// Checks the working lists in order. First there must be at least one listener. If every
        /// listener lacks a target, at least one allow rule is needed. Finally, when the VPN
        /// application is not the gateway, a yes/no prompt lets the user continue anyway. Each
        /// failure shows its message and returns false; for example, a single listener with an
        /// empty target and no rules fails the second check.
        /// </summary>
        public bool CanSaveFromControls(Connection connection)
        {
            if (!listeners.Any())
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustAddAtLeastOneListener, null, null);
                return false;
            }
            else if (listeners.All(x => string.IsNullOrEmpty(x.Target)) && !allowRules.Any())
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustAddAtLeastOneTargetOrAllowRule, null, null);
                return false;
            }

            if (!IsDaldevelGatewayVPN)
            {
                if (UIManager.ShowYesNoWarningMessage(MsgResources.TheConnectionVPNMustBeDaldevelGatewayDoYouWishToContinue) != System.Windows.Forms.DialogResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The base check runs first, and the lists are validated and written to the connection
        /// only after it passes; a false from either step is returned as is.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!SaveConnectionFromControls())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the listener editor as a sheet on an empty listener. Only an OK result appends it,
        /// rebuilds the listeners controller and refreshes state, since the new listener may change
        /// whether allow rules are enabled.
        /// </summary>
        private void AddListener(object sender, EventArgs args)
        {
            var controller = new EditJetsocatListenerViewController(Engine, JetsocatListener.Empty());

            try
            {
                if (DialogHelper.RunSheetForController(controller, true) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var listener = controller.Listener;
                listeners.Add(listener);
                // The controller is emptied before the rebuilt wrapper array is assigned; the list
                // stays the source of the data and the wrappers are recreated from it each time.
                acListeners.Content = new NSMutableArray();
                acListeners.Content = NSArray.FromNSObjects(listeners.Select(g => new JetsocatListenerModel(Engine, g)).ToArray()).MutableCopy();
                SetControlStates();
            }
            finally
            {
                // Runs on the OK path and on the cancel path alike, so the editor controller is
                // released whichever way the sheet closes.
                controller.Release();
            }
        }

        /// <summary>
        /// Same flow as AddListener, starting from a new JmuxRule and rebuilding the rules
        /// controller.
        /// </summary>
        private void AddRule(object sender, EventArgs args)
        {
            var controller = new EditJmuxRuleViewController(Engine, new JmuxRule());

            try
            {
                if (DialogHelper.RunSheetForController(controller, true) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var rule = controller.Rule;
                allowRules.Add(rule);
                acRules.Content = new NSMutableArray();
                acRules.Content = NSArray.FromNSObjects(allowRules.Select(g => new JmuxRuleModel(Engine, g)).ToArray()).MutableCopy();
                SetControlStates();
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Returns the first selected wrapper, or null when nothing is selected or the object is
        /// not a JetsocatListenerModel; with several rows selected only the first is used.
        /// </summary>
        private JetsocatListenerModel CurrentListener()
        {
            if (acListeners.SelectedObjects.Length < 1)
            {
                return null;
            }
            else
            {
                return acListeners.SelectedObjects[0] as JetsocatListenerModel;
            }
        }

        /// <summary>
        /// Rule counterpart of CurrentListener, with the same null and first-selection rules.
        /// </summary>
        private JmuxRuleModel CurrentRule()
        {
            if (acRules.SelectedObjects.Length < 1)
            {
                return null;
            }
            else
            {
                return acRules.SelectedObjects[0] as JmuxRuleModel;
            }
        }

        /// <summary>
        /// Deletes only the first selected listener, after a yes/no confirmation, and then
        /// refreshes state because the removal can change whether allow rules are enabled.
        /// </summary>
        private void DeleteListener(object sender, EventArgs args)
        {
            var model = CurrentListener();

            if (model is null)
            {
                return;
            }

            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // The entry is removed from the list, not from the controller, because the controller
            // content is rebuilt from the list right after.
            listeners.Remove(model.Listener);
            acListeners.Content = new NSMutableArray();
            acListeners.Content = NSArray.FromNSObjects(listeners.Select(g => new JetsocatListenerModel(Engine, g)).ToArray()).MutableCopy();
            SetControlStates();
        }

        private void DeleteRule(object sender, EventArgs args)
        {
            var model = CurrentRule();

            if (model is null)
            {
                return;
            }

            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            allowRules.Remove(model.Rule);
            acRules.Content = new NSMutableArray();
            acRules.Content = NSArray.FromNSObjects(allowRules.Select(g => new JmuxRuleModel(Engine, g)).ToArray()).MutableCopy();
            SetControlStates();
        }

        /// <summary>
        /// Runs the editor on the selected listener; on OK the returned listener takes the old
        /// one's place at the same index, so the list order is kept.
        /// </summary>
        private void EditListener(object sender, EventArgs args)
        {
            var model = CurrentListener();

            if (model is null)
            {
                return;
            }

            var controller = new EditJetsocatListenerViewController(Engine, model.Listener);

            try
            {
                if (DialogHelper.RunSheetForController(controller, true) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var listener = controller.Listener;
                var idx = listeners.IndexOf(model.Listener);
                listeners.RemoveAt(idx);
                listeners.Insert(idx, listener);
                acListeners.Content = new NSMutableArray();
                acListeners.Content = NSArray.FromNSObjects(listeners.Select(g => new JetsocatListenerModel(Engine, g)).ToArray()).MutableCopy();
                SetControlStates();
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Rule counterpart of EditListener, reached from the edit button or a double-click in the
        /// rules table.
        /// </summary>
        private void EditRule(object sender, EventArgs args)
        {
            var model = CurrentRule();

            if (model is null)
            {
                return;
            }

            var controller = new EditJmuxRuleViewController(Engine, model.Rule);

            try
            {
                if (DialogHelper.RunSheetForController(controller, true) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var rule = controller.Rule;
                var idx = allowRules.IndexOf(model.Rule);
                allowRules.RemoveAt(idx);
                allowRules.Insert(idx, rule);
                acRules.Content = new NSMutableArray();
                acRules.Content = NSArray.FromNSObjects(allowRules.Select(g => new JmuxRuleModel(Engine, g)).ToArray()).MutableCopy();
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Writes to the connection only after validation passes. The listeners are stored first.
        /// When no listener lacks a target, the rules are cleared before being stored, so the
        /// connection ends with an empty rule array rather than the rules the view had disabled.
        /// </summary>
        private bool SaveConnectionFromControls()
        {
            if (!CanSaveFromControls(ConnectionModel.Connection))
            {
                return false;
            }

            ConnectionModel.Connection.DaldevelGatewayTunnel.Listeners = listeners.ToArray();

            if (!EnableAllowRules)
            {
                allowRules.Clear();
            }

            ConnectionModel.Connection.DaldevelGatewayTunnel.AllowRules = allowRules.ToArray();

            return true;
        }

        /// <summary>
        /// Rereads the VPN application from the connection and recomputes whether rule actions are
        /// enabled. It then sets the bound status: the gateway name with a success icon when the
        /// VPN application is the gateway, otherwise an explanatory message with a failure icon.
        /// </summary>
        private void SetControlStates()
        {
            VPNApplication = ConnectionModel.Connection.VPN.Application;
            AllowRulesEnabled = EnableAllowRules;

            if (IsDaldevelGatewayVPN)
            {
                ValidText = BusinessResources.ConnectionType_DaldevelGateway;
                ValidImage = (NSImage)ImageResources.StatusSuccessSmall;
            }
            else
            {
                ValidText = MsgResources.DaldevelGatewayMustBeConfiguredOnTheConnection;
                ValidImage = (NSImage)ImageResources.StatusFailSmall;
            }
        }

        [Outlet]
        private ActionBar abListeners { get; set; }

        [Outlet]
        private ActionBar abRules { get; set; }

        [Outlet]
        private NSArrayController acListeners { get; set; }

        [Outlet]
        private NSArrayController acRules { get; set; }

        [Outlet]
        private NSOutlineView tabListeners { get; set; }

        [Outlet]
        private NSOutlineView tabRules { get; set; }

        /// <summary>
        /// Double-clicks call the same edit handlers as the buttons, which return without doing
        /// anything when no row is selected.
        /// </summary>
        [Action("ListenersDoubleClick:")]
        private void ListenersDoubleClick(NSObject sender)
        {
            EditListener(this, EventArgs.Empty);
        }

        [Action("RulesDoubleClick:")]
        private void RulesDoubleClick(NSObject sender)
        {
            EditRule(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disposes each outlet and clears its property; the null checks make a second call do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (abListeners != null)
            {
                abListeners.Dispose();
                abListeners = null;
            }

            if (abRules != null)
            {
                abRules.Dispose();
                abRules = null;
            }

            if (acListeners != null)
            {
                acListeners.Dispose();
                acListeners = null;
            }

            if (acRules != null)
            {
                acRules.Dispose();
                acRules = null;
            }

            if (tabListeners != null)
            {
                tabListeners.Dispose();
                tabListeners = null;
            }

            if (tabRules != null)
            {
                tabRules.Dispose();
                tabRules = null;
            }
        }
    }
}
