/*
 * Edits one SSH port forward. The controller wraps a copy of the given forward, or a blank local
 * one, in a PortForwardModel that key-value coding exposes as "portForward". After the nib loads,
 * the two port selectors are bound to the model's ports. The destination selector is enabled only
 * while the mode is not dynamic, and an observer on "portForward.mode" keeps IsDynamic current.
 * OnBeforeOKClick checks source and destination, and for dynamic forwards it clears the
 * destination.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Client.Controls;
using Daldevel.RemoteDesktopManager.Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditPortForwardViewController")]
    public class EditPortForwardViewController : BaseViewController
    {
        [Outlet]
        PortSelectorView psSshpfDest { get; set; }

        [Outlet]
        PortSelectorView psSshpfSource { get; set; }

        /// <summary>
        /// Key-value compliant flag behind the destination selector's enabled binding. The
        /// Will/DidChangeValue pair around the store is what notifies that binding, so writing
        /// _IsDynamic directly would leave the selector out of date.
        /// </summary>
        [Export("isDynamic")]
        public bool IsDynamic
        {
            get
            {
                return this._IsDynamic;
            }
            set
            {
                this.WillChangeValue("isDynamic");
                this._IsDynamic = value;
                this.DidChangeValue("isDynamic");
            }
        }
        private bool _IsDynamic = false;

        /// <summary>
        /// Exported as "portForward" so that the key path "portForward.mode" can be observed. The
        /// private setter raises change notifications, so assignments in the constructor also reach
        /// observers.
        /// </summary>
        [Export("portForward")]
        public PortForwardModel PortForwardModel
        {
            get
            {
                return this._PortForwardModel;
            }
            private set
            {
                this.WillChangeValue("portForward");
                this._PortForwardModel = value;
                this.DidChangeValue("portForward");
            }
        }
        private PortForwardModel _PortForwardModel = null;

        public EditPortForwardViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EditPortForwardViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The dialog edits a new PortForward built from the passed values, not the caller's
        /// instance. Passing null gives a blank Local forward with both ports set to 1.
        /// </summary>
        public EditPortForwardViewController(PortForward portForward = null) : base(Constants.EditPortForwardViewController, NSBundle.MainBundle)
        {
            if (portForward == null)
            {
                this.PortForwardModel = new PortForwardModel(new PortForward(string.Empty, 1, string.Empty, 1, PortForwardMode.Local, string.Empty));
            }
            else
            {
                this.PortForwardModel = new PortForwardModel(new PortForward(portForward.Source, portForward.SourcePort, portForward.Destination, portForward.DestinationPort, portForward.Mode, portForward.Description));
            }
        }

        public EditPortForwardView View
        {
            get { return (EditPortForwardView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.psSshpfSource.DefaultPort = 0;
            this.psSshpfDest.DefaultPort = 0;

            // Outlets are only connected once the nib has loaded, which is why the bindings are
            // made here and not in the constructor.
            this.psSshpfSource.Bind(AppkitConstants.NSValueBinding, this.PortForwardModel, "portRDM", null);
            this.psSshpfDest.Bind(AppkitConstants.NSValueBinding, this.PortForwardModel, "destinationPortRDM", null);
            // The negating transformer enables the destination selector exactly when isDynamic is
            // false. For example, switching the mode to Dynamic sets isDynamic to true, which
            // disables the selector.
            this.psSshpfDest.Bind(AppkitConstants.NSEnabledBinding, this, "isDynamic", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // Recomputes IsDynamic on each change of the model's mode, so the enabled binding
            // follows the mode control.
            ObservingHandler.StartObserving(this, "portForward.mode", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
            {
                this.IsDynamic = this.PortForwardModel.PortForward.Mode == PortForwardMode.Dynamic;
            });

            // The observer is registered with only the New option, so it does not fire for the
            // current value. This line makes the initial sync.
            this.IsDynamic = this.PortForwardModel.PortForward.Mode == PortForwardMode.Dynamic;
        }

        /// <summary>
        /// The base check runs first, then each check shows an error and returns false at the first
        /// failure. Later checks do not run.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(this.PortForwardModel.Source))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheSourceCannotBeEmpty, false);
                return false;
            }

            // Only non-dynamic forwards need a destination host. A dynamic forward passes with an
            // empty destination.
            if (PortForwardModel.PortForward.Mode != PortForwardMode.Dynamic)
            {
                if (string.IsNullOrEmpty(this.PortForwardModel.Destination))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheDestinationCannotBeEmpty, false);
                    return false;
                }
            }

            // Runs only after validation has passed. Any destination typed before switching to
            // Dynamic is discarded here: the host becomes empty and the port 0.
            if (this.PortForwardModel.PortForward.Mode == PortForwardMode.Dynamic)
            {
                this.PortForwardModel.Destination = string.Empty;
                this.PortForwardModel.DestinationPort = 0;
            }

            return true;
        }

        /// <summary>
        /// Disposes each connected outlet and nulls it, so that a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (psSshpfSource != null)
            {
                psSshpfSource.Dispose();
                psSshpfSource = null;
            }

            if (psSshpfDest != null)
            {
                psSshpfDest.Dispose();
                psSshpfDest = null;
            }
        }
    }
}
