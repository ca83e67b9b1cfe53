/*
 * A preferences page that copies four saved options into its builder-created widgets when it is
 * built, and copies them back when Save is called. The endpoint text seen at construction is kept
 * as the baseline that OnChanged compares against while the user types, to show or hide the notice
 * label.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences.DaldevelAccountPreferences
{
    public partial class DaldevelAccountPreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly Label      lblDODBChanges;
        [Builder.Object] private readonly SpinButton sbConnectionTimeout;
        [Builder.Object] private readonly Entry      txtRDMO;
        [Builder.Object] private readonly CheckButton chkRedirectStoreToStaging;
        [Builder.Object] private readonly CheckButton chkRedirectLicenseValidationToStaging;
        [Builder.Object] private readonly SizeGroup sgDev;

        /// <summary>
        /// Set only in the constructor and never updated by Save, so after a save the label still
        /// compares against the value the page opened with.
        /// </summary>
        private string initialRDMO;

        /// <summary>
        /// Each instance gets its own builder, so widgets are never shared between pages.
        /// </summary>
        public DaldevelAccountPreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Shows the saved options; the endpoint shown first is the baseline OnChanged compares to.
        /// </summary>
        private DaldevelAccountPreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(DaldevelAccountPreferencesView)))
        {
            // Must run before the widget fields are read below, because Autoconnect is what fills
            // the readonly builder fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Name = "daldevelAccountPreferences";
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblDaldevelAccount;

            sbConnectionTimeout.Value = OptionManager.Options.DaldevelAccountConnectionTimeout;
            // The chained assignment stores the same string as both the shown text and the
            // comparison baseline.
            txtRDMO.Text = initialRDMO = OptionManager.Options.RDMOUrl;
            chkRedirectStoreToStaging.Active = OptionManager.Options.RedirectStoreToStaging;
            chkRedirectLicenseValidationToStaging.Active = OptionManager.Options.RedirectLicenseToStaging;
        }

        public bool Save()
        {
            OptionManager.Options.DaldevelAccountConnectionTimeout = sbConnectionTimeout.ValueAsInt;
            OptionManager.Options.RDMOUrl               = txtRDMO.Text;
            OptionManager.Options.RedirectStoreToStaging = chkRedirectStoreToStaging.Active;
            OptionManager.Options.RedirectLicenseToStaging = chkRedirectLicenseValidationToStaging.Active;
            
            // Nothing is validated here, so the page never refuses a save.
            return true;
        }
        
        private void OnChanged(object sender, EventArgs args)
        {
            // Exact string comparison: adding a trailing space to an unchanged endpoint still
            // counts as a change and shows the label.
            lblDODBChanges.Visible = initialRDMO != txtRDMO.Text;
        }
    }
}
