/*
 * Settings for a web-based connection type that supplies fixed identifiers for a login form: the
 * IDs of the username and password controls, the form ID and the submit control's class. It also
 * stores a connect mode and a selected connection by name and GUID. The constructor turns the
 * inherited AutoFillLogin on and sets the other values to their DefaultValue.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DeskRollConnection : WebConnection
    {
        public DeskRollConnection()
        {
            UserName = string.Empty;
            AutoFillLogin = true;
            ConnectMode = DeskRollConnectMode.Client;
            SelectedConnectionName = string.Empty;
            SelectedConnectionGuid = string.Empty;
        }

        [System.ComponentModel.DefaultValue(DeskRollConnectMode.Client)]
        public DeskRollConnectMode ConnectMode { get; set; }

        /// <summary>
        /// Get-only constants, so XmlSerializer does not write them and they cannot differ between
        /// connections.
        /// </summary>
        public string FormControlId
        {
            get
            {
                return "login_form"; //$NON-NLS-1$
            }
        }

        /// <summary>
        /// Overrides of WebConnection members, returning the fixed IDs for this type's login form.
        /// </summary>
        public override string PasswordControlId
        {
            get
            {
                return "inputPassword"; //$NON-NLS-1$
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string SelectedConnectionGuid { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SelectedConnectionName { get; set; }

        public string SubmitControlClass
        {
            get
            {
                return "s_login_btn"; //$NON-NLS-1$
            }
        }

        public override string UserNameControlId
        {
            get
            {
                return "inputUsername"; //$NON-NLS-1$
            }
        }
    }
}
