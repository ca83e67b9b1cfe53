/*
 * Backs a dialog that creates or edits a port-forward entry. The constructor wraps a PortForward
 * built from the given entry's fields, or a blank Local-mode entry, in a PortForwardModel exposed
 * to key-value coding as "portForward". After the nib loads, the two port selectors are bound to
 * the model's ports. An observer on "portForward.Mode" keeps IsDynamic in step, and a negated
 * binding disables the destination selector in Dynamic mode. OnBeforeOKClick validates the model
 * before the dialog is accepted.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.UIGrid;
using Foundation;
using System;
using Client.Controls;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditPortForwardViewController")]
    public class EditPortForwardViewController : BaseViewController
    {
        #region Constructors

        public EditPortForwardViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EditPortForwardViewController(NSCoder coder) : base(coder)
        {
        }

        public EditPortForwardViewController(PortForward portForward = null) : base(Constants.EditPortForwardViewController, NSBundle.MainBundle)
        {
            if (portForward == null)
            {
                // With no entry given, the dialog starts from empty source, destination and
                // description, port 1 on both sides and Local mode.
                PortForwardModel = new PortForwardModel(new PortForward(string.Empty, 1, string.Empty, 1, PortForwardMode.Local, String.Empty));
            }
            else
            {
                // The model wraps a new PortForward built from the given entry's six fields, not
                // the given instance itself.
                PortForwardModel = new PortForwardModel(new PortForward(portForward.Source, portForward.SourcePort, portForward.Destination, portForward.DestinationPort, portForward.Mode, portForward.Description));
            }

        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            psSshpfSource.DefaultPort = 0;
            psSshpfDest.DefaultPort = 0;

            // The selectors take their values from the bindings, so the model must already exist
            // here; the constructor taking a PortForward guarantees that.
            psSshpfSource.Bind("SelectedPort", PortForwardModel, "SshPortForwardSourcePort");
            psSshpfDest.Bind("SelectedPort", PortForwardModel, "SshPortForwardDestinationPort");
            // Enabled receives the negation of IsDynamic, so the destination port selector is
            // disabled whenever the mode is Dynamic.
            psSshpfDest.Bind("Enabled", this, "IsDynamic", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // Only New is requested, so the handler runs on later mode changes and not once at
            // registration.
            ObservingHandler.StartObserving(this, "portForward.Mode", Foundation.NSKeyValueObservingOptions.New, delegate (string value1, NSObject value2, NSDictionary value3) {
                IsDynamic = PortForwardModel.PortForward.Mode == PortForwardMode.Dynamic;
            });

            // Applies the current mode once, since the observer above gives no initial callback.
            IsDynamic = PortForwardModel.PortForward.Mode == PortForwardMode.Dynamic;
        }


        #endregion

        #region Properties

        [Outlet]
        PortSelectorView psSshpfDest { get; set; }

        [Outlet]
        PortSelectorView psSshpfSource { get; set; }

        bool isDynamic;

        PortForwardModel portForwardModel;

        [Export("isDynamic")]
        public bool IsDynamic
        {
            get { return isDynamic; }
            set
            {
                // The change notifications around the assignment let bindings on this property,
                // such as the Enabled binding above, refresh.
                WillChangeValue("IsDynamic");
                isDynamic = value;
                DidChangeValue("IsDynamic");
            }
        }

        [Export("portForward")]
        public PortForwardModel PortForwardModel
        {
            get { return portForwardModel; }
            private set
            {
                WillChangeValue("portForward");
                portForwardModel = value;
                DidChangeValue("portForward");
            }
        }

        public new EditPortForwardView View
        {
            get { return (EditPortForwardView)base.View; }
        }


        #endregion

        #region Overrides

        /// <summary>
        /// Returning false keeps the dialog open. Checks run in order: the base checks, a non-empty
        /// source, and a non-empty destination unless the mode is Dynamic. For example, Dynamic
        /// with source "localhost" and destination "x" passes, then the destination becomes empty
        /// with port 0.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (string.IsNullOrEmpty(PortForwardModel.Source))
            {
                Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheSourceCannotBeEmpty);
                return false;
            }

            if (PortForwardModel.PortForward.Mode != PortForwardMode.Dynamic)
            {
                if (string.IsNullOrEmpty(PortForwardModel.Destination))
                {
                    Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheDestinationCannotBeEmpty);
                    return false;
                }
            }

            if (PortForwardModel.PortForward.Mode == PortForwardMode.Dynamic)
            {
                PortForwardModel.Destination = string.Empty;
                PortForwardModel.DestinationPort = 0;
            }

            return true;
        }


        #endregion

        /// <summary>
        /// Disposes each outlet and nulls it; the null checks make repeated calls harmless.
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
