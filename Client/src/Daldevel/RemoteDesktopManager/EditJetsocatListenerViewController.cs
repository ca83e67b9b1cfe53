/*
 * Edits one listener configuration in a dialog of bound controls: mode, bind address and port,
 * target address and port, and description. The constructor only stores the incoming listener.
 * LoadView builds and binds the grid first, then copies the listener's values in through the
 * notifying setters, which refresh the controls. On OK the input is validated and a new
 * JetsocatListener is built into Listener, and the listener passed in is left unmodified. The
 * selected mode decides whether a target is read, checked and saved.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class EditJetsocatListenerViewController : BaseViewController
    {
        /// <summary>
        /// Lazily filled cache behind AvailableJetsocatListenerMode.
        /// </summary>
        NSArray availableJetsocatListenerMode = null;
        string bindAddress;
        int bindAddressPort;
        HeaderView header;
        /// <summary>
        /// The input configuration, read in LoadView. It is separate from the Listener property,
        /// which holds the result.
        /// </summary>
        JetsocatListener listener;
        JetsocatListenerMode selectedMode;
        string target;
        int targetPort;
        string listenerDescription;

        /// <summary>
        /// Creates a new view controller.
        /// </summary>
        /// <param name="engine">The connection engine.</param>
        /// <param name="listener">The Jetsocat listener configuration.</param>
        public EditJetsocatListenerViewController(ConnectionEngine engine, JetsocatListener listener) : base(engine, "EditJetsocatListenerView", NSBundle.MainBundle)
        {
            // The listener may be null; LoadView replaces null with JetsocatListener.Empty().
            this.listener = listener;
        }

        /// <summary>
        /// Assigned only by OnBeforeOKClick after the input passes validation, so it stays unset
        /// until then.
        /// </summary>
        public JetsocatListener Listener { get; set; }

        /// <summary>
        /// The list of all possible listener modes.
        /// </summary>
        [Export("availableJetsocatListenerMode")]
        NSArray AvailableJetsocatListenerMode
        {
            // Built once and cached, so the popup's content bindings and the selection getter read
            // the same EnumValueModel instances each time.
            get
            {
                if (this.availableJetsocatListenerMode == null)
                {
                    this.availableJetsocatListenerMode = UIHelper.GetEnumValues<JetsocatListenerMode>();
                }
                return this.availableJetsocatListenerMode;
            }
        }

        /// <summary>
        /// Bind address for the listener
        /// </summary>
        [Export("bindAddress")]
        string BindAddress
        {
            get { return this.bindAddress; }
            set
            {
                this.WillChangeValue("bindAddress");
                this.bindAddress = value;
                this.DidChangeValue("bindAddress");
            }
        }

        /// <summary>
        /// The port used for BindAddress.
        /// </summary>
        [Export("bindAddressPort")]
        int BindAddressPort
        {
            get { return this.bindAddressPort; }
            set
            {
                this.WillChangeValue("bindAddressPort");
                this.bindAddressPort = value;
                this.DidChangeValue("bindAddressPort");
            }
        }

        /// <summary>
        /// Every mode other than Tcp counts as dynamic; a dynamic listener needs only a bind
        /// address and no target.
        /// </summary>
        bool IsDynamicListener => selectedMode != JetsocatListenerMode.Tcp;

        /// <summary>
        /// Optional listener description
        /// </summary>
        [Export("listenerDescription")]
        string ListenerDescription
        {
            get { return this.listenerDescription; }
            set
            {
                this.WillChangeValue("listenerDescription");
                this.listenerDescription = value;
                this.DidChangeValue("listenerDescription");
            }
        }

        /// <summary>
        /// The selected jetsocat listener mode.
        /// </summary>
        [Export("selectedJetsocatListenerMode")]
        EnumValueModel SelectedJetsocatListenerMode
        {
            // Returns the cached entry whose value matches selectedMode, or null if none matches.
            // The setter converts the entry's value back to the enum and passes it through
            // ChangeJetsocatMode, which replaces undefined values with Tcp.
            get { return NSArray.FromArray<EnumValueModel>(AvailableJetsocatListenerMode).FirstOrDefault(IsSelectedMode); }
            set
            {
                ChangeJetsocatMode((JetsocatListenerMode)value.Value);
            }
        }

        /// <summary>
        /// Target address for the listener
        /// </summary>
        [Export("target")]
        string Target
        {
            get { return this.target; }
            set
            {
                this.WillChangeValue("target");
                this.target = value;
                this.DidChangeValue("target");
            }
        }

        /// <summary>
        /// The port used for Target.
        /// </summary>
        [Export("targetPort")]
        int TargetPort
        {
            get { return this.targetPort; }
            set
            {
                this.WillChangeValue("targetPort");
                this.targetPort = value;
                this.DidChangeValue("targetPort");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            header = new HeaderView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.gbEditJetsocatListener,
                Image = ImageResources.DashboardGatewayLarge
            };

            header.EmbedUnder(View);

            var grid = BuildUIGrid();
            var size = grid.GetMinimumSize(false, false);

            // The preferred height adds a fixed 75 points to the grid's minimum height; a 460 by
            // 200 grid gives 460 by 275.
            this.View.PreferredSize = new CGSize(size.Width, size.Height + 75);

            // BuildUIGrid has already bound the controls, so the values copied below reach them
            // only because each setter raises change notifications.
            if (this.listener == null) this.listener = JetsocatListener.Empty();

            // The mode is applied first because IsDynamicListener, checked just below, reads
            // selectedMode.
            this.ChangeJetsocatMode(listener.Mode);
            this.BindAddress = listener.BindAddrHost;
            this.BindAddressPort = listener.BindAddrPort;

            // Only Tcp listeners carry a target. If the stored target fails to parse, Target and
            // TargetPort keep null and 0, and CanSaveFromControls rejects them on OK.
            if (!IsDynamicListener)
            {
                HostPort destinationHost;

                if (HostPort.TryParse(listener.Target, out destinationHost))
                {
                    this.Target = destinationHost.Host;
                    this.TargetPort = destinationHost.Port;
                }
            }

            this.ListenerDescription = listener.Description;
        }

        /// <summary>
        /// Listener is assigned only when both the base check and CanSaveFromControls pass. Any
        /// failure returns false and leaves Listener untouched.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!CanSaveFromControls())
            {
                return false;
            }

            this.Listener = this.SaveConfiguration();

            return true;
        }

        private UIGrid.UIGrid BuildUIGrid()
        {
            var uiGrid = new UIGrid.UIGrid(this.Class.Name);
            var box = uiGrid.CreateBox();

            var bindingOptions = new BindingOptions() { ContinuouslyUpdatesValue = true };

            var modeComboText = new UIPopUpButtonCell(300);
            // The popup takes its items from the cached array and shows each item's text. Its
            // selection is bound to selectedJetsocatListenerMode, whose setter applies the chosen
            // mode.
            modeComboText.NativeButton.Bind("content", this, "self.availableJetsocatListenerMode", null);
            modeComboText.NativeButton.Bind("contentValues", this, "self.availableJetsocatListenerMode.text", null);
            modeComboText.NativeButton.Bind("selectedObject", this, "self.selectedJetsocatListenerMode", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblMode, 160), modeComboText);

            var bindAddressText = new UITextFieldCell(300);
            bindAddressText.NativeTextField.Bind("value", this, "self.bindAddress", bindingOptions);
            // The port selectors bind their port to the int properties, with no options.
            var bindAddressPortText = new UIPortSelectorViewCell(160);
            bindAddressPortText.NativePortSelectorView.Bind("port", this, "self.bindAddressPort", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblBindAddress, 160), bindAddressText, bindAddressPortText);

            var targetText = new UITextFieldCell(300);
            targetText.NativeTextField.Bind("value", this, "self.target", bindingOptions);
            var targetPortText = new UIPortSelectorViewCell(160);
            targetPortText.NativePortSelectorView.Bind("port", this, "self.targetPort", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblTarget, 160), targetText, targetPortText);

            var nameText = new UITextFieldCell();
            nameText.NativeTextField.Bind("value", this, "self.listenerDescription", bindingOptions);
            box.CreateStandardRow(new UILabelCell(UIResources.lblDescription, 160), nameText);

            uiGrid.EmbedUnder(View, header);

            return uiGrid;
        }

        /// <summary>
        /// Stops at the first failure and shows one message for it. A bind port of 0 passes, but a
        /// target port must be positive. The target is checked only in Tcp mode, so a dynamic
        /// listener with an empty target is accepted.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(this.BindAddress))
            {
                UIManager.ShowErrorMessage(MsgResources.TheBindAddressIsInvalid);
                return false;
            }
            else if (this.BindAddressPort < 0)
            {
                UIManager.ShowErrorMessage(MsgResources.TheBindPortIsInvalid);
                return false;
            }

            if (!IsDynamicListener)
            {
                if (string.IsNullOrEmpty(this.Target))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheTargetAddressIsInvalid);
                    return false;
                }
                else if (this.TargetPort <= 0)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheTargetPortIsInvalid);
                    return false;
                }
            }

            return true;
        }

        void ChangeJetsocatMode(JetsocatListenerMode value)
        {
            // The notifications around the write let the popup's bound selection follow changes
            // made from code as well as by the user.
            this.WillChangeValue("selectedJetsocatListenerMode");

            // A value that is not a defined member, such as a number cast to the enum, falls back
            // to Tcp.
            if (!Enum.IsDefined(typeof(JetsocatListenerMode), value))
            {
                selectedMode = JetsocatListenerMode.Tcp;
            }
            else
            {
                selectedMode = value;
            }

            this.DidChangeValue("selectedJetsocatListenerMode");
        }

        JetsocatListener SaveConfiguration()
        {
            JetsocatListener listener;
            var bindAddress = HostPort.Combine(BindAddress, BindAddressPort);

            // Dynamic listeners are built without a target, so any target text left in the form is
            // dropped.
            if (IsDynamicListener)
            {
                listener = new JetsocatListener(selectedMode, bindAddress);
            }
            else
            {
                var target = HostPort.Combine(this.Target, this.TargetPort);
                listener = new JetsocatListener(selectedMode, bindAddress, target);
            }

            listener.Description = ListenerDescription;

            return listener;
        }

        /// <summary>
        /// Compares both values as integers. The selection getter uses it to find the popup entry
        /// for the current mode.
        /// </summary>
        bool IsSelectedMode(EnumValueModel level) => (int)level.Value == (int)this.selectedMode;
    }
}
