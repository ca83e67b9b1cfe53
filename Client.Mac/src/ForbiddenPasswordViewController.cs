/*
 * Edits the list of forbidden passwords that is stored in a file. When the nib loads, the header
 * is set, the file's lines fill forbiddenPasswordList, and LoadForbiddenPasswordData runs after
 * that. Export and OK both call UpdateForbiddenPasswordList first. OK then sorts the list and
 * saves it through PasswordQualityHelper, while export writes it unsorted to a path the user
 * picks. Import reads one chosen file and passes its lines to ForbiddenPasswordWizard.
 */
using Daldevel.RemoteDesktopManager.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Client;
using Core.Interface;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ForbiddenPasswordViewController")]
    public partial class ForbiddenPasswordViewController  : BaseViewController
    {
        /// <summary>
        /// Backing store for the key-value-coded ForbiddenPasswordText property; the shown code
        /// changes it only through that setter, so observers are notified.
        /// </summary>
        string forbiddenPasswordText;
        /// <summary>
        /// Starts empty, so the screen has a list when no file exists; LoadUserConfigData replaces
        /// it whole, and OK sorts it in place.
        /// </summary>
        List<string> forbiddenPasswordList = new List<string>();

        public ForbiddenPasswordViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ForbiddenPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib named ForbiddenPassword in the main bundle.
        /// </summary>
        public ForbiddenPasswordViewController() : base("ForbiddenPassword", NSBundle.MainBundle)
        {
        }

        [Outlet]
        HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            // The null check makes a repeat call harmless, and nulling the outlet keeps later code
            // from touching a disposed header.
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

#region Private Methods
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmForbiddenPassword_WizardTitle;
            headerView.Image = ImageResources.RibbonPasswordGeneratorLarge;
            // LoadUserConfigData runs first so that forbiddenPasswordList already holds the file's
            // contents when LoadForbiddenPasswordData is called.
            LoadUserConfigData();
            LoadForbiddenPasswordData();
        }

        void LoadUserConfigData()
        {
            // With no file the list keeps its current contents; otherwise each line, blank ones
            // included, becomes one entry.
            if (File.Exists(FileManager.ForbiddenPasswordFileName))
            {
                string[] lines = File.ReadAllLines(FileManager.ForbiddenPasswordFileName);
                forbiddenPasswordList = lines.ToList();
            }
        }

        private void UpdateForbiddenPasswordFile()
        {
            UpdateForbiddenPasswordList();

            // Sorts in place with the default string comparer, so the field stays sorted
            // afterwards, e.g. ["qwerty", "abc123"] becomes ["abc123", "qwerty"].
            forbiddenPasswordList.Sort();

            string[] newUserConfigList = forbiddenPasswordList.ToArray();

            PasswordQualityHelper.SaveForbiddenPasswords(newUserConfigList);
        }

        public override bool OnBeforeOKClick()
        {
            // The save happens before the base OK logic, so the file is written even if
            // base.OnBeforeOKClick returns false.
            UpdateForbiddenPasswordFile();

            return base.OnBeforeOKClick();
        }
        #endregion

        #region Properties
        [Export("forbiddenPasswordText")]
        public string ForbiddenPasswordText
        {
            get { return forbiddenPasswordText; }
            set
            {
                // The WillChangeValue/DidChangeValue pair posts key-value-observing notifications,
                // so controls bound to forbiddenPasswordText pick up the new value.
                WillChangeValue("forbiddenPasswordText");
                forbiddenPasswordText = value;
                DidChangeValue("forbiddenPasswordText");
            }
        }

        public new ForbiddenPasswordView View
        {
            get
            {
                // Throws InvalidCastException if the loaded view is not a ForbiddenPasswordView.
                return (ForbiddenPasswordView)base.View;
            }
        }

        #endregion

        #region GUI_Events

        [Action("butExport_Click:")]
        void btnExport_Click (NSObject sender)
        {
            UpdateForbiddenPasswordList();

            // Each save panel is given its filters afresh, so no earlier filter carries over.
            DialogHelper.ShowSavePanel(FilterConsts.PASSWORD_FILTER, string.Empty, true, true, result =>
            {
                if (!string.IsNullOrEmpty(result))
                {
                    // Overwrites any file at that path, one entry per line, in the list's current
                    // unsorted order; nothing is written for a null or empty path.
                    File.WriteAllLines(result, forbiddenPasswordList.ToArray());
                }
            });
        }

        [Action("butImport_Click:")]
        void btnImport_Click(NSObject sender)
        {
            DialogHelper.ShowOpenPanel(FilterConsts.PASSWORD_FILTER, false, results =>
            {
                // Only the first returned path is used; a null or empty array, or an empty first
                // path, ends the handler without a message.
                if (ArrayUtils.IsNullOrEmpty(results))
                {
                    return;
                }

                if (string.IsNullOrEmpty(results[0]))
                {
                    return;
                }

                // Errors from reading the file or from ForbiddenPasswordWizard are logged
                // silently, then shown as the generic message with the exception text on a new
                // line.
                try
                {
                    ForbiddenPasswordWizard(File.ReadAllLines(results[0]).ToList());
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    MessageBox.Show(MsgResources.UnableToLoadTheData + Constants.NewLine + ex.Message);
                }
            }, true, true);
        }
        #endregion
    }
}
