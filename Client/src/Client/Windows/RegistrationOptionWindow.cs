/*
 * Lets the user register in one of three modes, trial serial, serial from a data source, or
 * enterprise serial with name and email, chosen by radio buttons whose handlers store the mode and
 * enable the matching widget group. The data source list holds only sources that support licenses;
 * adding, importing or editing one goes through EditDataSource, which refreshes the combo box. On
 * OK, VerifyTrial may first move a non-trial serial out of the trial field and switch to
 * enterprise mode, then ValidateSerial checks the serial for the current mode, and the dialog
 * answers Ok only if it passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Settings;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Builder = Gtk.Builder;
using Window = Gtk.Window;

namespace Client.Windows
{
    public class RegistrationOptionWindow : BaseModalDialog
    {
        /// <summary>
        /// Values of registrationMode, compared by the Is...Edition properties. The field starts at
        /// 0, so trial mode holds until a radio handler runs.
        /// </summary>
        private const int REGISTRATION_MODE_TRIAL = 0;
        private const int REGISTRATION_MODE_DATASOURCE = 1;
        private const int REGISTRATION_MODE_ENTERPRISE = 2;

        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butEditSerial;
        [Builder.Object] private readonly ComboBox cbDataSource;
        [Builder.Object] private readonly Image imgAdd;
        [Builder.Object] private readonly Image imgEdit;
        [Builder.Object] private readonly Image imgEditSerial;
        [Builder.Object] private readonly Image imgImport;
        [Builder.Object] private readonly Label lblExpiration;
        [Builder.Object] private readonly RadioButton rbEnterprise;
        [Builder.Object] private readonly RadioButton rbEnterpriseTrial;
        [Builder.Object] private readonly RadioButton rbFromDataSource;

        [Builder.Object] private readonly SizeGroup sgDataSource;
        [Builder.Object] private readonly SizeGroup sgEnterprise;
        [Builder.Object] private readonly SizeGroup sgEnterpriseTrial;
        [Builder.Object] private readonly Entry txtSerial;
        [Builder.Object] private readonly Entry txtSerialFake;
        [Builder.Object] private readonly Entry txtTrialSerial;

        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtEmailFake;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtNameFake;
        [Builder.Object] private readonly Gtk.Stack stkNameFake;
        [Builder.Object] private readonly Gtk.Stack stkEmailFake;
        [Builder.Object] private readonly Gtk.Stack stkSerialFake;
        /// <summary>
        /// Working copy of the licensable data sources shown in cbDataSource; entries are matched
        /// by ID rather than by reference.
        /// </summary>
        private readonly List<BaseConnectionDataSource> dataSources = new List<BaseConnectionDataSource>();
        /// <summary>
        /// Set from the combo box's third column; ValidateSerial and OnDataSourceEdit look it up
        /// again in dataSources by ID.
        /// </summary>
        private BaseConnectionDataSource selectedDataSource;
        private int registrationMode;
        private bool clearHideLocalLicenseRegistrationInformationOnSave;

        private bool loadedSerialIsLocalLicense;

        public RegistrationOptionWindow() : this(BuilderHelper.CreateBuilder()) { }

        private RegistrationOptionWindow(Builder builder) : base(builder.GetRawOwnedObject("RegistrationOptionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            imgAdd.Pixbuf = ImageResources.RibbonAddSmall;
            imgEdit.Pixbuf = ImageResources.RibbonEditSmall;
            imgImport.Pixbuf = ImageResources.RibbonImportSmall;
            imgEditSerial.Pixbuf = ImageResources.RibbonEditSmall;


            // Check if LicenseDatasourceID is not empty meaning we have recently
            // imported a file that has this option selected. We need to select the
            // radiobutton as the next popup window will check this window has
            // been set to DataSource registration.
            if (RegistrationManager.LicenseDatasourceID != Guid.Empty)
            {
                rbFromDataSource.Active = true;
            }



            // Only data sources whose security reports license support can supply a serial, so the
            // others are left out.
            dataSources = DataSourceManager.DataSources.Where(d => d.Security.IsLicensesSupported).ToList();


            // UpgradeExpiration is nullable; the label is only shown and filled when a
            // free-upgrade date exists.
            if (RegistrationService.UpgradeExpiration != null)
            {
                lblExpiration.Visible = true;
                lblExpiration.Text = string.Format(UIResources.lblFreeUpgradeUntilX, RegistrationService.UpgradeExpiration.Value.ToLongDateString());
            }

            // Called with no selection, so no row is made active until the user picks one.
            FillPopUpButton();
        }

        public bool HasChanged { get; private set; }

        private bool IsDataSourceRegistration => this.registrationMode == RegistrationOptionWindow.REGISTRATION_MODE_DATASOURCE;

        private bool IsEnterpriseEdition => this.registrationMode == RegistrationOptionWindow.REGISTRATION_MODE_ENTERPRISE;

        private bool IsEnterpriseTrialEdition => this.registrationMode == RegistrationOptionWindow.REGISTRATION_MODE_TRIAL;

        /// <summary>
        /// Opens the data source editor and, when accepted, replaces the list entry having the same
        /// ID with the edited object; a new source is simply appended and an edited one moves to
        /// the end. The finally block refills the combo box even on cancel or a null argument,
        /// selecting this source when the list holds an entry with its ID.
        /// </summary>
        private void EditDataSource(BaseConnectionDataSource dataSource)
        {
            try
            {
                if (dataSource == null)
                {
                    return;
                }

                using (var window = new DataSourceWindow(dataSource))
                {
                    if (window.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }
                }

                this.dataSources.Remove(this.dataSources.FirstOrDefault(d => d.ID == dataSource.ID));
                this.dataSources.Add(dataSource);
            }
            finally
            {
                this.FillPopUpButton(dataSource);
            }
        }

        /// <summary>
        /// Rebuilds the combo model from dataSources with the columns icon, name and data source
        /// object; OnDataSourceChanged reads the object back from column 2. If the model is not a
        /// ListStore nothing is appended and a match is set with TreeIter.Zero.
        /// </summary>
        private void FillPopUpButton(BaseConnectionDataSource selected = null)
        {
            ListStore store = this.cbDataSource.Model as ListStore;

            store?.Clear();

            foreach (BaseConnectionDataSource dataSource in this.dataSources)
            {
                var iter = store?.AppendValues(dataSource.ImageSmall.ToPixbuf(), dataSource.Name, dataSource) ?? TreeIter.Zero;
                // Compares a Guid with a nullable Guid: with no selected source the right side is
                // null and no row is made active.
                if (dataSource.ID == selected?.ID)
                {
                    this.cbDataSource.SetActiveIter(iter);
                }
            }
        }

        private void ChangeFakeStack(Gtk.Stack stack)
        {
            stack.VisibleChildName = "fake";
        }

        private void ChangeRealStack(Gtk.Stack stack)
        {
            stack.VisibleChildName = "real";
        }

        /// <summary>
        /// Offers only data source types that support licenses; the chosen template is cloned and
        /// given a fresh ID so the edited copy is told apart from the template by ID. The window is
        /// destroyed on both paths.
        /// </summary>
        private void OnDataSourceAdd(object sender, EventArgs args)
        {
            var window = new AddDataSourceWindow(DataSourceTypeManager.DataSourceTypes.Where(d => d.Security.IsLicensesSupported).ToArray());
            if (window.Run() != (int)ResponseType.Accept || window.SelectedDataSource == null)
            {
                window.Destroy();
                return;
            }

            var dataSource = window.SelectedDataSource.Clone();
            dataSource.ID = Guid.NewGuid();

            this.EditDataSource(dataSource);
            window.Destroy();
        }

        /// <summary>
        /// Ignores changes that leave no active row; editing is enabled whenever the list has at
        /// least one source.
        /// </summary>
        private void OnDataSourceChanged(object sender, EventArgs args)
        {
            if (!this.cbDataSource.GetActiveIter(out var iter))
            {
                return;
            }
            this.butEdit.Sensitive = !this.dataSources.IsEmpty();

            this.selectedDataSource = (BaseConnectionDataSource)this.cbDataSource.Model.GetValue(iter, 2);
        }

        private void OnDataSourceEdit(object sender, EventArgs args)
        {
            if (this.dataSources.IsEmpty() || this.selectedDataSource == null)
            {
                return;
            }

            var datasource = this.dataSources.FirstOrDefault(d => d.ID == selectedDataSource.ID);

            this.EditDataSource(datasource);
        }

        /// <summary>
        /// Keeps only the first chosen file and the first data source imported from it; empty or
        /// null results end silently, while a source without license support is reported. The
        /// import gets a new ID and loses its default mark before going through EditDataSource.
        /// </summary>
        private void OnDataSourceImport(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.RDD_FILTER, false, fileNames =>
            {
                if (fileNames.IsNullOrEmpty())
                {
                    return;
                }

                string filename = fileNames[0];
                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }

                var dataSources = ImportExportService.ImportDataSource(filename);
                if (dataSources.IsNullOrEmpty())
                {
                    return;
                }

                var dataSource = dataSources[0];

                if (dataSource == null)
                {
                    return;
                }

                if (!dataSource.Security.IsLicensesSupported)
                {
                    UIManager.ShowValidationMessage(MsgResources.ThisDataSourceDoesNotSupportLicensing);
                    return;
                }

                dataSource.ID = Guid.NewGuid();
                dataSource.IsDefault = false;

                this.EditDataSource(dataSource);
            });
        }

        /// <summary>
        /// Each radio handler stores its mode and enables its size group's widgets only while the
        /// sending button is active; a sender that is not a RadioButton disables them.
        /// </summary>
        private void OnEditionDataSource(object sender, EventArgs args)
        {
            this.registrationMode = RegistrationOptionWindow.REGISTRATION_MODE_DATASOURCE;

            RadioButton button = sender as RadioButton;
            this.sgDataSource.Widgets.ForEach(widget => { widget.Sensitive = button?.Active ?? false; });
            // Editing needs at least one data source in the list.
            this.butEdit.Sensitive = !this.dataSources.IsEmpty();
        }

        private void OnEditionEnterprise(object sender, EventArgs args)
        {
            this.registrationMode = RegistrationOptionWindow.REGISTRATION_MODE_ENTERPRISE;

            RadioButton button = sender as RadioButton;
            this.sgEnterprise.Widgets.ForEach(widget => { widget.Sensitive = button?.Active ?? false; });
        }

        private void OnEditionEnterpriseTrial(object sender, EventArgs args)
        {
            this.registrationMode = RegistrationOptionWindow.REGISTRATION_MODE_TRIAL;

            RadioButton button = sender as RadioButton;
            this.sgEnterpriseTrial.Widgets.ForEach(widget => { widget.Sensitive = button?.Active ?? false; });
        }

        /// <summary>
        /// Empties the serial and shows the stack's 'real' child so a new serial can be typed.
        /// </summary>
        private void OnEditSerial(object sender, EventArgs args)
        {
            this.txtSerial.Text = string.Empty;
            this.ChangeRealStack(this.stkSerialFake);
        }

        /// <summary>
        /// Reformats the serial on each insertion and shifts the insertion position by the change
        /// in length, so the position given back accounts for characters the formatter added or
        /// removed. E.g. if formatting turns a 5-character text into 6 characters, Position
        /// advances by 1.
        /// </summary>
        private void OnInsert(object sender, TextInsertedArgs args)
        {
            Entry entry = sender as Entry;
            if (entry == null)
            {
                return;
            }

            int l = entry.Text.Length;

            entry.Text = SerialFormatter.FormatSerial(entry.Text);

            if (l != entry.Text.Length)
            {
                args.Position += entry.Text.Length - l;
            }
        }

        /// <summary>
        /// VerifyTrial must run first because it can change the mode and the serial fields that
        /// ValidateSerial reads. On failure the dialog stays open; most failures show their own
        /// message, but some data source cases, such as no selection or a cancelled connection,
        /// return silently.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            this.VerifyTrial();

            if (this.ValidateSerial())
            {
                this.Respond(ResponseType.Ok);
                this.Hide();
            }
        }

        private void OnRequestTrial(object sender, EventArgs args)
        {
            RegistrationManager.RequestTrial();
        }

        /// <summary>
        /// Data source mode asks the selected source's engine for the user's serial and always
        /// returns from that branch; the other modes check the serial locally and, for a non-trial
        /// serial in enterprise mode, online.
        /// </summary>
        private bool ValidateSerial()
        {
            if (this.IsDataSourceRegistration)
            {
                if (this.selectedDataSource == null)
                {
                    return false;
                }

                var dataSource = this.dataSources?.FirstOrDefault(d => d.ID == this.selectedDataSource.ID);

                if (dataSource == null)
                {
                    return false;
                }

                try
                {
                    // On success, a source not yet stored in the sensitive options is added there
                    // as a clone, the options and sensitive options are saved, and the clone
                    // becomes the current data source with its security loaded.
                    if (RegistrationManager.TrySetSerialFromUser(dataSource.Engine))
                    {
                        // data source not present in option, should be replace
                        if (OptionManager.OptionSensitive.DataSources.All(d => d.ID != dataSource.ID))
                        {
                            dataSource = dataSource.Clone();

                            OptionManager.OptionSensitive.AddOrUpdateDataSource(dataSource);
                            OptionManager.SaveOptions(true);
                            OptionManager.SaveOptionsSensitive();

                            ConnectionManager.DataSource = dataSource;
                            dataSource.Engine.LoadSecurity();
                        }

                        return true;
                    }
                    else
                    {
                        UIManager.ShowValidationMessage(MsgResources.UserHasNotBeenAssignedAValidSerial);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // A connection cancelled by the user fails quietly; any other error is logged
                    // and shown as a connection failure.
                    if (ErrorManager.IsException<UserCancelConnectionException>(e))
                    {
                        return false;
                    }

                    LogManager.LogSilentError(e);
                    UIManager.ShowValidationMessage(MsgResources.UnableToConnectToTheDataSource);
                    return false;
                }
            }

            // Outside data source mode no license data source is kept, so its ID is reset.
            RegistrationManager.LicenseDatasourceID = Guid.Empty;
            string name = string.Empty;

            string serial;

            // Trial mode needs no name or email, so name stays empty.
            if (this.IsEnterpriseTrialEdition)
            {
                serial = this.txtTrialSerial.Text;
            }
            else
            {
                // A name of 'TRIAL' in any letter case counts as empty and fails the check below.
                if (!this.IsDataSourceRegistration && this.txtName.Text.ToUpper() == "TRIAL")
                {
                    this.txtName.Text = string.Empty;
                }

                if (string.IsNullOrEmpty(this.txtName.Text))
                {
                    UIManager.ShowValidationMessage(MsgResources.PleaseEnterAYourNameOrCompanyName);
                    return false;
                }

                if (string.IsNullOrEmpty(this.txtEmail.Text) || !ValidationHelper.IsValidEmail(this.txtEmail.Text))
                {
                    UIManager.ShowValidationMessage(MsgResources.PleaseEnterAValidEmail);
                    return false;
                }

                // The value passed on as name is the email text; txtName is only required to be
                // non-empty.
                name = this.txtEmail.Text;
                serial = this.txtSerial.Text;
            }

            // An invalid serial is explained by the product descriptor it maps to, if any; for an
            // RDM key the message names the edition to download, adding the enterprise suffix
            // unless the key type is Free.
            if (!RegistrationManager.IsValidLicense(serial))
            {
                var descriptor = RegistrationManager.GetProductLicense(serial);
                string message = MsgResources.TheSerialNumberIsNotValid;
                if (descriptor != null)
                {
                    message += $"\r\n\r\n{MsgResources.YouHaveEnteredAKeyOfType}{descriptor.GetDescription()}.";

                    if (descriptor.Product == ProductLicense.ProductNames.RDM)
                    {
                        string edition = descriptor.GetDescription();
                        if (descriptor.Type != ProductLicense.ProductTypes.Free)
                        {
                            edition += " " + BusinessResources.ApplicationEdition_Enterprise;
                        }

                        message += $"\r\n{string.Format(MsgResources.ToUseThisLicenseYouMustDownloadXFromOurWebsite, edition)}";
                    }
                }

                UIManager.ShowValidationMessage(message);
                return false;
            }

            if (this.IsEnterpriseEdition)
            {
                // Only non-trial enterprise serials are registered online; the three named
                // rejections fail with their own message and any other result is accepted.
                if (!RegistrationManager.IsTrialLicense(serial))
                {
                    ValidateLicenseOnlineResult resultSerialOnline = RDMOManager.SendRegistrationEnterprise(serial, name);

                    if (resultSerialOnline == ValidateLicenseOnlineResult.NotFoundInvalidEmail)
                    {
                        UIManager.ShowValidationMessage(MsgResources.UnableToValidateSerialNumberOnlineInvalidEmail);
                        return false;
                    }

                    if (resultSerialOnline == ValidateLicenseOnlineResult.NotFoundInvalidKey)
                    {
                        UIManager.ShowValidationMessage(MsgResources.UnableToValidateSerialNumberOnlineInvalidSerial);
                        return false;
                    }

                    if (resultSerialOnline == ValidateLicenseOnlineResult.Blacklisted)
                    {
                        UIManager.ShowValidationMessage(MsgResources.UnableToValidateSerialNumberOnlineBlackListed);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// If the trial field holds a serial that is not a trial serial but is a valid license, it
        /// is moved to txtSerial, the trial field is cleared and the mode becomes enterprise, so
        /// ValidateSerial then applies the enterprise rules, including the name and email checks.
        /// Empty text or any other mode leaves everything unchanged.
        /// </summary>
        private void VerifyTrial()
        {
            // Verify if the user enter a correct serial number in the "Enterprise Trial" registration option
            if (this.IsEnterpriseTrialEdition && !string.IsNullOrEmpty(this.txtTrialSerial.Text))
            {
                var serial = this.txtTrialSerial.Text;

                if (!RegistrationManager.IsTrialLicense(serial))
                {
                    if (RegistrationManager.IsValidLicense(serial))
                    {
                        // Put the current serial number into the corrected field
                        this.txtSerial.Text = serial;
                        this.txtTrialSerial.Text = string.Empty;
                        this.registrationMode = RegistrationOptionWindow.REGISTRATION_MODE_ENTERPRISE;
                    }
                }
            }
        }
    }
}
