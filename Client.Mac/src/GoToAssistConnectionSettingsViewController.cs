/*
 * Edits the GoToAssist settings of a connection. It exposes the session mode and the visibility of
 * the computer picker as key-value properties that the nib's bindings can read and update. Setting
 * Mode writes the chosen enum into ConnectionModel.GoToAssist.OpenSessionMode and shows the picker
 * only for Filtered; AwakeFromNib applies the same rule to the stored mode. Both browse buttons
 * require an email and password. They turn those and a saved refresh token into an access token,
 * run a selection sheet, and copy the choice back into the model.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Scripting;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("GoToAssistConnectionSettingsViewController")]
    [Client.EditorForTypeDescriptor(typeof(GoToAssistConnectionTypeDescriptor))]
    public partial class GoToAssistConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Built once, on the first read of AvailableModes, and reused afterwards.
        /// </summary>
        private NSArray _availableModes;
        private bool _showComputerSelection;

        [Export("availableModes")]
        public NSArray AvailableModes => _availableModes ?? (_availableModes = Client.UIHelper.GetEnumValues<GoToAssistOpenSessionModes>());

        [Export("mode")]
        public Client.Scaffolds.EnumValueModel Mode
        {
            get
            {
                // Compares the stored mode with each entry's integer Value and returns null if no
                // entry matches.
                return AvailableModes.ToManagedArray<Client.Scaffolds.EnumValueModel>().FirstOrDefault(x => x.Value == (int)ConnectionModel.GoToAssist.OpenSessionMode);
            }
            set
            {
                // The Will/Did pair tells key-value observers that "mode" changed, so bound
                // controls refresh. ShowComputerSelection raises its own notification inside this
                // pair.
                WillChangeValue("mode");

                // A null or undefined value falls back to Classic, and the computer picker is
                // hidden in that case.
                if (value == null || !Enum.IsDefined(typeof(GoToAssistOpenSessionModes), value.Value))
                {
                    ConnectionModel.GoToAssist.OpenSessionMode = GoToAssistOpenSessionModes.Classic;
                    this.ShowComputerSelection = false;
                }
                else
                {
                    ConnectionModel.GoToAssist.OpenSessionMode = (GoToAssistOpenSessionModes)value.Value;

                    // For example, choosing Filtered sets ShowComputerSelection to true, and
                    // switching back to any other mode hides the picker again.
                    if (ConnectionModel.GoToAssist.OpenSessionMode == GoToAssistOpenSessionModes.Filtered)
                    {
                        this.ShowComputerSelection = true;
                    }
                    else
                    {
                        this.ShowComputerSelection = false;
                    }
                }

                DidChangeValue("mode");
            }
        }

        [Export("showComputerSelection")]
        public bool ShowComputerSelection
        {
            get { return _showComputerSelection; }
            set
            {
                // The notification is raised on every set, even when the value does not change.
                WillChangeValue("showComputerSelection");
                _showComputerSelection = value;
                DidChangeValue("showComputerSelection");
            }
        }

        public new GoToAssistConnectionSettingsView View => (GoToAssistConnectionSettingsView)base.View;

        public GoToAssistConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GoToAssistConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public GoToAssistConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(GoToAssistConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The Mode setter runs only when something writes Mode, so the picker's initial
            // visibility is derived here from the saved mode.
            if (ConnectionModel.GoToAssist.OpenSessionMode == GoToAssistOpenSessionModes.Filtered)
            {
                this.ShowComputerSelection = true;
            }
            else
            {
                this.ShowComputerSelection = false;
            }

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = false;
            // Binding "value" to GoToAssist.Password keeps the typed password in the model, which
            // is where the browse handlers below read it.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.GoToAssist, "Password", ObjectHelper.NSDictionaryEmpty);            
        }

        #region Events

        partial void OnButBrowse_Click(Foundation.NSObject sender)
        {
            // Both credentials must be present before any token is requested; otherwise an error
            // is shown and nothing changes.
            if (string.IsNullOrEmpty(ConnectionModel.GoToAssist.Email) || string.IsNullOrEmpty(ConnectionModel.GoToAssist.Password))
            {
                Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheEmailAndPasswordAreRequired);
                return;
            }

            // The refresh token stored for this connection ID goes to the token helper together
            // with the credentials.
            var refreshToken = OptionManager.OptionExtension.GetGoToAssistRefreshToken(this.ConnectionModel.Connection.ID);

            var selectCompany = new SelectGoToAssistCompanyViewController(
                GoToAssistHelper.GenerateAccessToken(
                    ConnectionModel.GoToAssist.Email,
                    ConnectionModel.GoToAssist.Password,
                    refreshToken,
                    ConnectionModel.Connection.ID));

            var result = DialogHelper.RunSheetForController(selectCompany);

            // Only OK copies the selection; any other result leaves CompanyName and CompanyId as
            // they were.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.GoToAssist.CompanyName = selectCompany.SelectedCompany.CompanyName;
                ConnectionModel.GoToAssist.CompanyId = selectCompany.SelectedCompany.CompanyId;
            }
        }

        partial void OnButBrowseComputer_Click(Foundation.NSObject sender)
        {
            if (string.IsNullOrEmpty(ConnectionModel.GoToAssist.Email) || string.IsNullOrEmpty(ConnectionModel.GoToAssist.Password))
            {
                Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheEmailAndPasswordAreRequired);
                return;
            }

            var refreshToken = OptionManager.OptionExtension.GetGoToAssistRefreshToken(ConnectionModel.Connection.ID);

            var token = GoToAssistHelper.GenerateAccessToken(
                ConnectionModel.GoToAssist.Email,
                ConnectionModel.GoToAssist.Password,
                refreshToken,
                ConnectionModel.Connection.ID);

            // The machine list is scoped by the CompanyId currently in the model, which the
            // company browse fills in.
            SelectGoToAssistComputerViewController selectMachine = new SelectGoToAssistComputerViewController(ConnectionModel.GoToAssist.CompanyId, token);

            var result = DialogHelper.RunSheetForController(selectMachine);

            // Only OK writes MachineName and MachineUuid; any other result keeps the earlier
            // machine.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.GoToAssist.MachineName = selectMachine.SelectedMachine.MachineName;
                ConnectionModel.GoToAssist.MachineUuid = selectMachine.SelectedMachine.MachineUuid;
            }
        }

        #endregion
    }
}
