/*
 * Shows the keys held by the key agent in a list and lets the user start or stop the agent and
 * add, remove or clear keys. AwakeFromNib builds the action bar and binds each button's enabled
 * state to one of two KVO-exported flags, isAgentRunning or isKeySelected. SetControlStates
 * recomputes both flags from KeyAgentManager and CurrentSshKeys. Each button handler calls
 * KeyAgentManager, then RefreshKeys rebuilds the array controller's content and SetControlStates
 * resets the flags. Through the bindings, the flags then enable or disable the buttons.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using CoreGraphics;
using Client.Managers;
using Daldevel.Protocols;
using static Daldevel.Protocols.DAgent;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("KeyAgentManagerViewController")]
    public partial class KeyAgentManagerViewController : BaseViewController
    {
        /// <summary>
        /// Backing fields for the exported properties below; write them only through the properties
        /// so the bound buttons are notified.
        /// </summary>
        private bool isAgentRunning;
        private bool isKeySelected;

        public KeyAgentManagerViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public KeyAgentManagerViewController(NSCoder coder)
            : base(coder)
        {
        }

        public KeyAgentManagerViewController(ConnectionEngine engine) : base(engine, "KeyAgentManagerView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The setter wraps the write in WillChangeValue/DidChangeValue with the exported key, so
        /// bindings on "isAgentRunning" see every change; assigning the field directly would leave
        /// the buttons in their old state.
        /// </summary>
        [Export("isAgentRunning")]
        public bool IsAgentRunning
        {
            get => this.isAgentRunning;
            set
            {
                this.WillChangeValue("isAgentRunning");
                this.isAgentRunning = value;
                this.DidChangeValue("isAgentRunning");
            }
        }

        /// <summary>
        /// Same KVO pattern as IsAgentRunning; only the remove-key button is bound to this flag.
        /// </summary>
        [Export("isKeySelected")]
        public bool IsKeySelected
        {
            get => this.isKeySelected;
            set
            {
                this.WillChangeValue("isKeySelected");
                this.isKeySelected = value;
                this.DidChangeValue("isKeySelected");
            }
        }

        [Outlet] 
        private ActionBar keyAgentActionBar { get; set; }
        [Outlet] 
        private NSArrayController keyAgentArrayController { get; set; }
        [Outlet]
        private HeaderView keyAgentHeaderView { get; set; }

        /// <summary>
        /// Direct cast of the base view, so it throws if the nib's view is of another type.
        /// </summary>
        public new KeyAgentManagerView View => (KeyAgentManagerView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Reset before the bindings below are made; the real value is set by SetControlStates
            // at the end of this method.
            this.IsAgentRunning = false;

            keyAgentHeaderView.Title = UIResources.gbKeysManagement;
            keyAgentHeaderView.Image = ImageResources.DashboardKeyAgentManagerLarge;

            // When shown in a dialog, the Cancel button is hidden and the OK button is relabeled
            // Cancel, so one button remains to close it.
            if (this.DialogHost != null)
            {
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.lblCancel;
            }
            
            var butStartAgent = this.keyAgentActionBar.AddActionButton(this.StartAgent,
                NSImage.ImageNamed(NSImageName.GoRightTemplate),
                UIResources.butStartAgent);
            // The negate transformer inverts the flag: with isAgentRunning true, Start is disabled
            // while Stop, Add, Remove all and Refresh are enabled; with it false, only Start of
            // these is enabled.
            butStartAgent.Bind(NSObjectExtensions.BindingNames.Enabled, this, "isAgentRunning", new BindingOptions() {ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName});

            var butStopAgent = this.keyAgentActionBar.AddActionButton(this.StopAgent,
                Resources.StopServiceTemplate,
                UIResources.butStopAgent);
            butStopAgent.Bind(NSObjectExtensions.BindingNames.Enabled, this, "isAgentRunning");

            var butAddKey = this.keyAgentActionBar.AddActionButton(AddKey,
                NSImage.ImageNamed(NSImageName.AddTemplate),
                UIResources.lblAddKey);
            butAddKey.Bind(NSObjectExtensions.BindingNames.Enabled, this, "isAgentRunning");

            var butRemoveKey = this.keyAgentActionBar.AddActionButton(RemoveKey,
                NSImage.ImageNamed(NSImageName.RemoveTemplate), 
                UIResources.butRemoveKey);
            // Remove follows the selection rather than the agent state.
            butRemoveKey.Bind(NSObjectExtensions.BindingNames.Enabled, this, "isKeySelected");

            var butRemoveAllKeys = this.keyAgentActionBar.AddActionButton(RemoveAllKey,
                NSImage.ImageNamed(NSImageName.StopProgressFreestandingTemplate),
                UIResources.butRemoveAllKeys);
            butRemoveAllKeys.Bind(NSObjectExtensions.BindingNames.Enabled, this, "isAgentRunning");

            var butRefresh = this.keyAgentActionBar.AddActionButton(RefreshKeys,
                NSImage.ImageNamed(NSImageName.RefreshTemplate),
                UIResources.lblRefresh);
            butRefresh.Bind(NSObjectExtensions.BindingNames.Enabled, this, "isAgentRunning");

            // Recomputes both flags whenever the list selection changes; without this, selecting a
            // row would not update IsKeySelected and Remove would keep its previous state.
            this.ObservingHandler.StartObserving(keyAgentArrayController, "selectionIndexes", NSKeyValueObservingOptions.New, SetControlStates);

            // Fills the list, which also sets both flags; the SetControlStates call after it
            // repeats that update.
            this.RefreshKeys();
    
            this.SetControlStates();
        }

        /// <summary>
        /// Warns and stops when KeyAgentManager reports that the agent is not running.
        /// </summary>
        private void AddKey(object sender, EventArgs eventArgs)
        {
            if (!KeyAgentManager.IsRunning)
            {
                UIManager.ShowWarningMessage(MsgResources.TheKeyAgentIsntRunning);
                return;
            }

            string fileName = string.Empty;
            // fileName is read right after this call, so the choice is used only if the callback
            // has run before ShowOpenPanel returns; a cancelled or empty selection leaves it empty
            // and the method returns. Only the first chosen file is added.
            Kernel.UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, true, (filenames) =>
            {
                if (filenames != null && filenames.Length > 0)
                    fileName = filenames[0];
            }, false, true);

            if (string.IsNullOrEmpty(fileName))
                return;

            KeyAgentManager.AddKeyFromFile(fileName, true, null, false);

            this.RefreshKeys();
            this.SetControlStates();
        }

        /// <summary>
        /// Action-bar overload; forwards to the parameterless RefreshKeys.
        /// </summary>
        private void RefreshKeys(object sender, EventArgs eventArgs)
        {
            this.RefreshKeys();
        }

        /// <summary>
        /// When DAgent is not running, keys is null and the content becomes an empty mutable array,
        /// clearing the list; otherwise each key is wrapped in a DAgentKeyItemModel so the array
        /// controller can bind to it. Both branches give the controller a mutable array.
        /// </summary>
        private void RefreshKeys()
        {
            var keys = DAgent.IsRunning ? KeyAgentManager.GetAllKeys() : null;

            this.keyAgentArrayController.Content = keys != null ? NSArray.FromNSObjects(keys.Select(key => new DAgentKeyItemModel(key)).ToArray()).MutableCopy() : new NSMutableArray();
            
            this.SetControlStates();
        }

        /// <summary>
        /// Clears every key from the agent, after the same running check as AddKey.
        /// </summary>
        private void RemoveAllKey(object sender, EventArgs eventArgs)
        {
            if (!KeyAgentManager.IsRunning)
            {
                UIManager.ShowWarningMessage(MsgResources.TheKeyAgentIsntRunning);
                return;
            }

            KeyAgentManager.RemoveAllKeys();

            this.RefreshKeys();
            this.SetControlStates();
        }

        private void RemoveKey(object sender, EventArgs eventArgs)
        {
            if (!KeyAgentManager.IsRunning)
            {
                UIManager.ShowWarningMessage(MsgResources.TheKeyAgentIsntRunning);
                return;
            }

            // Sends only the selected keys; with no selection, nothing is removed and the list is
            // not refreshed.
            var keys = this.CurrentSshKeys;
            if (keys.IsNullOrEmpty())
                return;

            KeyAgentManager.RemoveKeys(keys);

            this.RefreshKeys();
            this.SetControlStates();
        }

        /// <summary>
        /// Both flags are read fresh on each call; the property setters then update the bound
        /// buttons.
        /// </summary>
        private void SetControlStates()
        {
            this.IsAgentRunning = KeyAgentManager.IsRunning;
            this.IsKeySelected = this.CurrentSshKeys.Any();
        }

        /// <summary>
        /// Passes this controller's Engine, then reloads the list and flags so the buttons follow
        /// whatever state KeyAgentManager reports afterwards.
        /// </summary>
        private void StartAgent(object sender, EventArgs eventArgs)
        {
            KeyAgentManager.StartAgent(this.Engine);

            this.RefreshKeys();
            this.SetControlStates();
        }

        /// <summary>
        /// Same follow-up as StartAgent: the list and flags are recomputed after the stop.
        /// </summary>
        private void StopAgent(object sender, EventArgs eventArgs)
        {
            KeyAgentManager.StopAgent();

            this.RefreshKeys();
            this.SetControlStates();
        }

        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks let a repeated call skip
        /// outlets already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.keyAgentActionBar != null)
            {
                this.keyAgentActionBar.Dispose();
                this.keyAgentActionBar = null;
            }

            if (this.keyAgentArrayController != null)
            {
                this.keyAgentArrayController.Dispose();
                this.keyAgentArrayController = null;
            }

            if (this.keyAgentHeaderView != null)
            {
                this.keyAgentHeaderView.Dispose();
                this.keyAgentHeaderView = null;
            }
        }
    }
}
