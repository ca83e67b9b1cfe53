/*
 * A GTK panel for CyberArk AIM credentials: an application ID held in a PasswordEntry, a
 * certificate-mode combo box and a certificate thumbprint. The combo is filled from the localized
 * CyberArkAimCertificateMode values. CurrentCertificateMode reads the chosen enum back from the
 * store's value column. A thumbprint is required and saved only in Store mode. OnBrowse fills it
 * from a certificate picker over the current user's personal certificate store.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Client.Helpers;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.Cryptography;
using Daldevel.Cryptography.Certificates;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class CyberArkAimMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region UI Controls
        [Builder.ObjectAttribute] private readonly ComboBox cbCertificateMode = null;
        [Builder.ObjectAttribute] private readonly ListStore storeCertificateMode = null;
        [Builder.ObjectAttribute] private readonly Entry txtThumbprint = null;
        [Builder.ObjectAttribute] private readonly SizeGroup sgManual = null;

        private readonly PasswordEntry txtApplicationId;

        #endregion UI Controls

        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

        public CyberArkAimMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) { }
		
        private CyberArkAimMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("CyberArkAimMyAccountSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Unlike the other credential panels, this entry is built without a visibility button.
            txtApplicationId = new PasswordEntry(builder.GetRawOwnedObject("txtApplicationId"));

            // The predicate selects Manual, the same mode that ClearCredentials and ClearSettings
            // fall back to.
            WidgetUtils.PopulateLocalized<CyberArkAimCertificateMode>(cbCertificateMode, mode => mode == CyberArkAimCertificateMode.Manual);
        }
		
        public CyberArkAimCertificateMode CurrentCertificateMode
        {
            get
            {
                // With no active row, Manual is reported, matching the default elsewhere in this
                // class.
                if (cbCertificateMode.GetActiveIter(out var iter) == false)
                    return CyberArkAimCertificateMode.Manual;

                // Column 1 is the value column (COMBO_BOX_VALUE), holding the enum rather than its
                // display name.
                return (CyberArkAimCertificateMode) storeCertificateMode.GetValue(iter, 1);
            }
        }
		
        public override bool CanSaveFromControls()
        {
            // Empty input is accepted when the ID is empty and no Store-mode thumbprint was given.
            // Example: empty ID in Manual mode returns true; empty ID in Store mode with
            // thumbprint "AB12" falls through to the ID error.
            if (string.IsNullOrEmpty(txtApplicationId.Password))
            {
                if (string.IsNullOrEmpty(txtThumbprint.Text) || CurrentCertificateMode != CyberArkAimCertificateMode.Store)
                {
                    return true;
                }
            }

            if (string.IsNullOrEmpty(txtApplicationId.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheApplicationIDIsRequired, txtApplicationId);
                return false;
            }
			
            // A thumbprint is needed only in Store mode; other modes ignore the field.
            if (string.IsNullOrEmpty(txtThumbprint.Text) && CurrentCertificateMode == CyberArkAimCertificateMode.Store)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.CyberArkAimTheCertificateIsRequired, txtThumbprint);
                return false;
            }
			
            return true;
        }

        public override void ClearCredentials()
        {
            txtApplicationId.Password = string.Empty;
            txtThumbprint.Text = string.Empty;
			
            WidgetUtils.SetValue<CyberArkAimCertificateMode>(cbCertificateMode, value => value == CyberArkAimCertificateMode.Manual);
        }
		
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.CyberArkAimApplicationID = string.Empty;
            userSettings.CyberArkAimCertificateMode = CyberArkAimCertificateMode.Manual;
            userSettings.CyberArkAimCertificateThumbprint = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtApplicationId.Password = userSettings.CyberArkAimApplicationID;
            WidgetUtils.SetValue<CyberArkAimCertificateMode>(cbCertificateMode, value => value == userSettings.CyberArkAimCertificateMode);
            txtThumbprint.Text = userSettings.CyberArkAimCertificateThumbprint;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.CyberArkAimApplicationID = txtApplicationId.Password;
            userSettings.CyberArkAimCertificateMode = CurrentCertificateMode;
            // This relies on the mode assigned on the previous line. Outside Store mode, a typed
            // thumbprint is saved as empty.
            userSettings.CyberArkAimCertificateThumbprint = (userSettings.CyberArkAimCertificateMode == CyberArkAimCertificateMode.Store) ? txtThumbprint.Text : String.Empty;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.CyberArkAimSaveLocation = saveLocation;
        }
        private void OnBrowse(object sender, EventArgs args)
        {
            // The using block disposes the dialog after Run. Any response other than Ok leaves the
            // thumbprint unchanged.
            using (var dlgSelectCertificateThumbprint = new SelectCertificateThumbprintWindow(StoreName.My, StoreLocation.CurrentUser))
            {
                var response = dlgSelectCertificateThumbprint.Run();

                if (response != (int)ResponseType.Ok)
                    return;

                txtThumbprint.Text = dlgSelectCertificateThumbprint.Thumbprint;
            }
        }

        private void OnCertificateModeChange(object sender, EventArgs args)
        {
            // This class does not override SetControlStates, so only the base state logic runs.
            SetControlStates();
        }
    }
}
