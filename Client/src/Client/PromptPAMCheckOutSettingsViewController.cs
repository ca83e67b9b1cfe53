/*
 * Collects the settings for a PAM check-out: a duration, a free-text reason and an approver picked
 * from the list in the EntryNextAction given to the constructor. Values are exposed to Cocoa
 * bindings as exported key-value properties whose setters wrap each change in
 * WillChangeValue/DidChangeValue so bound controls refresh. Setting the reason or approver
 * re-evaluates the dialog host's OK button against the check-out's reason and approval modes.
 * CleanExposedBindings releases the layout-constraint and header outlets.
 */
#region

using System;
using System.Linq;
using AppKit;
using ClientServices;
using Daldevel.Server.EntryNextAction;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Pam.Dto;
using Daldevel.Utils;
using Foundation;

#endregion

namespace Client
{
    [Register ("PromptPAMCheckOutSettingsViewController")]
    public class PromptPAMCheckOutSettingsViewController
    :
    BaseViewController
    {
        private readonly EntryNextAction _checkOutInformation;
        /// <summary>
        /// Starts at 1 until a binding changes it.
        /// </summary>
        private int _duration = 1;

        #region Constructors

        public PromptPAMCheckOutSettingsViewController (IntPtr handle)
        : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public PromptPAMCheckOutSettingsViewController (NSCoder coder)
        : base (coder)
        {
        }

        public PromptPAMCheckOutSettingsViewController (EntryNextAction checkOutInformation)
        : base ("PromptPAMCheckOutSettingsViewController", NSBundle.MainBundle)
        {
            _checkOutInformation = checkOutInformation;
        }

        #endregion

        #region Properties

        [Export ("duration")]
        public int Duration
        {
            get { return _duration; }
            // Without the change notifications around the assignment, controls bound to "duration"
            // would not see the new value.
            private set
            {
                WillChangeValue ("duration");
                _duration = value;
                DidChangeValue ("duration");
            }
        }

        /// <summary>
        /// Null while no approver is selected; otherwise unwraps the selected item to its summary.
        /// </summary>
        public PamUserSummary PamUserAccountApprover => Approver?.PamUserAccountApprover;

        [Export ("reason")]
        public string Reason
        {
            get { return _reason; }
            private set
            {
                WillChangeValue ("reason");
                _reason = value;
                DidChangeValue ("reason");
                // Rechecks the OK button on every reason change, so clearing a required reason
                // disables it again.
                UpdateOKButtonState ();
            }
        }

        private string _reason;

        public new PromptPAMCheckOutSettingsView View
        {
            get { return (PromptPAMCheckOutSettingsView) base.View; }
        }

        #endregion
        #region Exposed Bindings

        [Export ("approvers")]
        private ApproverItem[] Approvers
        {
            get
            {
                if (_approvers == null)
                {
                    // Built once and cached; with no check-out information the list is empty
                    // rather than null. Each summary is wrapped in an ApproverItem so bindings can
                    // read its "name" key.
                    _approvers = _checkOutInformation?.ApproverList.Select (x => new ApproverItem {PamUserAccountApprover = x}).ToArray () ?? new ApproverItem[0];
                }

                return _approvers;
            }
        }

        private ApproverItem[] _approvers;

        [Export ("approver")]
        private ApproverItem Approver
        {
            get { return _approver; }
            set
            {
                WillChangeValue ("approver");
                _approver = value;
                DidChangeValue ("approver");
                UpdateOKButtonState ();
            }
        }

        private ApproverItem _approver;

        private void UpdateOKButtonState ()
        {
            // With no host there is no button to update; the state is recomputed on the next
            // reason or approver change.
            if (DialogHost != null)
            {
                // Missing check-out information falls back to an optional reason and no approval,
                // which leaves OK enabled. Example: reason mode Required and Reason empty gives
                // Enabled false whatever the approver.
                var checkOutReasonMode = _checkOutInformation?.CheckoutReasonMode ?? CheckoutReasonMode.Optional;
                var checkoutApproveMode = _checkOutInformation?.CheckoutApprovalMode ?? CheckoutApprovalMode.NoApproval;
                var okButton = DialogHost.OKButton;
                okButton.Enabled = !(checkOutReasonMode == CheckoutReasonMode.Required && string.IsNullOrEmpty (Reason)) &&
                !(checkoutApproveMode == CheckoutApprovalMode.Required && Approver == null);
            }
        }

        [Outlet]
        private NSLayoutConstraint approverPanelHeightConstraint { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSLayoutConstraint reasonPanelHeightConstraint { get; set; }

        #endregion

        #region Dispose

        /// <summary>
        /// Each outlet is disposed and set to null, so a second call skips the ones already
        /// released.
        /// </summary>
        private void CleanExposedBindings ()
        {
            if (reasonPanelHeightConstraint != null)
            {
                reasonPanelHeightConstraint.Dispose ();
                reasonPanelHeightConstraint = null;
            }

            if (approverPanelHeightConstraint != null)
            {
                approverPanelHeightConstraint.Dispose ();
                approverPanelHeightConstraint = null;
            }

            if (headerView != null)
            {
                headerView.Dispose ();
                headerView = null;
            }
        }

        #endregion

        /// <summary>
        /// NSObject wrapper so a summary can be shown in bound controls through the exported "name"
        /// key.
        /// </summary>
        private class ApproverItem
        : NSObject
        {
            public ApproverItem ()
            {
            }

            [Export ("name")]
            public string DisplayName
            {
                get
                {
                    if (PamUserAccountApprover == null)
                        return String.Empty;

                    if (string.IsNullOrEmpty (PamUserAccountApprover.FullName))
                    {
                        return PamUserAccountApprover.Username;
                    }
                    // Example: FullName "A B" and Username "ab" give "A B (ab)"; an empty FullName
                    // gives just "ab".
                    return PamUserAccountApprover.FullName + " (" + PamUserAccountApprover.Username + ")";
                }
            }

            public PamUserSummary PamUserAccountApprover { get; set; }
        }
    }
}
