/*
 * Controller for the extract-credential dialog. It exposes three key-value-observable properties
 * that nib controls bind to, and each setter brackets its assignment with
 * WillChangeValue/DidChangeValue so bound controls refresh. Setting the new entry name also
 * enables the dialog's OK button only when the name has non-blank text. AwakeFromNib fills in the
 * header and loads the two checkbox values from saved options.
 */
using System;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RefactoringExtractCredentialEntryViewController")]
    public partial class RefactoringExtractCredentialEntryViewController : BaseViewController 
    {
        bool applyToAllMatchingSession;
        bool createCredentialInSameGroup;
        string newCedentialEntryName;

        public RefactoringExtractCredentialEntryViewController (IntPtr handle): base(handle)
        {
            
        }
        
        [Export("initWithCoder:")]
        public RefactoringExtractCredentialEntryViewController (NSCoder coder): base(coder)
        {
        }

        /// <summary>
        /// Loads the "RefactoringExtractCredentialEntryView" nib from the main bundle.
        /// </summary>
        public RefactoringExtractCredentialEntryViewController(): base("RefactoringExtractCredentialEntryView", NSBundle.MainBundle)
        {
        }
        /// <summary>
        /// The exported key must match the string passed to WillChangeValue/DidChangeValue, or
        /// bound controls miss the change.
        /// </summary>
        [Export("applyToAllMatchingSession")]
        public bool ApplyToAllMatchingSession
        {
            get => applyToAllMatchingSession;
            set
            {
                WillChangeValue("applyToAllMatchingSession");
                applyToAllMatchingSession = value;
                DidChangeValue("applyToAllMatchingSession");
            }
        }

        [Export("createCredentialInSameGroup")]
        public bool CreateCredentialInSameGroup
        {
            get => createCredentialInSameGroup;
            set
            {
                WillChangeValue("createCredentialInSameGroup");
                createCredentialInSameGroup = value;
                DidChangeValue("createCredentialInSameGroup");
            }
        }

        /// <summary>
        /// Bindings use the exported key "newCredentialEntryName", not the C# property name.
        /// </summary>
        [Export("newCredentialEntryName")]
        public string NewCedentialEntryName
        {
            get => newCedentialEntryName;
            set
            {
                WillChangeValue("newCredentialEntryName");
                newCedentialEntryName = value;
                DidChangeValue("newCredentialEntryName");

                // Without a DialogHost the OK button is left untouched. Null disables it; "   "
                // trims to empty and disables it; " a " enables it.
                if (DialogHost != null)
                {

                    if (NewCedentialEntryName == null)
                    {
                        DialogHost.OKButton.Enabled = false;
                    }
                    else
                    {
                        DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(NewCedentialEntryName.Trim());

                    }
                }
            }
        }

        /// <summary>
        /// Casts base.View, so this throws if the nib supplies a view of another class.
        /// </summary>
        public RefactoringExtractCredentialEntryView View => (RefactoringExtractCredentialEntryView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmRefactoringExtractCredentialEntry_WizardTitle;
            headerView.Image = ImageResources.RibbonCredentialsLarge;
            // Assigned through the properties rather than the fields so bound checkboxes receive
            // change notifications.
            CreateCredentialInSameGroup = OptionManager.OptionExtension.RefactoringExtractCredentialInSameGroup;
            ApplyToAllMatchingSession = OptionManager.OptionExtension.RefactoringExtractCredentialShowMatchingSessions;
        }
    }
}
