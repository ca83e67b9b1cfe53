/*
 * Backs the settings editor for software data entries, bound to its descriptor type and registered
 * with the Objective-C runtime. When the nib wakes, it fills the language combo box with the
 * localization languages followed by software languages, and the software combo box with software
 * names, both taken from the current UI engine's connections. The OK check skips the base
 * validation when no software connection type info exists. Button actions open the entry's
 * download URL or copy its user name or serials to the clipboard.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using Foundation;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(DataEntrySoftwareConnectionTypeDescriptor))]
    [Register("SoftwareDataEntrySettingsController")]
    public partial class SoftwareDataEntrySettingsController : BgalvoTecEntrySettingsViewController
    {

        public SoftwareDataEntrySettingsController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public SoftwareDataEntrySettingsController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Loads the view from the "SoftwareDataEntrySettings" nib in the main bundle.
        /// </summary>
        public SoftwareDataEntrySettingsController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SoftwareDataEntrySettings", NSBundle.MainBundle)
        {

        }

        //Strongly typed view accessor
        public new SoftwareDataEntrySettings View
        {
            get
            {
                // Throws InvalidCastException if the nib's view is not a
                // SoftwareDataEntrySettings.
                return (SoftwareDataEntrySettings)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Runs after the base call, once the nib's outlets are connected, so both combo boxes
            // exist.
            InitGuiLanguage();
        }

        public override bool OnBeforeOKClick()
        {
            // Without a Software entry in ConnectionTypeInfos, OK is accepted at once; otherwise
            // the base decides.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(x => x.DataEntryConnectionType == DataEntryConnectionType.Software ) == null) 
                return true;

            return base.OnBeforeOKClick();
        }
            
        private void InitGuiLanguage()
        {
            // Clearing first keeps a repeated call from adding the same items twice.
            cbLanguage.RemoveAll();
            cbSoftware.RemoveAll();

            var languages = LocalizationManager.LanguageInfos.Select(x => x.ToString()).ToList();
            // we add software language
            languages.AddRange(SoftwareManager.GetAllSoftwareLanguages(EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections, languages.ToArray()));

            List<NSString> nsLanguages = new List<NSString>();
            foreach (string s in languages)
            {
                nsLanguages.Add(s.ToNSString());
            }

            string[] softwareNames = SoftwareManager.GetAllSoftwareNames(EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections);

            List<NSString> softNames = new List<NSString>();
            foreach (string s in softwareNames)
            {
                softNames.Add(s.ToNSString());
            }

            cbLanguage.Add(nsLanguages.ToArray());
            cbSoftware.Add(softNames.ToArray());
        }

        #region Generic

        [Action("butBrowse_Click:")]        
        partial void butBrowse_Click(Foundation.NSObject sender)
        {
            try
            {
                // Any exception from starting the URL, such as an invalid or missing address,
                // shows an error message instead of propagating.
                Process.Start(ConnectionModel.DataEntry.DownloadUrl);
            }
            catch (Exception)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToOpenTheURLPleaseMakeSureTheURLIsValid);
            }
        }

        [Action("butLicensedToCopy_Click:")]

        partial void butLicensedToCopy_Click(Foundation.NSObject sender)
        {
            ClipboardManager.Copy(ConnectionModel.DataEntry.SoftwareUserName, true);
        }

        [Action("butLicensesCopy_Click:")]
        partial void butLicensesCopy_Click(Foundation.NSObject sender)
        {
            ClipboardManager.Copy(ConnectionModel.DataEntry.SoftwareSerials, true);
        }
        #endregion
    }
}
