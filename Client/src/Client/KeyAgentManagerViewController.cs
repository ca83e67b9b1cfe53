/*
 * Runs a dialog that lists the keys held by the key agent and lets the user start or stop the
 * agent and add, remove or clear keys. AwakeFromNib builds the action bar buttons, binds their
 * hidden state to the IsAgentRunning and IsKeySelected KVO properties, and observes the table
 * selection. Each action calls KeyAgentManager, updates both flags at once, and schedules a reload
 * of the list 200 ms later. RefreshButtonClicked reloads the array controller from the agent, and
 * HandleSshKeySelectedSignal recomputes both flags.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client.Controls;
using static Daldevel.Protocols.DAgent;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Client
{
    [Register ("KeyAgentManagerViewController")]
	public partial class KeyAgentManagerViewController : BaseViewController
	{
		#region Constructors

        public KeyAgentManagerViewController(IntPtr handle) : base (handle)
		{
		}
        
        [Export ("initWithCoder:")]
        public KeyAgentManagerViewController(NSCoder coder) : base(coder)
        {
        }
        
        public KeyAgentManagerViewController() : base("KeyAgentManagerViewController", NSBundle.MainBundle)
        {
        }

        public new KeyAgentManagerView View
        {
            get
            {
                return (KeyAgentManagerView) base.View;
            }
        }
        
        #endregion
        
        #region Bindings

        /// <summary>
        /// Exported as "isAgentRunning" so the buttons can bind to it. The
        /// WillChangeValue/DidChangeValue pair around the assignment is what notifies those
        /// bindings; setting the field directly would leave the buttons showing the old state.
        /// </summary>
        [Export("isAgentRunning")]
        public bool IsAgentRunning
        {
            get { return this._isAgentRunning; }
            set
            {
                this.WillChangeValue("isAgentRunning");
                this._isAgentRunning = value;
                this.DidChangeValue("isAgentRunning");
            }
        }
        
        /// <summary>
        /// Same KVO pattern as IsAgentRunning, under the key "isKeySelected".
        /// </summary>
        [Export("isKeySelected")]
        public bool IsKeySelected
        {
            get { return this._isKeySelected; }
            set
            {
                this.WillChangeValue("isKeySelected");
                this._isKeySelected = value;
                this.DidChangeValue("isKeySelected");
            }
        }

        private bool _isAgentRunning;

        private bool _isKeySelected;
        
        #endregion
        
        #region Overriding
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // Starts false so the Start agent button is visible until HandleSshKeySelectedSignal
            // reads the real state.
            this.IsAgentRunning = false;
            
            this.keyAgentHeaderView.Title = UIResources.FrmKeyAgentManager_WizardTitle;
            this.keyAgentHeaderView.Image = ImageResources.DashboardKeyAgentManagerLarge;

            // DialogHost is null when the controller is not hosted in a dialog. When it is
            // present, the cancel button is hidden and the OK button takes the cancel caption,
            // leaving one closing button.
            if (this.DialogHost != null)
            {
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butCancel;
            }
            
            // Start agent
            this.keyAgentActionBar.AddActionButton(this.StartAgentButtonClicked, NSImage.ImageNamed(NSImageName.StatusAvailable), UIResources.butStartAgent).Bind("hidden", this, "isAgentRunning", null);
            
            // Stop Agent
            this.keyAgentActionBar.AddActionButton(this.StopAgentButtonClicked, Resources.StopServiceTemplate, UIResources.butStopAgent).Bind("hidden", this, "isAgentRunning", new AppKit.NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // Add key
            this.keyAgentActionBar.AddActionButton(this.AddKeyButtonClicked, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddKey).Bind("hidden", this, "isAgentRunning", new AppKit.NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            
            // Remove key
            this.keyAgentActionBar.AddActionButton(this.RemoveKeyButtonClicked, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemoveKey).Bind("hidden", this, "isKeySelected", new AppKit.NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            
            // Remove all keys
            var buttonRemoveAllKeys = this.keyAgentActionBar.AddActionButton(this.RemoveAllKeysButtonClicked, NSImage.ImageNamed(NSImageName.InvalidDataFreestandingTemplate), UIResources.butRemoveAllKeys);
            // With the negating transformer, this button is hidden whenever isAgentRunning is
            // false. Start agent, bound without it, is hidden in exactly the opposite case.
            buttonRemoveAllKeys.Bind("hidden", this, "isAgentRunning", new AppKit.NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            
            // Refresh
            var buttonRefresh = this.keyAgentActionBar.AddActionButton(this.RefreshButtonClicked, NSImage.ImageNamed(NSImageName.RefreshFreestandingTemplate), UIResources.butRefresh);
            buttonRemoveAllKeys.Bind("hidden", this, "isAgentRunning", new AppKit.NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // Each change of the table selection calls HandleSshKeySelectedSignal, which keeps
            // IsKeySelected in step with what the user has highlighted.
            this.ObservingHandler.StartObserving(this.keyAgentArrayController, "selectedObjects", NSKeyValueObservingOptions.New, this.HandleSshKeySelectedSignal);

            // Loads the key list once when the view appears.
            this.RefreshButtonClicked(null, null);
            this.HandleSshKeySelectedSignal();
        }
        
        private void StartAgentButtonClicked(object sender, EventArgs e)
        {
            // The 200 ms delay gives the agent time to change state before the list is reread.
            KeyAgentManager.StartAgent();
            var t = Task.Delay(200).ContinueWith(_ =>
            {                   
                // The continuation is not tied to the UI thread, so the refresh, which replaces
                // the array controller content, goes through ThreadManager.Invoke.
                ThreadManager.Invoke(() =>
                {
                    this.RefreshButtonClicked(null, null);
                }, false, false);
            });

            // Runs at once, before the delayed refresh, since the task is never awaited; the flags
            // show the state read right now.
            this.HandleSshKeySelectedSignal();
        }
        
        private void StopAgentButtonClicked(object sender, EventArgs e)
        {
            KeyAgentManager.StopAgent();
            var t = Task.Delay(200).ContinueWith(_ =>
            {                   
                ThreadManager.Invoke(() =>
                {
                    this.RefreshButtonClicked(null, null);
                }, false, false);
            });

            this.HandleSshKeySelectedSignal();
        }
        
        private void AddKeyButtonClicked(object sender, EventArgs e)
        {
			// Adding, removing and clearing keys all start with this guard and only warn when the
			// agent is stopped.
			if (!KeyAgentManager.IsRunning)
			{
				UIManager.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheKeyAgentIsntRunning);
				return;
			}

            // The check after ShowOpenPanel reads filePath as soon as the call returns, so it
            // relies on the callback having run by then. Otherwise filePath stays empty and the
            // method returns.
            var filePath = string.Empty;

            Kernel.UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER,
                                           true, f =>
                                              {
                                                  // Only the first chosen file is used; a null or
                                                  // empty selection leaves filePath empty.
                                                  if (f != null && f.Length > 0) filePath = f[0];
                                              }, false, true);

            if (string.IsNullOrEmpty(filePath)) return;

            KeyAgentManager.AddKeyFromFile(filePath, true, null, false);
            var ttt = Task.Delay(200).ContinueWith(ss =>
                    ThreadManager.Invoke(() => this.RefreshButtonClicked(null, null), false, false));

            this.HandleSshKeySelectedSignal();
        }
        
        private void RemoveKeyButtonClicked(object sender, EventArgs e)
        {
			if (!KeyAgentManager.IsRunning)
			{
				UIManager.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheKeyAgentIsntRunning);
				return;
			}

            // The selection is read once, so the same array is checked and handed to RemoveKeys.
            Key[] keysToRemove = this.CurrentSshKeys;

			// With nothing selected the click does nothing.
			if (ArrayUtils.IsNullOrEmpty(keysToRemove)) return;

            KeyAgentManager.RemoveKeys(keysToRemove);

            Task t = Task.Delay(200).ContinueWith(_ =>
            {
                ThreadManager.Invoke(() =>
                {
                    this.RefreshButtonClicked(null, null);
                }, false, false);
            });

            this.HandleSshKeySelectedSignal();
        }

        private void RemoveAllKeysButtonClicked(object sender, EventArgs e)
        {
			if (!KeyAgentManager.IsRunning)
			{
				UIManager.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheKeyAgentIsntRunning);
				return;
			}

			// Clears every key with no confirmation step.
			KeyAgentManager.RemoveAllKeys();

            Task t = Task.Delay(200).ContinueWith(_ =>
            {
                ThreadManager.Invoke(() =>
                {
                    this.RefreshButtonClicked(null, null);
                }, false, false);
            });

            this.HandleSshKeySelectedSignal();
		}
		
   		private void RefreshButtonClicked(object sender, EventArgs e)
		{
            // When the agent is stopped, agent stays null and the controller gets a new empty
            // array, which empties the table.
            var agent = KeyAgentManager.IsRunning ? KeyAgentManager.GetAllKeys() : null;

            // Each key is wrapped in its own item model, so three keys give three rows.
            // MutableCopy gives the controller a mutable array as its content.
            this.keyAgentArrayController.Content = agent != null ? NSArray.FromNSObjects(agent.Select(k => new DAgentKeyItemModel(k)).ToArray()).MutableCopy() : new NSMutableArray();

            this.HandleSshKeySelectedSignal();
        }
        
        private void HandleSshKeySelectedSignal()
        {
			// Reads the live state on every call rather than caching it, so the flags match the
			// agent even after a start or stop done elsewhere.
			this.IsAgentRunning = KeyAgentManager.IsRunning;
			this.IsKeySelected = this.CurrentSshKeys.Any();
        }

        #endregion

        #region Outlets

        [Outlet("keyAgentActionBar")]
        private Client.Controls.ActionBar keyAgentActionBar { get; set; }

        [Outlet("keyAgentArrayController")]
        private NSArrayController keyAgentArrayController { get; set; }

        [Outlet("keyAgentHeaderView")]
        private HeaderView keyAgentHeaderView { get; set; }

        #endregion

        #region Outlet cleaning

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call skips all three.
        /// </summary>
        void CleanOutlets()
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

        #endregion
    }
}
